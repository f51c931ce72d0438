/*
 * Plays the post-upgrade reveal for one player: the card, level bar and attribute panel are first
 * drawn from the pre-upgrade values, then animated to the upgraded data and to each ability's
 * changed stats. DrawUpgradeStart must run first. It builds the old view and remembers the level,
 * bar progress and keeper flag. DrawUpgradeEnd then reads the updated player data, collects only
 * the values that differ, and switches on transitionInProgress. From then on each OnGUI call runs
 * UpdateScreen, a state machine whose current step is progress; each step method does its one-time
 * setup under runOnceOnly, advances the shared interpolation value t, and sets progress to
 * nextProgress when done. Slide steps wait for Unpause, while pause steps wait for SkipScreen,
 * which also hurries running steps and reports true once the sequence has ended.
 */
using BRITEVEX.Player.PlayerAttributeFunctions;
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerUpgradeScreen : MonoBehaviour
{ 
    //Progress
    private const int PROGRESS_ANIMATE_PROGRESS_BAR = 0;
    private const int PROGRESS_UPDATE_LEVEL = 1;
    private const int PROGRESS_SLIDEIN_ATTRIBUTES = 2;
    private const int PROGRESS_UPDATE_ATTRIBUTES = 3;
    /// <summary>
    /// The two pause steps do no work of their own; the screen stays on them until SkipScreen moves
    /// progress on.
    /// </summary>
    private const int PROGRESS_PAUSE_ATTRIBUTES = 4;
    private const int PROGRESS_CLEAR_ATTRIBUTES = 5;
    private const int PROGRESS_PREPARE_ABILITY_SCREEN = 6;
    private const int PROGRESS_UPDATE_ABILITY = 7;
    private const int PROGRESS_PAUSE_ABILITY = 8;
    private const int PROGRESS_END = 9;

    //Manage Objects
    public GameManager gm;

    //Prefabs
    public GameObject playerCardPrefab;
    public GameObject progressBarPrefab;
    public GameObject outfieldAttributesPrefab;
    public GameObject gkAttributesPrefab;
    /// <summary>
    /// Hidden template cloned once per changed ability stat in SetupAbilityStats.
    /// </summary>
    protected GameObject playerAbilityStatTemplate;

    //Transforms
    protected Transform closeButton;
    protected Transform attributeOuter;
    protected Transform abilityTemplate;
    /// <summary>
    /// One panel per ability position; Awake adds exactly two, so only ability indexes 0 and 1 have
    /// a panel to slide in or out.
    /// </summary>
    protected List<Transform> abilitiesOuter = new List<Transform>();

    //GameObjects
    protected GameObject playerCard;
    protected GameObject progressBar;
    protected GameObject attributes;
    protected GameObject playerAbility;
    protected GameObject playerAbilityStat;
    
    //Player
    protected int playerDataId;
    protected PlayerData playerData;

    //To be updated
    protected string attrSign = string.Empty;
    //Animate Progress Bar
    protected int startLevel;
    protected int startLevelProgress;

    //Update Attribute
    protected bool isKeeper;
    /// <summary>
    /// Index of the changed attribute being animated; attrCount is how many attributes changed,
    /// counted by DrawUpgradeEnd.
    /// </summary>
    private int attrProgress = 0;
    protected int attrCount = 0;
    /// <summary>
    /// Worked out once per ability stat in UpdateAbility and reused on every tick of that stat,
    /// together with attrSign above.
    /// </summary>
    protected float attrChange;
    protected int attrNumDP = 0;
    /// <summary>
    /// Parallel lists: entry i of each describes the same changed attribute, so they are always
    /// appended together.
    /// </summary>
    protected List<Transform> attributeAllTrans = new List<Transform>();
    protected List<int> attributeChangesOldVal = new List<int>();
    protected List<int> attributeChangesNewVal = new List<int>();

    //Update Ability
    private int abilityProgress = 0;
    private int abilityCount;
    private int abilityStatProgress = 0;
    private List<int> abilityStatCount = new List<int>();
    /// <summary>
    /// Indexed first by ability position, then by changed stat; for one ability every inner list
    /// has abilityStatCount entries for that ability.
    /// </summary>
    protected List<List<Transform>> abilityAllTrans = new List<List<Transform>>();
    protected List<List<string>> abilityStatName = new List<List<string>>();
    protected List<List<float>> abilityStatOldVal = new List<List<float>>();
    protected List<List<float>> abilityStatNewVal = new List<List<float>>();
    protected List<List<string>> abilityStatPrefix = new List<List<string>>();
    protected List<List<string>> abilityStatUnit = new List<List<string>>();
    protected List<List<int>> abilityNumDP = new List<List<int>>();

    //Common parameters
    private float animateTime = 0.75f;
    private bool transitionInProgress = false;
    private float t = 0;
    private int progress = 0;
    private int nextProgress = 0;
    private bool runOnceOnly = false;
    /// <summary>
    /// pause is set by slide steps and cleared through Unpause; skipScreen, once set by SkipScreen,
    /// is not cleared here, so every later step also runs with zero time.
    /// </summary>
    public bool pause = false;
    public bool skipScreen = false;
    
    /// <summary>
    /// Looks up fixed children by name, so the prefab must contain them; the close button and the
    /// stat template start hidden, and pressing close hands control back to the game manager.
    /// </summary>
    void Awake()
    {
        gm = GameManager.Instance();

        // assigning the transforms for the attributes and abilities
        abilityTemplate = transform.Find("Ability");
        attributeOuter = transform.Find("AttributesOuter");
        abilitiesOuter.Add(transform.Find("Ability1Outer"));
        abilitiesOuter.Add(transform.Find("Ability2Outer"));

        closeButton = transform.Find("CloseButton");
        playerAbilityStatTemplate = transform.Find("PlayerAbilityStat").gameObject;
        closeButton.gameObject.SetActive(false);
        playerAbilityStatTemplate.SetActive(false);
        
        closeButton.GetComponentInChildren<Text>().text = Translation.GetText("close");
        closeButton.GetComponent<Button>().onClick.AddListener(() => { GameManager.Instance().ReturnFromPlayerUpgrade(); });
    }

    /// <summary>
    /// Builds the pre-upgrade view: playerAttributes are the old grouped values drawn into the
    /// panel, which DrawUpgradeEnd later reads back to find changes, while the card itself is
    /// filled from the game data entry for playerId.
    /// </summary>
    public void DrawUpgradeStart(int playerId, string playerName, int level, int levelProgress, int rating, string photoFileName, int position, int[] playerAttributes)
    {
        playerDataId = playerId;
        startLevel = level;
        startLevelProgress = levelProgress;
        // Chooses both the attribute prefab below and the enum walked in DrawUpgradeEnd.
        isKeeper = position == (int)Position.Keeper;

        int playerDataIndex = System.Array.IndexOf(gm.gameData.playerDataIDs, playerId);

        //Instantiate Player Card
        playerCard = Instantiate(playerCardPrefab, transform.Find("PlayerCard"), false);
        playerCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        playerCard.GetComponent<PlayerCard>().PlayerData = gm.gameData.playerData[playerDataIndex];
        playerCard.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.UpgradePlayer);

        //Update Player Level
        transform.Find("Upgrade-Level").GetComponent<Text>().text = Translation.GetText("card-level-num").Replace("{1}", level.ToString());
        transform.Find("Upgrade-PlayerName").gameObject.SetActive(false);

        //Instantiate Progress Bar
        Transform progressBarOuter = transform.Find("CardTemplate-ProgressBar").transform;
        progressBar = Instantiate(progressBarPrefab, progressBarOuter, false);
        progressBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        // The bar is drawn at the old level and progress; UpdateProgressBar animates it later.
        progressBar.transform.FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(level, rating, levelProgress);

        //Instantiate Attributes
        if (isKeeper)
        {
            attributes = Instantiate(gkAttributesPrefab, transform, false);
        }
        else
        {
            attributes = Instantiate(outfieldAttributesPrefab, transform, false);
        }

        //Instantiate Empty Attributes
        attributes.GetComponent<PlayerAttributesInit>().setAttributeNames();
        // The full panel stays hidden; DrawUpgradeEnd moves only the changed attributes out of it
        // into the AttributesOuter slots.
        attributes.SetActive(false);

        PlayerAttributeFunctions.drawAttributes(isKeeper, playerAttributes, attributes);
    }

    /// <summary>
    /// Must follow DrawUpgradeStart. Reads the upgraded player data, compares it with the attribute
    /// values on screen, prepares the ability stats, then starts the animation and returns the
    /// stored player id.
    /// </summary>
    public int DrawUpgradeEnd()
    {
        GameData gameData = GameObject.Find("GameManager").GetComponent<GameManager>().gameData;
        int playerDataIndex = System.Array.IndexOf(gameData.playerDataIDs, playerDataId);
        playerData = gameData.playerData[playerDataIndex];
        
        
        int[] newPlayerAttributes = PlayerAttributes.Instance().getGroupedPlayerAttributes(playerData);
        Transform attrTrans;
        int oldVal;
        int newVal;

        if (isKeeper)
        {
            foreach (GroupedGKAttributes attr in System.Enum.GetValues(typeof(GroupedGKAttributes)))
            {
                attrTrans = PlayerAttributeFunctions.getAttributeGameObject(attr, attributes);
                // The old value is read back from what DrawUpgradeStart drew, so the comparison is
                // against the screen; e.g. shown 70 and new 74 is recorded, while equal values are
                // skipped and never animated.
                oldVal = PlayerAttributeFunctions.getAttribute(attrTrans);
                newVal = newPlayerAttributes[(int)attr];
                if (oldVal != newVal)
                {
                    // player attr transition - append elements to lists
                    attributeAllTrans.Add(attrTrans);
                    attributeChangesOldVal.Add(oldVal);
                    attributeChangesNewVal.Add(newVal);
                    attrCount++;
                }

            }

        } else
        {
            // Same comparison for outfield players, indexed by the outfield enum.
            foreach (GroupedOutfieldAttributes attr in System.Enum.GetValues(typeof(GroupedOutfieldAttributes)))
            {
                attrTrans = PlayerAttributeFunctions.getAttributeGameObject(attr, attributes);
                oldVal = PlayerAttributeFunctions.getAttribute(attrTrans);
                newVal = newPlayerAttributes[(int)attr];
                if (oldVal != newVal)
                {
                    // player attr transition - append elements to lists
                    attributeAllTrans.Add(attrTrans);
                    attributeChangesOldVal.Add(oldVal);
                    attributeChangesNewVal.Add(newVal);
                    attrCount++;
                }

            }
        }

        // after the loop is done, parent the transform to the next position on the AttributesOuter canvas
        for (int i = 0; i < attrCount; i++)
        {
            // Changed attributes fill Upgrade-Attribute1, 2, … in enum order, so the panel needs
            // as many slots as attributes that can change at once.
            Transform parentOfAttr = attributeOuter.Find("Upgrade-Attribute" + (i + 1));
            attributeAllTrans[i].SetParent(parentOfAttr);

            // this is key, otherwise the positions are off after changing the parent
            attributeAllTrans[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }

        // Relies on playerData, set above.
        SetupAbilityStats();

        // The close button appears after 15 seconds, however far the animation has got.
        StartCoroutine(ShowCloseBtn());

        // From here each OnGUI call runs UpdateScreen.
        transitionInProgress = true;
        gm.PlayClip(gm.mac.Pack_Open, false);
        return playerDataId;
    }

    private IEnumerator ShowCloseBtn()
    {
        yield return new WaitForSeconds(15);
        // this is set to false at the beginning of Awake(), so you can jump back to the screen you're on when upgrading
        closeButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// For each ability the card type allows, clones the ability header into slot 1 of that
    /// ability's panel, compares its stats one level apart and adds one stat row per changed value,
    /// showing the old value for UpdateAbility to animate.
    /// </summary>
    private void SetupAbilityStats()
    {
        // The count depends only on the card type derived from the rating, and
        // playerData.abilities is read at that many positions.
        abilityCount = PlayerFunctions.GetNumberOfPlayerAbilities(PlayerFunctions.GetPlayerCardType(playerData.rating));
        Vector2 v2 = new Vector2(0, 0);

        //traverse player's abilities
        for (int traversIndex = 0; traversIndex < abilityCount; traversIndex++) {
            int abilityId = playerData.abilities[traversIndex];
            abilityStatCount.Add(0);
            abilityStatProgress = 0;

            ConfigPowerCardData ability = GameManager.instance.configData.configPowerCards[abilityId];
            Transform parentOfAbility = abilitiesOuter[traversIndex].FindChild("Upgrade-Attribute1");
            Transform attrTrans = Instantiate(abilityTemplate, parentOfAbility, false);
            Transform imgTransform = attrTrans.FindChild("AbilityImage");
            Transform nameTransform = attrTrans.FindChild("AbilityName");

            //get sprite file name and load img for player ability
            PlayerAbilityImageController components = GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>();
            components.LoadAbilityImage(abilityId, imgTransform);

            // update ability name
            nameTransform.GetComponent<Text>().text = ability.abilityName;

            // attach the modified prefab
            attrTrans.SetParent(parentOfAbility);
            attrTrans.GetComponent<RectTransform>().anchoredPosition = v2;
            
            // ability's current attributes (old values)
            List<AbilityStatData> abilityStatsOldVal = PlayerFunctions.GetAbilityStats(abilityId, playerData.level - 1);
            // ability's new attributes
            List<AbilityStatData> abilityStatsNewVal = PlayerFunctions.GetAbilityStats(abilityId, playerData.level);

            // initialize array of objs
            abilityAllTrans.Add(new List<Transform>());
            abilityStatName.Add(new List<string>());
            abilityStatOldVal.Add(new List<float>());
            abilityStatNewVal.Add(new List<float>());
            abilityStatUnit.Add(new List<string>());
            abilityStatPrefix.Add(new List<string>());
            abilityNumDP.Add(new List<int>());

            // list at traversIndex contains the stat changes for ability at traversIndex
            for (int c = 0; c < abilityStatsOldVal.Count; c++)
            {
                if (abilityStatsOldVal[c].value != abilityStatsNewVal[c].value)
                {
                    // instantiate ability stat templates here
                    parentOfAbility = abilitiesOuter[traversIndex].FindChild("Upgrade-Attribute" + (abilityStatCount[traversIndex] + 2));
                    playerAbilityStat = Instantiate(playerAbilityStatTemplate, parentOfAbility, false);
                    playerAbilityStat.GetComponent<RectTransform>().anchoredPosition = v2;

                    // Type 0 marks a custom stat whose icon is looked up by stat id; any other
                    // type uses the icon for that type.
                    if (abilityStatsOldVal[c].type == 0)
                    {
                        // custom stat
                        components.LoadAbilityCustomStatImage(abilityStatsOldVal[c].id, playerAbilityStat.transform.FindChild("StatImg"));
                    } else
                    {
                        components.LoadAbilityStatImage(abilityStatsOldVal[c].type, playerAbilityStat.transform.FindChild("StatImg"));
                    }
                    playerAbilityStat.transform.FindChild("StatName").GetComponent<Text>().text = abilityStatsOldVal[c].name;
                    // Shows the old value with prefix, unit and the stat's own decimal places,
                    // e.g. value 1.5, numDP 1, unit s and no prefix gives 1.5s.
                    playerAbilityStat.transform.FindChild("StatVal").GetComponent<Text>().text = abilityStatsOldVal[c].prefix + abilityStatsOldVal[c].value.ToString("F" + abilityStatsOldVal[c].numDP) + abilityStatsOldVal[c].unit;
                    playerAbilityStat.transform.FindChild("StatChange").GetComponent<Text>().text = string.Empty;

                    // need this line, cause prefab status is set to unchecked by default
                    playerAbilityStat.SetActive(true);

                    // traversIndex refers to ability index
                    // append list of gO to list of lists (abilityAllTrans)
                    abilityAllTrans[traversIndex].Add(playerAbilityStat.transform);
                    abilityStatName[traversIndex].Add(abilityStatsOldVal[c].name);
                    abilityStatOldVal[traversIndex].Add(abilityStatsOldVal[c].value);
                    abilityStatNewVal[traversIndex].Add(abilityStatsNewVal[c].value);
                    abilityStatUnit[traversIndex].Add(abilityStatsOldVal[c].unit);
                    abilityStatPrefix[traversIndex].Add(abilityStatsOldVal[c].prefix);
                    abilityNumDP[traversIndex].Add(abilityStatsOldVal[c].numDP);
                    abilityStatCount[traversIndex]++;
                }
            }
        }

    }

    /// <summary>
    /// OnGUI can run more than once per frame, and each call advances the active step.
    /// </summary>
    void OnGUI()
    {
        if(transitionInProgress) { UpdateScreen();}
    }
    

    /// <summary>
    /// nextProgress is set before the step method runs so the method knows where to go when it
    /// finishes.
    /// </summary>
    private void UpdateScreen()
    {
        if (progress == PROGRESS_ANIMATE_PROGRESS_BAR)
        {
            nextProgress = PROGRESS_UPDATE_LEVEL;
            UpdateProgressBar();           
        }
        else if (progress == PROGRESS_UPDATE_LEVEL)
        {
            nextProgress = PROGRESS_SLIDEIN_ATTRIBUTES;
            UpdateLevel();
        }
        else if (progress == PROGRESS_SLIDEIN_ATTRIBUTES)
        {
            nextProgress = PROGRESS_UPDATE_ATTRIBUTES;
            SlideInAttributes();
        }
        else if (progress == PROGRESS_UPDATE_ATTRIBUTES)
        {
            nextProgress = PROGRESS_PAUSE_ATTRIBUTES;
            UpdateAttributes();
        }
        else if (progress == PROGRESS_PAUSE_ATTRIBUTES)
        {
            // Waits here until SkipScreen sets progress to nextProgress.
            nextProgress = PROGRESS_CLEAR_ATTRIBUTES;
        }
        else if (progress == PROGRESS_CLEAR_ATTRIBUTES)
        {
            nextProgress = PROGRESS_PREPARE_ABILITY_SCREEN;
            SlideOutScreen();
        }
        else if (progress == PROGRESS_PREPARE_ABILITY_SCREEN)
        {
            nextProgress = PROGRESS_UPDATE_ABILITY;
            SlideInAbilities();
        }
        else if (progress == PROGRESS_UPDATE_ABILITY)
        {
            // while there is still "i"th ability's stats to animate
            if(abilityProgress < abilityCount - 1)
            {
                nextProgress = PROGRESS_PAUSE_ABILITY;
            } else
            {
                nextProgress = PROGRESS_END;
            }
            
            // Each UpdateAbility call advances the stat at abilityStatProgress; when all changed
            // stats of this ability are done the counter resets and the step ends, at once if the
            // ability had none.
            if (abilityStatProgress < abilityStatCount[abilityProgress])
            {
                UpdateAbility();
            }
            else
            {
                abilityStatProgress = 0;
                progress = nextProgress;
            }
        }
        else if (progress == PROGRESS_PAUSE_ABILITY)
        {
            // Waits for SkipScreen, which moves abilityProgress on and returns to the slide-out
            // step so the finished panel leaves and the next ability's panel slides in.
            nextProgress = PROGRESS_CLEAR_ATTRIBUTES;
        }
        else
        {
            // Reached at PROGRESS_END: updates stop and SkipScreen from now on returns true.
            transitionInProgress = false;
        }
    }

    /// <summary>
    /// Called for each skip input. Returns true only at PROGRESS_END; otherwise it either ends a
    /// pause step or sets animateTime to 0 so the running step completes on a following update.
    /// </summary>
    public bool SkipScreen()
    {   
        // interrupt update
        if (progress < PROGRESS_PAUSE_ATTRIBUTES)
        {
            skipScreen = true;
            animateTime = 0;
            return false;
        }
        else if (progress == PROGRESS_PAUSE_ATTRIBUTES)
        {
            progress = nextProgress;
            return false; 
        }
        // interrupt update
        else if (progress < PROGRESS_PAUSE_ABILITY)
        {
            skipScreen = true;
            animateTime = 0f;
            return false;
        }
        else if (progress == PROGRESS_PAUSE_ABILITY)
        {
            // Moves to the next ability before re-running the slide-out step for the panel just
            // shown.
            abilityProgress++;
            progress = nextProgress;
            return false; 
        }
        // interrupt update
        else if (progress >= PROGRESS_UPDATE_ABILITY && progress < PROGRESS_END)
        {
            skipScreen = true;
            animateTime = 0f;
            return false;
        }
        // terminate
        else if (progress == PROGRESS_END)
        {
            return true;
        }
        return false;
    }

    public void Unpause()
    {
        pause = false;
    }

    //Progress Bar
    private void UpdateProgressBar()
    {
        // Starts the bar transition once, giving it half the step's time, e.g. 0.75 s of 1.5 s;
        // the step then waits out the rest.
        if (!runOnceOnly)
        {
            animateTime = skipScreen ? 0 : 1.5f;

            int targetLevelProgress = PlayerFunctions.GetLevelProgressTarget(startLevel, playerData.rating);

            progressBar.transform.FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().startProgressBarTransition(startLevelProgress, 0, targetLevelProgress, animateTime / 2);
            runOnceOnly = true;
        }

        if (t < 1)
        {
            // With animateTime 1.5 and a 0.02 s deltaTime, t grows by about 0.013 per call.
            t += Time.deltaTime / animateTime;
        }
        else
        {
            t = 0;
            progress = nextProgress;
            runOnceOnly = false;
        }
    }

    //Level
    private void UpdateLevel()
    {
        if (!runOnceOnly)
        {
            animateTime = skipScreen ? 0 : 0.5f;
            // Shows the upgraded level in green and, for card types 0 to 2, starts the firefly
            // particles with a colour per type; other types get no particles.
            transform.Find("Upgrade-Level").GetComponent<Text>().text = Translation.GetText("card-level-num").Replace("{1}", playerData.level.ToString());
            transform.Find("Upgrade-Level").GetComponent<Text>().color = Util.HexToColour("01FF03");
            int cardType = PlayerFunctions.GetPlayerCardType(playerData.rating);
            if(cardType == 0){
				transform.Find("CardTemplate-Image").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
				transform.Find("CardTemplate-Image").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor= new Color(1f, 0.7f, 0.27f, 0.5f);
			}
			if(cardType == 1){
				transform.Find("CardTemplate-Image").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
				transform.Find("CardTemplate-Image").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor= new Color(0.0f, 1.0f, 1.0f, 0.5f);
			}
			if(cardType == 2){
				transform.Find("CardTemplate-Image").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
				transform.Find("CardTemplate-Image").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor= new Color(1.0f, 0.0f, 1.0f, 0.5f);
			}

            runOnceOnly = true;
        }

        if (t < 1)
        {
            t += Time.deltaTime / animateTime;
        }
        else
        {
            t = 0;
            progress = nextProgress;
            runOnceOnly = false;
        }
    }

    //Attributes
    private void SlideInAttributes()
    {
        if (!runOnceOnly)
        {
            animateTime = skipScreen ? 0 : 0.1f;
            
            if (skipScreen)
            {
                // Starts the panel slide; pause stays set until Unpause is called, and the step
                // moves on sooner only when skipping.
                attributeOuter.GetComponent<Animator>().SetTrigger("slideInstant");
            }
            else
            {
                attributeOuter.GetComponent<Animator>().SetTrigger("startSliding");
            }
            pause = true;
            runOnceOnly = true;
        }

        if (!pause || skipScreen)
        {
            progress = nextProgress;
            runOnceOnly = false;
        }
    }
    /// <summary>
    /// Animates each changed attribute in turn, one UpdateAttribute call per update, then resets
    /// attrProgress before leaving the step.
    /// </summary>
    private void UpdateAttributes()
    {
        if (!runOnceOnly)
        {
            animateTime = skipScreen ? 0 : 0.25f;
            
            runOnceOnly = true;
        }

        if (attrProgress < attrCount)
        {
            UpdateAttribute();
        }
        else
        {
            attrProgress = 0;
            progress = nextProgress;
            runOnceOnly = false;
        }
    }
    /// <summary>
    /// Advances one attribute by a tick, e.g. old 70, new 74 at t 0.5 shows 72 and + 2; when t
    /// passes 1 the value takes its colour for 74 and the next attribute starts from t 0.
    /// </summary>
    private void UpdateAttribute()
    {
        int attrToUpdate = attrProgress;

        attributeAllTrans[attrToUpdate].FindChild("PlayerModal-Attr").GetComponentInChildren<Text>().text = Mathf.Round(Mathf.Lerp(attributeChangesOldVal[attrToUpdate], attributeChangesNewVal[attrToUpdate], t)).ToString();
        // This local int hides the float field of the same name.
        int attrChange = attributeChangesNewVal[attrToUpdate] - attributeChangesOldVal[attrToUpdate];
        attributeAllTrans[attrToUpdate].FindChild("PlayerModal-AttrChange").GetComponent<Text>().text = "+ " + Mathf.Round(Mathf.Lerp(0, attrChange, t));

        if (t < 1)
        {
            t += Time.deltaTime / animateTime;
        }
        else
        {
            PlayerAttributeFunctions.setAttributeColour(attributeAllTrans[attrToUpdate], attributeChangesNewVal[attrToUpdate]);
            t = 0;
            attrProgress++;
        }
    }

    /// <summary>
    /// Slides out and destroys the panel shown before: the attribute panel while abilityProgress is
    /// 0, the first ability panel once it is 1. It waits only on pause, not on skipScreen.
    /// </summary>
    private void SlideOutScreen()
    {
        Transform parentContainer;
        switch (abilityProgress)
        {
            case 0:
            default:
                parentContainer = attributeOuter;
                break;
            case 1:
                parentContainer = abilitiesOuter[abilityProgress - 1];
                break;
        }
        if (!runOnceOnly)
        {
            animateTime = skipScreen ? 0 : 0.1f;
            
            if (skipScreen)
            {
                // GetComponentInParent finds the Animator on the container or on one of its
                // ancestors.
                parentContainer.GetComponentInParent<Animator>().SetTrigger("slideOutInstant");
            } else
            {
                parentContainer.GetComponentInParent<Animator>().SetTrigger("slideOutInstant");
            }
            pause = true;
            runOnceOnly = true;
        }

        if (!pause)
        {
            // destroy the one you're sliding out
            Destroy(parentContainer.gameObject);
            progress = nextProgress;
            runOnceOnly = false;
        }
    }

    /// <summary>
    /// Slides in the panel for abilityProgress and plays the upgrade clip, then waits for Unpause
    /// unless skipping.
    /// </summary>
    private void SlideInAbilities()
    {
        if (!runOnceOnly)
        {
            animateTime = skipScreen ? 0 : 0.75f;
            
            if (skipScreen)
            {
                abilitiesOuter[abilityProgress].GetComponent<Animator>().SetTrigger("slideInstant");
            }
            else
            {
                abilitiesOuter[abilityProgress].GetComponent<Animator>().SetTrigger("slideInstant");
            }

            gm.PlayClip(gm.mac.Upgrade_02, true);
            pause = true;
            runOnceOnly = true;
            
        }

        if (!pause || skipScreen)
        {
            progress = nextProgress;
            runOnceOnly = false;
        }
    }

    /// <summary>
    /// Animates one ability stat: the first call works out the change, its sign and decimal places,
    /// then each tick writes the lerped value and change, e.g. old 10, new 12.5 reaches 12.5 and
    /// +2.5 at t 1; a drop shows no plus, as the negative number carries its own minus.
    /// </summary>
    private void UpdateAbility()
    {
        int abilityStatToUpdate = abilityStatProgress;

        if (!runOnceOnly)
        {
            attrChange = abilityStatNewVal[abilityProgress][abilityStatToUpdate] - abilityStatOldVal[abilityProgress][abilityStatToUpdate];
            attrNumDP = Util.GetNumDecimalPlaces(attrChange);
            // Any result above 1 is cut to 1, so at most one decimal place is shown.
            attrNumDP = attrNumDP > 1 ? 1 : attrNumDP;
            if(attrChange > 0) { attrSign = "+"; } else { attrSign = string.Empty; }
            runOnceOnly = true;
        }
        
        // Unlike the attribute step, this also waits on pause, so the stat stays still until
        // Unpause or a skip.
        if (!pause || skipScreen)
        {
            float attrNewVal = Mathf.Lerp(abilityStatOldVal[abilityProgress][abilityStatToUpdate], abilityStatNewVal[abilityProgress][abilityStatToUpdate], t);
            float changedAttrVal = Mathf.Lerp(0, attrChange, t);
            string attrTxtToUpdate = string.Empty;
            string changedAttrTxtToUpdate = string.Empty;
            // The unit is appended to both texts only when the stat has one.
            if (abilityStatUnit[abilityProgress][abilityStatToUpdate] != string.Empty)
            {
                attrTxtToUpdate = abilityStatPrefix[abilityProgress][abilityStatToUpdate] + attrNewVal.ToString("F" + attrNumDP) + abilityStatUnit[abilityProgress][abilityStatToUpdate];
                changedAttrTxtToUpdate = attrSign + changedAttrVal.ToString("F" + attrNumDP) + abilityStatUnit[abilityProgress][abilityStatToUpdate];
            }
            else
            {
                attrTxtToUpdate = abilityStatPrefix[abilityProgress][abilityStatToUpdate] + attrNewVal.ToString("F" + attrNumDP);
                changedAttrTxtToUpdate = attrSign + changedAttrVal.ToString("F" + attrNumDP);
            }
            abilityAllTrans[abilityProgress][abilityStatToUpdate].FindChild("StatVal").GetComponentInChildren<Text>().text = attrTxtToUpdate;
            abilityAllTrans[abilityProgress][abilityStatToUpdate].FindChild("StatChange").GetComponent<Text>().text = changedAttrTxtToUpdate;

            if (t < 1)
            {
                t += Time.deltaTime / animateTime;
            }
            else
            {
                // Each stat restarts t from 0 and recomputes its change on the next call.
                t = 0;
                abilityStatProgress++;
                runOnceOnly = false;
            }
        }
    }
}
