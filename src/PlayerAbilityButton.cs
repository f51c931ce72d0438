/*
 * On-screen button that fires one PlayerAbility and shows its recharge. Update advances every
 * ability this button has fired and not yet seen recover. While the current ability is on
 * cooldown, it shows the rounded remaining seconds and a fill clock, then hides them and drops the
 * ability from the list once it is ready. A pointer release compares the ability's cost with the
 * team's power before using it. SetAbility must have assigned an ability before the first release.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class PlayerAbilityButton : MonoBehaviour , IPointerDownHandler, IPointerUpHandler {

	private GameObject cooldownRoot;
	private Text cooldownText;
	private Image cooldownClock;

    /// <summary>
    /// Abilities are added only after a successful use here, and each is advanced only while it is
    /// in this list.
    /// </summary>
    List<PlayerAbility> abilitiesOnCooldownForThisButton;
    private PlayerAbility currentAbility;

    private SeController engineController;
	public PlayerUIElement playerButton;
	public GameManager gameManager;

	// Use this for initialization
	void Start () {
		
		cooldownRoot = transform.FindChild("Cooldown").gameObject;
		cooldownText = cooldownRoot.transform.FindChild("CooldownText").GetComponent<Text>();
		cooldownClock = cooldownRoot.transform.FindChild("CooldownClock").GetComponent<Image>();
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        abilitiesOnCooldownForThisButton = new List<PlayerAbility>();

        cooldownRoot.SetActive(false);
        cooldownClock.fillAmount = 1.0f;
   
    }

    // Update is called once per frame
    void Update () {

        if(currentAbility != null)
        {
            // Every listed ability is advanced, so one replaced through SetAbility keeps
            // recharging.
            for (int i = 0; i < abilitiesOnCooldownForThisButton.Count; i++)
            {
                abilitiesOnCooldownForThisButton[i].UpdateAbility();
            }

            AbilityState abilityState = currentAbility.GetCurrentState();

            if (abilityState.onCooldown)
            {
                // only show the cooldown if we need to
                if (!cooldownRoot.activeSelf)
                {
                    cooldownRoot.SetActive(true);
                }

                // update the cooldown UI
                cooldownText.text = "" + abilityState.timePassed;
                cooldownClock.fillAmount = abilityState.timerFillAmount;
            }
            else
            {
                // Removal happens only on the frame the visible countdown closes, so only the
                // current ability is dropped here.
                if (cooldownRoot.activeSelf)
                {
                    // if we are still showing the cooldown UI then remove it, as this means we just finished a cooldown.
                    cooldownRoot.SetActive(false);
                    abilitiesOnCooldownForThisButton.Remove(currentAbility);
                }
            }

        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The SeController on "PitchHolder" is looked up on the first release and then cached.
        if(engineController == null)
        {
            engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        }


        float currentEnergy = engineController.GetCurrentPlayersTeamPower();

        // The comparison is inclusive: a cost of 3 with exactly 3.0 power is allowed.
        if (currentAbility.GetCurrentState().abilityCost <= currentEnergy)
        {

            bool abilitySucussfullyUsed = currentAbility.UseAbility(this);

            if (abilitySucussfullyUsed)
            {
                // The Contains check keeps an ability from appearing twice, which would advance it
                // twice per frame.
                if (!abilitiesOnCooldownForThisButton.Contains(currentAbility))
                {
                    abilitiesOnCooldownForThisButton.Add(currentAbility);
                }
            }
        }
        else
        {
            // When power is short, the "EnergyToastText" animator gets the "Show" trigger instead.
            Animator animator = GameObject.Find("EnergyToastText").GetComponent<Animator>();
            animator.SetTrigger("Show");
        }
    }

    public void SetAbility(PlayerAbility newAbility, PlayerUIElement elementUsed)
    {
        currentAbility = newAbility;
        playerButton = elementUsed;
    }

    private void ReenableButton()
    {
        cooldownRoot.SetActive(false);
    }
}
