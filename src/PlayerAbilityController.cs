/*
 * Builds the info card for one ability. It loads the icon, writes the name and description, and
 * fills a tooltip with one row per stat, each cloned from a hidden template. When an upgrade is
 * available, each row also shows the change to the next level's value and plays a shine animation.
 * Stat lists come from PlayerFunctions.GetAbilityStats for the current level and the next.
 * Clicking the card's Button shows the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;
using System.Collections.Generic;

public class PlayerAbilityController : MonoBehaviour
{

    public RuntimeAnimatorController greenBox;
    public GameObject testTooltip;

    public void fillAbility(int playerDataId, int abilityId, int level, int levelProgress, int rating, int positionId)
    {
        PlayerAbilityImageController abilityImageController = GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>();


        //get ability data
        ConfigPowerCardData abilityData = GameManager.Instance().configData.configPowerCards[abilityId];

        //get ability element
        Transform abilityTrans = transform;

        //fill ability 1
        Transform ability1Trans = abilityTrans.Find("Ability1Icon");
        abilityImageController.LoadAbilityImage(abilityId, ability1Trans);

        // The name is wrapped in a size-14 rich text tag, then a line break and the description
        // follow.
        string ability1Desc = "<size=14>" + abilityData.abilityName + "</size>\n" + abilityData.abilityDesc;

        // The cost and image children are hidden on this card.
        abilityTrans.Find("Ability1Cost").gameObject.SetActive(false);
        abilityTrans.Find("Image").gameObject.SetActive(false);


        abilityTrans.Find("DesciptionText").GetComponent<Text>().text = ability1Desc;

        bool isUpgrade = PlayerFunctions.IsUpgradeAvailable(level, rating, levelProgress);

        List<AbilityStatData> abilityStats = PlayerFunctions.GetAbilityStats(abilityId, level);
        List<AbilityStatData> abilityStatsNextLevel = null;

        if (isUpgrade) {
            // The next-level list is read with the same index as the current list, so both must
            // hold the same stats in the same order.
            abilityStatsNextLevel = PlayerFunctions.GetAbilityStats(abilityId, level + 1);
        }

        //add ability stats
        GameObject abilityStatTemplate = transform.Find("StatTemplate").gameObject;
        // The template stays inactive so that only the clones, activated further down, are
        // visible.
        abilityStatTemplate.SetActive(false);

        GameObject abilityToolTip = ToolTipController.Instance().CreateToolTip(abilityTrans.Find("Info"), 195);

        // count counts only the rows actually shown, so skipped type-7 stats do not break the
        // alternating backgrounds.
        int count = 0;
        for (int i = 0; i < abilityStats.Count; i++) {

            string value = string.Empty;
            string change = string.Empty;

            if (abilityStats[i].type == 7) { //skip type 7, it is left over data from the old power cards
                continue;
            }

            GameObject newAbilityStat = Instantiate(abilityStatTemplate, abilityToolTip.transform.Find("TTPanel"), false) as GameObject;
            newAbilityStat.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

            //instantiate alternating background colors
            newAbilityStat.transform.Find("Background").GetComponent<Image>().color = count % 2 == 0 ? Util.HexToColour("66666666") : Util.HexToColour("FFFFFF33");

            // Type 5 values are IDs, turned into text by GetAbilityAffectedString instead of being
            // formatted as numbers.
            if (abilityStats[i].type == 5) //if ability type then use helper function to translate value from int to matching enum
            {
                value = PlayerFunctions.GetAbilityAffectedString((int)abilityStats[i].value);
            }
            else if (abilityStats[i].unit != string.Empty)
            {
                // Formatted with numDP decimal places, then the unit: a value of 2.5 with numDP 1
                // and unit "s" gives "2.5s", before the prefix is added.
                value = abilityStats[i].value.ToString("F" + abilityStats[i].numDP) + abilityStats[i].unit;
            }
            else
            {
                value = abilityStats[i].value.ToString("F" + abilityStats[i].numDP);
            }

            //tack on prefix
            value = abilityStats[i].prefix + value;

            //figure out change
            if(isUpgrade)
            {
							// numDP is overwritten after the value text is built, so the cap of
							// one decimal place affects only the change text. For example, a
							// difference of 1.5 with unit "s" becomes "+1.5s".
							float difference = abilityStatsNextLevel[i].value - abilityStats[i].value;

              //trying to keep stat values to at most 1 dp
              abilityStats[i].numDP = Util.GetNumDecimalPlaces(difference);
              if(abilityStats[i].numDP > 1)
                  abilityStats[i].numDP = 1;

							// A zero difference leaves change empty, which hides StatChange and
							// skips the shine. A negative difference gets no "+", because its
							// minus sign comes from ToString.
							if(difference != 0)
							{
									if (abilityStats[i].unit != string.Empty)
									{
										change = difference.ToString("F" + abilityStats[i].numDP) + abilityStats[i].unit;
									}
									else
									{
										change = difference.ToString("F" + abilityStats[i].numDP);
									}

									//add prefix
									change = difference > 0 ? "+" + change : change;
							}
						}

            if(change != string.Empty) {
                newAbilityStat.transform.Find("StatChange").GetComponent<Text>().text = change;
            } else {
                newAbilityStat.transform.Find("StatChange").gameObject.SetActive(false);
            }


            newAbilityStat.transform.Find("Stat").GetComponent<Text>().text = value;

            newAbilityStat.transform.Find("StatName").GetComponent<Text>().text = abilityStats[i].name;

            //get stat type so we can do a lookup for the image
            if (abilityStats[i].type > 0) //data that is not being used has type 0, need to do none standard lookup for this data
            {
                abilityImageController.LoadAbilityStatImage(abilityStats[i].type, newAbilityStat.transform.Find("StatImg"));
            }
            else
            {
                abilityImageController.LoadAbilityCustomStatImage(abilityStats[i].id, newAbilityStat.transform.Find("StatImg"));
            }

            newAbilityStat.SetActive(true);
            count++;

            //shine green if the value changes
            if (change != string.Empty) {
                newAbilityStat.transform.Find("shine").GetComponent<Animator>().SetTrigger("startShine");
            }
        }

        // The click listener shows this call's tooltip, anchored at the "Info" child.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            ToolTipController.Instance().ShowToolTip(abilityToolTip, abilityTrans.Find("Info"), false);
        });

    }
}
