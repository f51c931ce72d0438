/*
 * Tracks one pending card play on the pitch, either an ability card or a substitution. SetAbility
 * records the ability and, depending on its usage type and play area, either highlights usable
 * players through SeController or sizes and shows a child overlay and BoxCollider that bound where
 * it may be placed. UseAbility then fires it at a pitch point or at a player, but only when the
 * current team's power covers its cost. SetSub and UseSub swap two entries of team1PlayerUISubs
 * under the same parent board. ClearAbility and ClearSub reset the flags on the shared
 * PitchInputHandler and hide usable players, and SetAbility needs Start to have found that handler
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PitchCardController : MonoBehaviour
{
    /// <summary>
    /// -1 is the "no substitution selected" value that SubSet, SameSubSelected and ClearSub all
    /// rely on.
    /// </summary>
    private int playerIndex = -1;
    private int cardIndex;
    private PlayerAbility abilityToPlay;
    private PitchInputHandler pitchInput;
    private SeController engineController;
    private SubCardElement subCardSource;
    private PowerCardElement abilityCardSource;

    /// <summary>
    /// Each play-area group of four vectors feeds SetAbility: Size and Pos become the BoxCollider
    /// size and center, Scale and Loc the overlay's localScale and localPosition; Scale is Size
    /// divided by 10 on x and z, e.g. 4.25 gives 0.425.
    /// </summary>
    private Vector3 middleSize = new Vector3(5, 0, 5);
    private Vector3 middlePos = new Vector3(0f, 0.003f, 0f);
    private Vector3 middleScale = new Vector3(0.5f, 1, 0.5f);
    private Vector3 middleLoc = new Vector3(0f, 0.003f, 0f);

    private Vector3 yourHalfSize = new Vector3(5, 0, 4.25f);
    private Vector3 yourHalfPos = new Vector3(0f, 0.003f, 2.13f);
    private Vector3 yourHalfScale = new Vector3(0.5f, 1, 0.425f);
    private Vector3 yourHalfLoc = new Vector3(0f, 0.003f, 2.13f);

    private Vector3 yourAreaSize = new Vector3(3.9f, 0, 1.65f);
    private Vector3 yourAreaPos = new Vector3(0f, 0.003f, 3.374f);
    private Vector3 yourAreaScale = new Vector3(0.39f, 1, 0.165f);
    private Vector3 yourAreaLoc = new Vector3(0f, 0.003f, 3.374f);

    private Vector3 fullPitchSize = new Vector3(5, 0, 8.6f);
    private Vector3 fullPitchPos = new Vector3(0, 0.003f, -0.09f);
    private Vector3 fullPitchScale = new Vector3(0.5f, 1, 0.86f);
    private Vector3 fullPitchLoc = new Vector3(0f, 0.003f, -0.09f);

    // Use this for initialization
    void Start()
    {
        pitchInput = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
    }

    public void SetAbility(PlayerAbility ability, int index, PowerCardElement sourceCard)
    {
        // Ends any pending substitution first, and as a side effect looks up engineController,
        // which the player-select branch below uses without its own null check.
        ClearSub();

        pitchInput.abilityBeingPlayed = true;
        int abilityType = ability.GetAbilityUsageType(); /* 1 -> global, 2 -> pitch select, 3 -> player select */
        pitchInput.abilityPlayType = abilityType;
        int playRestriction = ability.GetAbilityPlayArea(); /* 1 -> middle, 2 -> your half, 3 -> your area, 4 -> full pitch */

        switch (abilityType)
        {
            // Player-select abilities use no overlay; only the pair of flags passed to
            // ShowUsablePlayers depends on the play area, with area 4 and unknown areas treated
            // like area 2.
            case 3:
                switch (playRestriction)
                {
                    case 1: engineController.ShowUsablePlayers(true, true); break;
                    case 2: engineController.ShowUsablePlayers(true, false); break;
                    case 3: engineController.ShowUsablePlayers(false, true); break;
                    default: engineController.ShowUsablePlayers(true, false); break;
                }
                break;
            
            // Global and pitch-select abilities both get the placement overlay; play area 4 and
            // any unknown value use the full-pitch dimensions.
            case 1:
            case 2:
                // The first child is the overlay that ClearAbility hides again.
                Transform pitchCardUI = transform.GetChild(0).transform;
                Vector3 colliderSize = new Vector3();
                Vector3 colliderPos = new Vector3();
                Vector3 uiScale = new Vector3();
                Vector3 uiPos = new Vector3();
                switch (playRestriction)
                {
                    case 1:
                        colliderSize = middleSize;
                        colliderPos = middlePos;
                        uiScale = middleScale;
                        uiPos = middleLoc;
                        break;
                    case 2:
                        colliderSize = yourHalfSize;
                        colliderPos = yourHalfPos;
                        uiScale = yourHalfScale;
                        uiPos = yourHalfLoc;
                        break;
                    case 3:
                        colliderSize = yourAreaSize;
                        colliderPos = yourAreaPos;
                        uiScale = yourAreaScale;
                        uiPos = yourAreaLoc;
                        break;
                    case 4:
                        colliderSize = fullPitchSize;
                        colliderPos = fullPitchPos;
                        uiScale = fullPitchScale;
                        uiPos = fullPitchLoc;
                        break;
                    default:
                        colliderSize = fullPitchSize;
                        colliderPos = fullPitchPos;
                        uiScale = fullPitchScale;
                        uiPos = fullPitchLoc;
                        break;
                }

                // The collider is enabled only after it is resized, and ClearAbility disables it.
                transform.GetComponent<BoxCollider>().size = colliderSize;
                transform.GetComponent<BoxCollider>().center = colliderPos;
                pitchCardUI.localScale = uiScale;
                pitchCardUI.localPosition = uiPos;
                pitchCardUI.gameObject.SetActive(true);
                transform.GetComponent<BoxCollider>().enabled = true;
                break;

            default:
                break;
        }

        // Stored after the switch, so a usage type other than 1–3 still records the ability
        // without showing anything.
        abilityToPlay = ability;
        cardIndex = index;
        abilityCardSource = sourceCard;

        // Width is 25 per cost unit at a fixed height of 18, e.g. a cost of 3 gives 75;
        // ClearAbility sets the width back to 0.
        GameObject.Find("PowerCostIndicator").GetComponent<RectTransform>().sizeDelta = new Vector2(25 * abilityToPlay.GetAbilityCost(), 18);

    }

    /// <summary>
    /// Unlike SetAbility, this finds pitchInput and engineController itself if they are still null;
    /// it does not clear a pending ability.
    /// </summary>
    public void SetSub(int index, SubCardElement source)
    {
        playerIndex = index;

        if(pitchInput == null)
        {
            pitchInput = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
        }

        pitchInput.subBeingPlayed = true;

        if (engineController == null)
        {
            engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        }

        engineController.ShowUsablePlayers(true, false);

        subCardSource = source;
    }

    /// <summary>
    /// Sets the target position, then compares the ability's cost with team power, where an equal
    /// amount is enough. If the ability's own UseAbility reports success, all ability state is
    /// cleared and true returned; if it fails, the ability stays set so another spot can be tried;
    /// if power is short, the energy toast animation plays and false is returned.
    /// </summary>
    public bool UseAbility(Vector3 coords)
    {
        abilityToPlay.SetAbilityPos(coords);

        if (engineController == null)
        {
            engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        }

        float power = engineController.GetCurrentPlayersTeamPower();

        if (abilityToPlay.GetCurrentState().abilityCost <= power)
        {
            bool result = abilityToPlay.UseAbility(null, false);
            if (result)
            {
                ClearAbility();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            GameObject.Find("EnergyToastText").GetComponent<Animator>().SetTrigger("Show");
            return false;
        }
    }

    /// <summary>
    /// Same flow as the coordinate overload, except that the ability is aimed at a player ID
    /// instead of a pitch position.
    /// </summary>
    public bool UseAbility(int playerID)
    {
        abilityToPlay.SetTargetPlayer(playerID);

        if (engineController == null)
        {
            engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        }

        float power = engineController.GetCurrentPlayersTeamPower();

        if (abilityToPlay.GetCurrentState().abilityCost <= power)
        {
            bool result = abilityToPlay.UseAbility(null, false);
            if (result)
            {
                ClearAbility();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            GameObject.Find("EnergyToastText").GetComponent<Animator>().SetTrigger("Show");
            return false;
        }
    }

    /// <summary>
    /// Needs SetSub to have stored the outgoing index in playerIndex; playerClicked is the incoming
    /// one, and both index team1PlayerUISubs. The outgoing element moves up to the board's parent
    /// and is hidden, while the incoming one is parented to the board, shown and anchored at (0,
    /// 0).
    /// </summary>
    public void UseSub(int playerClicked)
    {
        SeController engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();

        Transform playerToMoveOut = engineController.team1PlayerUISubs[playerIndex].transform;
        Transform playerToMoveIn = engineController.team1PlayerUISubs[playerClicked].transform;

        Transform parentBoard = playerToMoveOut.parent;
        playerToMoveOut.SetParent(parentBoard.parent);
        playerToMoveOut.gameObject.SetActive(false);
        playerToMoveOut.GetComponent<Animator>().SetTrigger("Deselect");
        
        playerToMoveIn.SetParent(parentBoard);
        playerToMoveIn.gameObject.SetActive(true);
        playerToMoveIn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        ClearSub();
    }

    /// <summary>
    /// Reverses SetAbility: hides overlay and collider, clears the input flag, resets the cost
    /// indicator width to 0 and sets cardIndex to -1.
    /// </summary>
    public void ClearAbility()
    {
        abilityToPlay = null;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetComponent<BoxCollider>().enabled = false;
        pitchInput.abilityBeingPlayed = false;
        cardIndex = -1;
        abilityCardSource = null;

        if (engineController == null)
        {
            engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        }

        engineController.HideUsablePlayers();

        GameObject.Find("PowerCostIndicator").GetComponent<RectTransform>().sizeDelta = new Vector2(0, 18);
    }

    public void ClearSub()
    {
        pitchInput.subBeingPlayed = false;
        playerIndex = -1;
        subCardSource = null;

        if (engineController == null)
        {
            engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        }

        engineController.HideUsablePlayers();
    }

    /// <summary>
    /// True whenever an ability is stored, which lasts until ClearAbility runs.
    /// </summary>
    public bool AbilitySet()
    {
        if(abilityToPlay == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool SubSet()
    {
        if(playerIndex == -1)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Calls Equals on the stored ability, so callers should check AbilitySet first.
    /// </summary>
    public bool SameAbilitySelected(PlayerAbility newAbility)
    {
        if (abilityToPlay.Equals(newAbility))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public PowerCardElement GetAbilitySource()
    {
        return abilityCardSource;
    }

    /// <summary>
    /// Compares with the stored outgoing index, which is -1 when no substitution is pending.
    /// </summary>
    public bool SameSubSelected(int playerID)
    {
        if(playerID == playerIndex)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public SubCardElement GetSubSource()
    {
        return subCardSource;
    }
}
