/*
 * Manages the in-match hand of four power cards plus a preview of the next one, fed from a
 * shuffled queue of the team's abilities. GenerateInitialState shuffles and queues the abilities,
 * deals four cards into the slots and builds a fifth in the next-card slot. Each play destroys the
 * used card, moves the preview into its slot, sends the used ability to the back of the queue and
 * builds a new preview from the front. Update passes the team's current power to each slot every
 * frame for its cooldown display.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PowerCardController : MonoBehaviour
{
    const int totalCards = 4;
    public GameObject powerCardPrefab;

    List<PlayerAbility> abilityStack;
    
    Transform nextSlotTransform;
    PlayerAbility nextAbility;
    GameObject nextSlotObject;

    Transform[] cardSlotTransforms;
    PowerCardElement[] cardSlots;
    PlayerAbility[] availableAbilities;
    GameObject[] cardObjects;

    SeController engineController;

    void Start ()
    {
        nextSlotTransform = transform.FindChild("NextCardSlot");
        cardSlots = GetComponentsInChildren<PowerCardElement>();
        // Slot indices follow the order in which GetComponentsInChildren finds the
        // PowerCardElement children.
        Transform[] temp = new Transform[totalCards];
        for (int i = 0; i < cardSlots.Length; i++)
        {
            temp[i] = cardSlots[i].transform;
        }
        cardSlotTransforms = temp;
        availableAbilities = new PlayerAbility[totalCards];
        cardObjects = new GameObject[totalCards];
        abilityStack = new List<PlayerAbility>();
    }

    void Update()
    {
        if (GameObject.Find("PitchHolder") != null)
        {
            if (engineController == null)
            {
                engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
            }

            if (engineController != null)
            {
                float currentTeamsPower = engineController.GetCurrentPlayersTeamPower();
                for (int i = 0; i < cardSlots.Length; i++)
                {
                    cardSlots[i].UpdateCooldownTimer(currentTeamsPower);
                }
            }
        }
        
    }

    public void GenerateInitialState(PlayerAbility[] teamAbilities)
    {
        //ShuffleAndPopulate abillity stack
        for (int i = 0; i < teamAbilities.Length; i++ )
        {
            PlayerAbility temp = teamAbilities[i];
            // Random.Range with ints excludes its upper bound, so each position swaps with itself
            // or a later one. This is a Fisher-Yates shuffle done in place on the caller's array.
            int randomIndex = Random.Range(i, teamAbilities.Length);
            teamAbilities[i] = teamAbilities[randomIndex];
            teamAbilities[randomIndex] = temp;
        }

        for(int i =0; i < teamAbilities.Length; i++)
        {
            abilityStack.Add(teamAbilities[i]);
        }

        //Fill up initial slots.
        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(0);
        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(1);
        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(2);
        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(3);
        GenerateNewPlayerCard(abilityStack[0]);

    }

    void GenerateNewPlayerCard(PlayerAbility ability)
    {

        GameObject newCardSlot = (GameObject)GameObject.Instantiate(powerCardPrefab, nextSlotTransform, false);
        
        AbilityState currentState = ability.GetCurrentState();
        Transform background = newCardSlot.transform.FindChild("BackgroundPanel");
        background.FindChild("NamePanel").FindChild("NameText").GetComponent<Text>().text = currentState.name;
        background.FindChild("CardPower").FindChild("CardPowerText").GetComponent<Text>().text = currentState.abilityCost.ToString();

        PlayerAbilityImageController imgController = GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>();

        imgController.LoadAbilityImage(currentState.abilityID, background.FindChild("AbilityIcon"));

        int rarity = currentState.rarity;
        Color temp = Color.white;
        // Rarities 0 to 2 get their own tint; any other rarity keeps white.
        switch (rarity)
        {
            case 0:
                ColorUtility.TryParseHtmlString("#FFD62CFF", out temp);
                break;
            case 1:
                ColorUtility.TryParseHtmlString("#00DFFFFF", out temp);
                break;
            case 2:
                ColorUtility.TryParseHtmlString("#B100FFFF", out temp);
                break;
                
        }

        background.GetComponent<Image>().color = temp;

        nextSlotObject = newCardSlot;
        nextAbility = ability;
        // Removing the head after building the card moves the queue forward by one for each
        // generated card.
        abilityStack.Remove(abilityStack[0]);
    }

    void MovePlayerCardToSlot(int index)
    {
        nextSlotObject.transform.SetParent(cardSlotTransforms[index], false);
        cardObjects[index] = nextSlotObject;
        cardSlots[index].ability = nextAbility;
    }

    public void SelectPowerCard()
    {

    }

    public void UsePowerCard(int index, PlayerAbility abilityUsed)
    {
        GameObject.Destroy(cardObjects[index]);
        // The preview card fills the freed slot before the used ability is queued. If the queue
        // was empty, the used ability comes straight back as the new preview.
        MovePlayerCardToSlot(index);
        
        abilityStack.Add(abilityUsed);

        GenerateNewPlayerCard(abilityStack[0]);
    }
}
