/*
 * Options drop-down under a player card. It starts hidden, and its info button opens the player
 * modal with the parent card's data, then closes the drop-down.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerCardDropDown : MonoBehaviour
{
    private bool showDropDownOpts;

    // Use this for initialization
    void Start ()
	{
        showDropDownOpts = false;
        gameObject.SetActive(false);
        if (transform.Find("CardTemplateInfoButton"))
        {
            PlayerCard parentScript = transform.parent.gameObject.GetComponent<PlayerCard>();
            transform.Find("CardTemplateInfoButton").GetComponent<Button>().onClick.AddListener(() => {
                ModalController.Instance().showPlayerModal(parentScript.PlayerData, PlayerModalType.SquadPlayer);
                this.toggle();
            });

        }
	}
		
    /// <summary>
    /// The flag and the object's active state always flip together, so each call alternates between
    /// showing and hiding.
    /// </summary>
    public void toggle()
    {
        if (showDropDownOpts == true)
        {
            showDropDownOpts = false;
            gameObject.SetActive(false);
        }
        else
        {
            showDropDownOpts = true;
            gameObject.SetActive(true);
        }
    }
}
