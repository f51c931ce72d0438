/*
 * Click handler for the free pack (level 1) and the goal pack (level 2). It reads that pack's
 * state from GameManager and either buys the pack or shows a translated toast that explains the
 * wait or the goal requirement. A pack level other than 1 or 2 does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackOnClick : MonoBehaviour {

	public int packLevel;
    public int packSlot;
    public int CreditAmount;
	
	public Sprite freePackBkgnd;
	public Sprite noPackBkgnd;
	
	PackTextAnimator animator;

	// Use this for initialization
	void Start () {
		
		// Fetched at start but not used by OnClick.
		animator = GameObject.Find("MainPacks").GetComponent<PackTextAnimator>();
		
		Button button = this.GetComponent<Button>();
        button.onClick.AddListener(() => { OnClick(); });	
		
		
		
	}//eom
	
	void OnClick()
	{
		
		GameObject gameManager = GameObject.Find("GameManager");
        GameManager script = gameManager.GetComponent<GameManager>();
		
		// For a state that none of the branches below cover, the click has no effect.
		if(packLevel == 1)
		{
		
			if(script.freePackState == PackState.PackAvailable){
				
				// buyPack receives this button's slot and credit amount exactly as set in the
				// Inspector.
				script.buyPack(packLevel, packSlot, CreditAmount);
				
			}
			else if (script.freePackState == PackState.WaitForNextPack)
			{
				string toastMsg = Translation.GetText("string-freepack-time");
				// The {n} placeholder becomes the number of hours to wait, for example "4".
				toastMsg = toastMsg.Replace("{n}","4");
				script.ShowToast(toastMsg);	
			}


		}
		
		if(packLevel == 2)
		{
			
			// The goal pack has three states, so a separate enum is checked here instead of
			// PackState.
			if(script.goalPackState == GoalPackState.GoalPackAvailable){
				
				script.buyPack(packLevel, packSlot, CreditAmount);
				
			}
			else if (script.goalPackState == GoalPackState.NeedMoreGoals)
			{
				string toastMsg = Translation.GetText("string-goalpack-numbergoals");
				// The goal count and the wait of 24 below are hardcoded in the client, so they
				// must match the rules that set goalPackState.
				toastMsg = toastMsg.Replace("{n}",Constants.GOAL_PACK_GOALS_REQ.ToString());
				script.ShowToast(toastMsg);	
			}
			else if (script.goalPackState == GoalPackState.WaitForNextPack)
			{
				string toastMsg = Translation.GetText("string-goalpack-time");
				toastMsg = toastMsg.Replace("{n}","24");
				script.ShowToast(toastMsg);	
			}

		}
		
	}//eom
	
}
