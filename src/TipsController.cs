using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Shows a random translated tip on start and a new one on each click, never the same tip twice
/// running.
/// </summary>
public class TipsController : MonoBehaviour {


    public int lastTip;
	System.Random rnd=new System.Random();
	// Use this for initialization
	void  Start (){
	
		this.GetComponent<Button>().onClick.AddListener(delegate () {
            getTips();
        });

		getTips ();	






	}



    public void getTips()
    {
		string tip=String.Empty;
		

		// Next's upper bound is exclusive, so keys tip1 to tip17 can be picked.
		int n = rnd.Next(1, 18);  // generate number 1-17 (inclusive)
        // Re-rolls until it differs from the last tip; 17 choices mean this always ends.
        while (n == this.lastTip)
        {
			n = rnd.Next(1, 18);  // get new number if same as the last one
        }
		this.lastTip = n; // save new number for ref.

		tip = Translation.GetText("tip"+n);



		this.GetComponent<Animator>().SetTrigger("startbounce");
		this.transform.Find ("TipsText").GetComponent<Text> ().text = tip;
		this.transform.Find ("TipsTitle").GetComponent<Text> ().text = Translation.GetText("tips");


    }
 

}
