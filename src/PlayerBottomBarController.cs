/*
 * Shows one player's small card in a bottom bar. AddPlayer stores player info by shirt number;
 * ShowPlayer fills the card's name, position, image and rarity background, skipping work if that
 * shirt is already shown. Start must run first to find the card template.
 */
using UnityEngine;
using BRITEVEX.Player.PlayerFunctions;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerBottomBarController : MonoBehaviour {
  public Sprite[] cardBackgrounds;

  private GameManager gm;

  private Dictionary<int, Sprite> playerImages = new Dictionary<int, Sprite>();
  private Dictionary<int, SeFixtureInfo.SePlayerInfo> playerInfo = new Dictionary<int, SeFixtureInfo.SePlayerInfo>();
  private int currentDisplayedPlayer;

  private Transform card;

  void Start () {
    gm = GameObject.Find ("GameManager").GetComponent<GameManager> ();
    card = transform.FindChild ("SmallCardTemplate");
  }

  public void AddPlayer (SeFixtureInfo.SePlayerInfo player, int shirtID) {
    playerInfo[shirtID] = player;
  }

  public void ShowPlayer (int shirtID) {
    // currentDisplayedPlayer starts at 0, so shirt 0 shows nothing until another shirt has been
    // shown; an unknown shirt number throws from the dictionary lookup.
    if (currentDisplayedPlayer != shirtID) {
      currentDisplayedPlayer = shirtID;
      SeFixtureInfo.SePlayerInfo player = playerInfo[shirtID];
      card.FindChild ("CardTemplate-Name").GetComponent<Text> ().text = player.surname;
      card.FindChild ("CardTemplate-Pos").GetComponent<Text> ().text = player.positionString;

      gm.getPlayerImage (player.playerDataID, card.FindChild ("CardTemplate-Image").gameObject, true, false);

      int rarity = PlayerFunctions.GetPlayerCardType (player.ratingOrig);
      // cardBackgrounds is indexed by the card type from ratingOrig, so it needs an entry for
      // every type returned.
      card.FindChild ("CardTemplate-Background").GetComponent<Image> ().sprite = cardBackgrounds[rarity];
    }
  }

  /// <summary>
  /// The marker is shown or hidden through CanvasGroup alpha alone, leaving its object active.
  /// </summary>
  public void ShowInPossession () {
    card.FindChild ("InPossession").GetComponent<CanvasGroup> ().alpha = 1f;
  }

  public void HideInPossession () {
    card.FindChild ("InPossession").GetComponent<CanvasGroup> ().alpha = 0f;
  }
}
