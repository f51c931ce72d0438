/*
 * Shows short text messages. ShowTop reveals this panel's TopToastText for five seconds unless it
 * is already visible. Show clones this object and sets the clone's Text, then fades the clone in
 * while it drifts upward, holds it, fades it out and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Toast : MonoBehaviour {


	public void ShowTop(string toast)
    {
        Text panelText = this.gameObject.transform.Find("TopToastText").GetComponent<Text>();
        // While the top toast is showing, new text is dropped rather than queued.
        if (!this.gameObject.activeSelf) {
            panelText.text = toast;
            this.gameObject.SetActive(true);
            StartCoroutine(HideTopToastAfterDuration(5f, this.gameObject));
        }

    }

    private IEnumerator HideTopToastAfterDuration(float showDuration, GameObject panel)
    {
        yield return new WaitForSeconds(showDuration);
        panel.SetActive(false);
    }
    
    public void ShowSelf() {
        this.Show(null);
    }
    public void Show(string toast=null) {
        
		
		// Each call animates its own clone, so several toasts can overlap; the coroutine runs on
		// this object.
		GameObject go = Instantiate( this.gameObject) ;
		go.transform.SetParent (this.transform.parent);
		go.transform.localScale = this.transform.localScale;
		go.transform.position = this.transform.position;
		  
		
        
            Text myText = go.GetComponent<Text>();
            // A null toast keeps whatever text the clone inherited.
            if (toast != null) {
                myText.text=toast;
            }
		


		StartCoroutine(PerformToastEffects (0.75f,2f,myText));
    }

 
      public IEnumerator PerformToastEffects( float speed,float holdingDuration, Text t)
      {
 
 
		
		t.color = new Color (t.color.r, t.color.g, t.color.b, 0);
		while (t.color.a < 1.0f) {
			// Alpha rises by deltaTime over 0.75 per frame, taking about 0.75 seconds, while the
			// text climbs 0.75 units each frame.
			t.color = new Color (t.color.r, t.color.g, t.color.b, t.color.a + (Time.deltaTime / speed));
			t.transform.localPosition=new Vector3(t.transform.localPosition.x,t.transform.localPosition.y+speed);
			yield return null;
		}
        
		
		yield return new WaitForSeconds(holdingDuration);
		
		
		// Alpha is reset to exactly 1 because the fade-in can overshoot.
		t.color = new Color (t.color.r, t.color.g, t.color.b, 1);
		// Another set of procedures must be done if you want to fade-out it
		while (t.color.a > 0.0f) {
			t.color = new Color (t.color.r, t.color.g, t.color.b, t.color.a - (Time.deltaTime / speed));
			yield return null;
		}
        Destroy(t.transform.gameObject);
 
        
        
      }



}
