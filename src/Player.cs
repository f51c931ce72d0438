/*
 * Shared behaviour for a UI card showing one player's PlayerData, with helpers that load a club
 * image from a URL, add an animated level progress bar, and wire the card's button to open a
 * player modal or send a clan request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;



public class Player : MonoBehaviour {
	public GameObject progressBarPrefab;

	public PlayerData PlayerData {
		get;
		set;
	}

	protected IEnumerator UpdateClubImage(string url, GameObject club)
	{
		// A URL whose first four characters are not http gets http: prepended, which turns a
		// //host/path form into a full URL.
		if (url.Substring(0,4)!="http") {
			url = "http:" + url;
		}
		WWW www = new WWW(url);
		yield return www;

		// On a download error the club image is left unchanged. The empty texture is sized by
		// LoadImageIntoTexture, and the sprite pivot is centred.
		if (www.error == null) {
			Texture2D tempTex = new Texture2D(0, 0);
			www.LoadImageIntoTexture(tempTex);

			Sprite tempSprite = Sprite.Create(tempTex, new Rect(new Vector2(0, 0), new Vector2(tempTex.width, tempTex.height)), new Vector2(0.5f, 0.5f));
			club.GetComponent<Image>().sprite = tempSprite;
		}
	}

	protected void AddPlayerProgressBar()
	{
		GameObject progressBar;
		var parent = transform.Find ("CardTemplate-ProgressBar");
		// The bar is created under the CardTemplate-ProgressBar child without keeping world
		// position, then pinned at the parent's anchor.
		progressBar = Instantiate(progressBarPrefab,parent,false);

		progressBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,0f);

		int levelProgressTarget = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelProgressTarget(PlayerData.level,PlayerData.rating);
		int playerLevelProgress = PlayerData.levelProgress;

		// The bar is filled for the current level first, then a transition starts from the current
		// progress toward the target for this level and rating.
		progressBar.transform.FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(PlayerData.level,PlayerData.rating,PlayerData.levelProgress);
		progressBar.transform.FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().startProgressBarTransition(playerLevelProgress,playerLevelProgress,levelProgressTarget,2f);
	}

	protected void AddSquadPlayerOnClick()
	{
		// Existing listeners are kept here, unlike the shop and clan request variants, which clear
		// them first.
		GetComponent<Button>().onClick.AddListener(delegate() {
			ModalController.Instance().showPlayerModal(PlayerData,PlayerModalType.SquadPlayer);
		});
	}

	protected void AddShopPlayerOnClick()
	{
		GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<Button>().onClick.AddListener(delegate() {
			ModalController.Instance().showShopPlayerModal(PlayerData,PlayerModalType.ShopPlayer);
		});
	}

	protected void AddPlayerModalOnClick()
	{
		GetComponent<Button>().onClick.AddListener(delegate() {
			ModalController.Instance().showPlayerModal(PlayerData,PlayerModalType.Normal);
		});
	}

	protected void AddRequestPlayerMessage()
	{
		// The Clan object is looked up once when this is called, so it must already exist; the
		// click then sends this player's data ID as text.
		Clan clan = GameObject.Find("Clan").GetComponent<Clan>();

		GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<Button>().onClick.AddListener(delegate() {
			clan.sendPlayerRequestMessage(PlayerData.playerDataID.ToString());
		});
	}
}
