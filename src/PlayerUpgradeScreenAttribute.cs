/*
 * Lets the upgrade screen continue past a paused slide by calling Unpause on the parent
 * PlayerUpgradeScreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUpgradeScreenAttribute : MonoBehaviour {

    public void attributeUpgrade()
    {
        Debug.Log("do attribute value change");
        GetComponentInParent<PlayerUpgradeScreen>().Unpause();
    }
}
