/*
 * A Unity component whose Start hook does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMatchController : MonoBehaviour {

	void Start()
	{

	}
}
