/*
 * Static helpers that fill a player's attribute panel, for either the outfield or the goalkeeper
 * set of grouped attributes. Each attribute is mapped to a named child Transform under a
 * container. Its number, background colour and manager-level bonus label are then written into
 * that child's sub-objects. drawAttributes loops over every value of the relevant enum and indexes
 * the attribute array by the enum's integer value, so the array order must follow the enum.
 * drawAttributesUpgrade uses the same lookup to show positive gains between two attribute arrays.
 * Bonuses are read from fixed positions 0 to 6 of the manager level unlock array, and colours come
 * from five value bands.
 */
using System;
using UnityEngine;



namespace BRITEVEX.Player.PlayerAttributeFunctions
{
    public static class PlayerAttributeFunctions
    {

        /// <summary>
        /// Each outfield attribute reads a fixed slot of the unlock array: tackling 1, passing 2,
        /// dribbling 3, shooting 4, strength 5, pace 6. An empty array or an unlisted enum value
        /// gives 0. A non-empty array shorter than seven entries throws for any attribute whose
        /// slot lies past its end.
        /// </summary>
        public static int GetManagerLevelAttributeBoost(GroupedOutfieldAttributes attr, Int32[] managerLevelUnlocks) {
            int returnVal = 0;
            if (managerLevelUnlocks.Length > 0) {
                switch (attr) {
                    case GroupedOutfieldAttributes.Dribbling:
                        returnVal = managerLevelUnlocks[3];
                        break;
                    case GroupedOutfieldAttributes.Pace:
                        returnVal = managerLevelUnlocks[6];
                        break;
                    case GroupedOutfieldAttributes.Passing:
                        returnVal = managerLevelUnlocks[2];
                        break;
                    case GroupedOutfieldAttributes.Shooting:
                        returnVal = managerLevelUnlocks[4];
                        break;
                    case GroupedOutfieldAttributes.Strength:
                        returnVal = managerLevelUnlocks[5];
                        break;
                    case GroupedOutfieldAttributes.Tackling:
                        returnVal = managerLevelUnlocks[1];
                        break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Slot 0 is read only here, for goalkeeping. Passing, strength and pace use the same slots
        /// 2, 5 and 6 as the outfield overload, so those bonuses match for both player types.
        /// </summary>
        public static int GetManagerLevelAttributeBoost(GroupedGKAttributes attr, Int32[] managerLevelUnlocks) {
            int returnVal = 0;
            if (managerLevelUnlocks.Length > 0) {
                switch (attr) {
                    case GroupedGKAttributes.Goalkeeping:
                        returnVal = managerLevelUnlocks[0];
                        break;
                    case GroupedGKAttributes.Pace:
                        returnVal = managerLevelUnlocks[6];
                        break;
                    case GroupedGKAttributes.Passing:
                        returnVal = managerLevelUnlocks[2];
                        break;
                    case GroupedGKAttributes.Strength:
                        returnVal = managerLevelUnlocks[5];
                        break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns the translated label for the attribute, or an empty string for any value not
        /// listed.
        /// </summary>
        public static String GetAttributeString(GroupedOutfieldAttributes attr) {
            switch (attr) {
                case GroupedOutfieldAttributes.Dribbling:
						return Translation.GetText("attr-dribbling");
                case GroupedOutfieldAttributes.Pace:
						return Translation.GetText("attr-pace");
                case GroupedOutfieldAttributes.Passing:
						return Translation.GetText("attr-passing");
                case GroupedOutfieldAttributes.Shooting:
						return Translation.GetText("attr-shooting");
                case GroupedOutfieldAttributes.Strength:
						return Translation.GetText("attr-strength");
                case GroupedOutfieldAttributes.Tackling:
						return Translation.GetText("attr-tackling");
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Pace, passing and strength share translation keys with the outfield overload; only
        /// goalkeeping has its own.
        /// </summary>
        public static String GetAttributeString(GroupedGKAttributes attr) {
            switch (attr) {
                case GroupedGKAttributes.Goalkeeping:
						return Translation.GetText("attr-goalkeeping");
                case GroupedGKAttributes.Pace:
						return Translation.GetText("attr-pace");
                case GroupedGKAttributes.Passing:
						return Translation.GetText("attr-passing");
                case GroupedGKAttributes.Strength:
						return Translation.GetText("attr-strength");
                default:
                    return String.Empty;
            }
        }
        /// <summary>
        /// For each attribute, the same child Transform is looked up three times, once for each of
        /// the number, the bonus label and the colour. The attribute array is indexed by the enum's
        /// integer value, so it needs an entry at every enum number that is iterated.
        /// </summary>
        public static void drawAttributes(bool isKeeper, int[] attributes, GameObject attributesContainer)
        {

            // Read once and reused for every attribute in the loop.
            Int32[] managerLevelUnlocks = GameManager.instance.gameData.managerLevelUnlocksData;

            // set
            if (isKeeper)
            {
                foreach (GroupedGKAttributes gkAttribute in System.Enum.GetValues(typeof(GroupedGKAttributes)))
                {

                    setAttribute(getAttributeGameObject(gkAttribute, attributesContainer), attributes[(int)gkAttribute]);
                    setAttributeManagerBoost(getAttributeGameObject(gkAttribute, attributesContainer), GetManagerLevelAttributeBoost(gkAttribute, managerLevelUnlocks));
                    setAttributeColour(getAttributeGameObject(gkAttribute, attributesContainer), attributes[(int)gkAttribute]);

                }
            }
            else
            {
                foreach (GroupedOutfieldAttributes outfieldAttribute in System.Enum.GetValues(typeof(GroupedOutfieldAttributes)))
                {

                    setAttribute(getAttributeGameObject(outfieldAttribute, attributesContainer), attributes[(int)outfieldAttribute]);
                    setAttributeManagerBoost(getAttributeGameObject(outfieldAttribute, attributesContainer), GetManagerLevelAttributeBoost(outfieldAttribute, managerLevelUnlocks));
                    setAttributeColour(getAttributeGameObject(outfieldAttribute, attributesContainer), attributes[(int)outfieldAttribute]);

                }
            }

         }

        /// <summary>
        /// Only positive gains are written. For example, a current value of 70 and an upgraded
        /// value of 74 give increase 4, shown as "+ 4". A zero or negative difference leaves that
        /// attribute's change label untouched. Both arrays are indexed by the enum's integer value.
        /// </summary>
        public static void drawAttributesUpgrade(bool isKeeper, int[] attributes, int[] upgradeAttributes, GameObject attributesContainer, RuntimeAnimatorController greenBox)
        {

            // set
            if (isKeeper)
            {
                foreach (GroupedGKAttributes gkAttribute in System.Enum.GetValues(typeof(GroupedGKAttributes)))
                {
                    int increase = upgradeAttributes[(int)gkAttribute] - attributes[(int)gkAttribute];
                    if (increase > 0) {
                        setAttributeUpgradeInfo(getAttributeGameObject(gkAttribute, attributesContainer), increase, greenBox);
                    }
                }
            }
            else
            {
                foreach (GroupedOutfieldAttributes outfieldAttribute in System.Enum.GetValues(typeof(GroupedOutfieldAttributes)))
                {
                    int increase = upgradeAttributes[(int)outfieldAttribute] - attributes[(int)outfieldAttribute];
                    if (increase > 0) {
                        setAttributeUpgradeInfo(getAttributeGameObject(outfieldAttribute, attributesContainer), increase, greenBox);
                    }
                }
               
            }

        }

        /// <summary>
        /// Unlisted values fall through to the goalkeeping child. Transform.Find returns null when
        /// no child has the name, and the setters that use the result would then throw.
        /// </summary>
        public static Transform getAttributeGameObject(GroupedGKAttributes attribute, GameObject attributesContainer)
        {
            switch (attribute)
            {
                case GroupedGKAttributes.Passing:
                    return attributesContainer.transform.Find("PlayerModal-PassingOutter");
                case GroupedGKAttributes.Strength:
                    return attributesContainer.transform.Find("PlayerModal-StrengthOutter");
                case GroupedGKAttributes.Pace:
                    return attributesContainer.transform.Find("PlayerModal-PaceOutter");
                case GroupedGKAttributes.Goalkeeping:
                default:
                    return attributesContainer.transform.Find("PlayerModal-GoalkeepingOutter");
            }
        }
        /// <summary>
        /// Unlisted values fall through to the tackling child; the child names must exist directly
        /// under the container.
        /// </summary>
        public static Transform getAttributeGameObject(GroupedOutfieldAttributes attribute, GameObject attributesContainer) {         
            switch (attribute) {
                case GroupedOutfieldAttributes.Shooting:
                    return attributesContainer.transform.Find("PlayerModal-ShootingOutter");
                case GroupedOutfieldAttributes.Passing:
                    return attributesContainer.transform.Find("PlayerModal-PassingOutter");
                case GroupedOutfieldAttributes.Pace:
                    return attributesContainer.transform.Find("PlayerModal-PaceOutter");
                case GroupedOutfieldAttributes.Strength:
                    return attributesContainer.transform.Find("PlayerModal-StrengthOutter");
                case GroupedOutfieldAttributes.Dribbling:
                    return attributesContainer.transform.Find("PlayerModal-DribblingOutter");
                case GroupedOutfieldAttributes.Tackling:
                default:
                    return attributesContainer.transform.Find("PlayerModal-TacklingOutter");
            }
        }

        /// <summary>
        /// Reads the number back from the displayed text; int.Parse throws on empty or non-numeric
        /// text.
        /// </summary>
        public static int getAttribute(Transform attribute)
        {
            return int.Parse(attribute.Find("PlayerModal-Attr").GetComponentInChildren<UnityEngine.UI.Text>().text);
        }

        /// <summary>
        /// Writes the bonus in the form "+ 5". Zero or negative bonuses skip the write, so whatever
        /// text the label already held stays.
        /// </summary>
        public static void setAttributeManagerBoost(Transform attribute, int value) {
            if(value > 0)
                attribute.Find("PlayerModal-AttrManagerBoost").GetComponentInChildren<UnityEngine.UI.Text>().text = "+ " + value.ToString();
        }

        public static void setAttribute(Transform attribute, int value)
        {
            // The text is found with GetComponentInChildren, while the colour setter uses
            // GetComponent on the same "PlayerModal-Attr" object.
            attribute.Find("PlayerModal-Attr").GetComponentInChildren<UnityEngine.UI.Text>().text = value.ToString();       
        }

        public static void setAttributeColour(Transform attribute, int value)
        {
            Color colour = getAttributeDisplayColour(value);
            // The colour goes on the Image of "PlayerModal-Attr" itself, behind the number written
            // by setAttribute.
            attribute.Find("PlayerModal-Attr").GetComponent<UnityEngine.UI.Image>().color = getAttributeDisplayColour(value);
        }

        public static void setAttributeIncreaseValue(Transform attribute, int increase)
        {
            // Unlike setAttribute, this looks for the Text directly on "PlayerModal-AttrChange",
            // not in its children.
            attribute.Find("PlayerModal-AttrChange").GetComponent<UnityEngine.UI.Text>().text = "+ " + increase.ToString();
        }

        public static void setAttributeUpgradeInfo(Transform attribute, int increase, RuntimeAnimatorController greenBox)
        {
            // Only the increase text is written here.
            setAttributeIncreaseValue(attribute, increase);
        }

        /// <summary>
        /// Bands use strict comparisons, so a value on a boundary drops to the lower band. For
        /// example, 85 gets the second band, 86 the first, and 25 or below, including negatives,
        /// the last.
        /// </summary>
        public static Color getAttributeDisplayColour(int attrValue)
        {
            string hexCode;

            if (attrValue > 85)
            {
                hexCode = "06d20b";
            }
            else if (attrValue > 70)
            {
                hexCode = "028f05";
            }
            else if (attrValue > 50)
            {
                hexCode = "d2c106";
            }
            else if (attrValue > 25)
            {
                hexCode = "f78204";
            }
            else
            {
                hexCode = "ce0202";
            }

            // Codes are six hex digits with no leading '#', converted by Util.HexToColour.
            return Util.HexToColour(hexCode);

        }
    }
}
