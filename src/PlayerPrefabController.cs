/*
 * A Unity component whose lifecycle hooks, show and hide, all have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPrefabController : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
	
	public void show(float importance)
	{
	}
	
	public void hide()
	{
	}
}
