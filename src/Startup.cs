/*
 * Defines a component whose Start method does nothing.
 */
using UnityEngine;

public class Startup : MonoBehaviour {

    void Start() {
    }
}
