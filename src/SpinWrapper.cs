/*
 * Spins its object 25 degrees per second about X and 100 about Y, whatever the frame rate.
 */
using UnityEngine;

public class SpinWrapper : MonoBehaviour {

    void Update() {

        transform.Rotate(25f * Time.deltaTime, 100f * Time.deltaTime, 0);
    }
}
