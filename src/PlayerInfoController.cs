/*
 * Shows a player's name in a child Text and switches a blinking animation on a child Animator.
 */
using UnityEngine;

public class PlayerInfoController : MonoBehaviour {

	private UnityEngine.UI.Text nameText;
	private bool isFlashing;

	// Use this for initialization
	void Start () {
		nameText = gameObject.GetComponentInChildren<UnityEngine.UI.Text> ();
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void setName(string name){
		if (nameText != null) {
			nameText.text = name;
		}
	}

	/// <summary>
	/// isFlashing avoids setting the Animator's "startBlinking" flag again when the requested state
	/// is unchanged.
	/// </summary>
	public void setFlashing(bool flash){
		if (flash) {
			if (!isFlashing) {
				GetComponentInChildren<Animator>().SetBool("startBlinking", true);
				isFlashing = true;
			}
		} else {
			if (isFlashing) {
				GetComponentInChildren<Animator>().SetBool("startBlinking", false);
				isFlashing = false;
			}
		}
	}

	public void SetupPlayerOnclick(PlayerUIElement element)
	{
	}
}
