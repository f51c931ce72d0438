/*
 * Component holding one public integer, editable in the inspector.
 */
using UnityEngine;


public class MainMenuNavVals : MonoBehaviour {
    public int val;

}
