/*
 * Slides a panel into its current local position from an offset over half a second. The motion
 * starts on Awake when autoStart is set, or when StartAnimation is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSlideAnimator : MonoBehaviour {

	public float startXOffset;
	public float startYOffset;
	
	private float t;
	private bool animating;
	private float animateTime = 0.5f;
	private float startXPos;
	private float startYPos;
	
	public bool autoStart = true;
	
	// Use this for initialization
	void Start () {
		

		
	}//eom


	/// <summary>
	/// Runs in Awake, so the slide is armed before the first Update.
	/// </summary>
	void Awake()
	{

		if(autoStart)
		{
			animating = true;
		}
		

	}//EOM
	
	public void StartAnimation()
	{
			animating = true;

	}//EOM
	
	// Update is called once per frame
	void Update () {
		
		
		if(animating)
		{

			// The resting position is captured only on the first animated frame, while t is still
			// 0.
			if(t == 0)
			{
				startXPos = this.transform.localPosition.x;
				startYPos = this.transform.localPosition.y;
			}
			
			// With an x offset of 100 and a rest x of 0, the panel moves from -100 to 0. The new
			// Vector3 has z 0, so local z becomes 0.
			Vector3 pos = Vector3.Lerp(new Vector3(startXPos-startXOffset,startYPos-startYOffset), new Vector3(startXPos,startYPos),t);
			
			if (t < 1.0f)
			{
				// Adding deltaTime/0.5 brings t to 1 after about half a second; Lerp clamps t at
				// 1, so overshooting is harmless.
				t += Time.deltaTime / animateTime;
			}
			else
			{
				animating = false;
			}
		
			this.transform.localPosition = pos;
		}

		
	}//EOM
}
