/*
 * Shows a power card from public fields set by the caller: FillPowerCard writes the cost and loads
 * the card image. Only when the card is unlocked does it hide the lock image and add an animated
 * level progress bar. setOnclickHandlers separately records the card type and, for squad and
 * tactics cards, makes a click toggle the drop-down held by the MenuGlobals object.
 */
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;

public class PowerCard : MonoBehaviour
{
    //Prefabs
    public GameObject progressBarPrefab;
    public PowerCardType cardType;

    public int powerCardDataID;
    public int level;
    public int levelProgress;
    public int powerCost;
    public bool unlocked;

    public void FillPowerCard()
    {
        FillCardData();
    }

    /// <summary>
    /// Fills the bar at the current level with the fixed power card rating, then animates it from
    /// the current progress toward the level's target, passing 2 as the duration.
    /// </summary>
    protected void AddProgressBar() {
        Transform progressBarOuter = transform.Find("CardTemplate-ProgressBar").transform;
        GameObject progressBar = Instantiate(progressBarPrefab);
        progressBar.transform.SetParent(progressBarOuter, false);
        progressBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        int targetLevelProgress = PlayerFunctions.GetLevelProgressTarget(level, Constants.POWERCARD_RATING);
        int startLevelProgress = levelProgress;

        progressBar.transform.FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(level, Constants.POWERCARD_RATING, levelProgress);
        progressBar.transform.FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().startProgressBarTransition(startLevelProgress, startLevelProgress, targetLevelProgress, 2);
    }

    /// <summary>
    /// Squad and tactics cards get the same handler; any other type only has its type recorded.
    /// </summary>
    public void setOnclickHandlers(PowerCardType type) {
        cardType = type;
        if (type == PowerCardType.SquadPowerCard) {
            AddSquadPlayerOptsOnClick();
        }
        else if (type == PowerCardType.TacticsPowerCard) {
            AddSquadPlayerOptsOnClick();
        }
    }
    
    public void AddSquadPlayerOptsOnClick() {
        GetComponent<Button>().onClick.AddListener(() => 
        {
            GameObject.Find("MenuGlobals").GetComponent<PowerCardDropDownController>().ShowHideDropDown(gameObject);
        });
    }
    
    public void FillCardData()
    {
        transform.Find("CardTemplate-PowerCostText").GetComponent<Text>().text = powerCost.ToString();
        transform.Find("CardTemplate-Image").GetComponent<PowerCardImageController>().LoadCardTypeImage(powerCardDataID);

        // Locked cards keep the lock image and get no progress bar.
        if (unlocked)
        {
            transform.Find("LockedImage").gameObject.SetActive(false);
            AddProgressBar();
        }
    }
}
