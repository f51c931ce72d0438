/*
 * When the object starts, writes each attribute's display name into the description label of its
 * row.
 */
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerAttributeFunctions;

public class PlayerAttributesInit : MonoBehaviour
{
	void Start ()
	{       
        setAttributeNames ();
	}

	public void setAttributeNames(){
		setAttributeName(transform.Find("PlayerModal-TacklingOutter"), PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Tackling));
		setAttributeName(transform.Find("PlayerModal-PassingOutter"), PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Passing));
		setAttributeName(transform.Find("PlayerModal-StrengthOutter"), PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Strength));
		setAttributeName(transform.Find("PlayerModal-ShootingOutter"), PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Shooting));
		setAttributeName(transform.Find("PlayerModal-PaceOutter"), PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Pace));
		setAttributeName(transform.Find("PlayerModal-DribblingOutter"), PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Dribbling));
		// Goalkeeping is the only name taken from the goalkeeper enum; the shared rows use the
		// outfield names.
		setAttributeName(transform.Find("PlayerModal-GoalkeepingOutter"), PlayerAttributeFunctions.GetAttributeString(GroupedGKAttributes.Goalkeeping));
	}

	public void setAttributeName(Transform trans, string name){
		// Rows missing from this layout are skipped, so the same script serves modals that lack
		// some attributes.
		if(trans != null)
			trans.Find ("PlayerModal-Desc").GetComponent<Text> ().text = name;
	}
}
