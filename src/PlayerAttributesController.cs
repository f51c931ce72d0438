/*
 * Fills the attribute rows of a player modal, where each row is a child transform found by name.
 * drawAttributes walks either the goalkeeper or the outfield attribute enum. It writes each value
 * into its row's label and tints the label by a five-band colour scale. drawAttributesUpgrade
 * marks the rows that an upgrade would raise. Both map an enum member to its row through the
 * getAttributeGameObject overloads and use the member's integer value as the index into the
 * supplied arrays.
 */
using UnityEngine;
using UnityEngine.UI;



public class PlayerAttributesController : MonoBehaviour
{
	public void drawAttributes(bool isKeeper, int[] attributes)
	{
		if (isKeeper)
		{
			foreach (GroupedGKAttributes A in System.Enum.GetValues(typeof(GroupedGKAttributes)))
			{
				// The enum's integer value is the array index, so attributes must follow the
				// enum's order and be long enough for its largest member.
				setAttribute(getAttributeGameObject(A), attributes[(int)A]);
				setAttributeColour(getAttributeGameObject(A), attributes[(int)A]);
			}
		}
		else
		{
			foreach (GroupedOutfieldAttributes A in System.Enum.GetValues(typeof(GroupedOutfieldAttributes)))
			{
				setAttribute(getAttributeGameObject(A), attributes[(int)A]);
				setAttributeColour(getAttributeGameObject(A), attributes[(int)A]);
			}
		}
	}

    public void drawAttributesUpgrade(bool isKeeper, int[] attributes, int[] upgradeAttributes)
    {
        if (isKeeper)
        {
            foreach (GroupedGKAttributes A in System.Enum.GetValues(typeof(GroupedGKAttributes)))
            {
                // Only gains are shown; an unchanged or lower value leaves the row untouched. For
                // example, going from 60 to 64 shows "+ 4".
                int diff = upgradeAttributes[(int)A] - attributes[(int)A];
                if (diff > 0)
                {             
                    setAttributeUpgradeInfo(getAttributeGameObject(A), diff);
                }
            }
        }
        else
        {
            foreach (GroupedOutfieldAttributes A in System.Enum.GetValues(typeof(GroupedOutfieldAttributes)))
            {
                int diff = upgradeAttributes[(int)A] - attributes[(int)A];
                if (diff > 0)
                {
                    setAttributeUpgradeInfo(getAttributeGameObject(A), diff);
                }
            }
        }
    }

	public Transform getAttributeGameObject(GroupedGKAttributes attribute)
	{
		switch(attribute)
		{
		case GroupedGKAttributes.Goalkeeping:
			return transform.Find("PlayerModal-GoalkeepingOutter");
            
		case GroupedGKAttributes.Passing:
			return transform.Find("PlayerModal-PassingOutter");
            
		case GroupedGKAttributes.Strength:
			return transform.Find("PlayerModal-StrengthOutter");
            
		case GroupedGKAttributes.Pace:
			return transform.Find("PlayerModal-PaceOutter");
            
		}
		// Members without a case fall back to the goalkeeping row.
		return transform.Find("PlayerModal-GoalkeepingOutter");
	}

	public Transform getAttributeGameObject(GroupedOutfieldAttributes attribute)
	{      
		switch(attribute)
		{
		case GroupedOutfieldAttributes.Tackling:
			return transform.Find("PlayerModal-TacklingOutter");

		case GroupedOutfieldAttributes.Shooting:
			return transform.Find("PlayerModal-ShootingOutter");
            
		case GroupedOutfieldAttributes.Passing:
			return transform.Find("PlayerModal-PassingOutter");
            
		case GroupedOutfieldAttributes.Pace:
			return transform.Find("PlayerModal-PaceOutter");
            
		case GroupedOutfieldAttributes.Strength:
			return transform.Find("PlayerModal-StrengthOutter");
            
		case GroupedOutfieldAttributes.Dribbling:
			return transform.Find("PlayerModal-DribblingOutter");
            
		}
		return transform.Find("PlayerModal-TacklingOutter");
	}

	public int getAttribute(Transform attribute)
	{
		// Reads the value back from the label text, so it throws if the label does not hold an
		// integer.
		return int.Parse(attribute.Find("PlayerModal-Attr").GetComponentInChildren<Text>().text);
	}

	public void setAttribute(Transform attribute, int value)
	{
		attribute.Find("PlayerModal-Attr").GetComponentInChildren<Text>().text = value.ToString(); 
	}

    public void setAttributeColour(Transform attribute, int value)
    {
        attribute.Find("PlayerModal-Attr").GetComponent<Image>().color = getAttributeDisplayColour(value);
    }

	public void setAttributeUpgradeInfo(Transform attribute, int increase)
	{
        // The whole row gets the upgrade tint, separately from the value badge that
        // setAttributeColour colours.
        attribute.GetComponent<Image>().color = Util.HexToColour("76C811");
        attribute.Find("PlayerModal-AttrChange").GetComponent<Text> ().text = "+ " + increase.ToString ();
	}

	public static Color getAttributeDisplayColour(int attrValue)
	{
		string colorString = "";

        // Each band excludes its lower bound: 86 and up is the top band, 71 to 85 the next, then
        // 51 to 70, then 26 to 50, and 25 or less. For example, 70 falls in the third band.
        if (attrValue > 85)
        {
            colorString = "06d20b";
        }
        else if (attrValue > 70)
        {
            colorString = "028f05";
        }
        else if (attrValue > 50)
        {
            colorString = "d2c106";
        }
        else if (attrValue > 25 )
        {
            colorString = "f78204";
        }
        else
        {
            colorString = "ce0202";
        }

		return Util.HexToColour(colorString);
	}
}
