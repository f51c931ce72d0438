using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;

/// <summary>
/// Opens every menu modal from its template, as a child of this object, and keeps the open ones in
/// order so that closeModal closes the newest and closeAllModals closes them all.
/// </summary>
public class ModalController : MonoBehaviour {

	static ModalController modalController;

	public GameObject playerModal;
	public GameObject shopPlayerModal;
	public GameObject packModal;
	public GameObject powerCardModal;
	public GameObject cashModal;
	public GameObject noCreditsModal;
	public GameObject dataPackEditModal;
	public GameObject donationsModal;
	public GameObject requestPlayersModal;
	public GameObject arenasModal;
	public GameObject achievementsModal;
	public GameObject settingsModal;
	public GameObject leaderboardModal;
	public GameObject fixtureListModal;
	public GameObject tvListModal;
	public GameObject playerProfileModal;
	public GameObject changeNameModal;
	public GameObject clanLeaderboardModal;
	public GameObject clanBadgeModal;
	public GameObject clanCountriesModal;
	public GameObject clanHomeKitModal;
	public GameObject dataPackSelectModal;
	public GameObject noDataPackModal;

	/// <summary>
	/// Oldest first; the last entry is the modal on top.
	/// </summary>
	List<GameObject> openModals = new List<GameObject>();

	// This will return the one active ModalController object in the scene
	public static ModalController Instance()
	{
		if (!modalController)
		{
			modalController = FindObjectOfType(typeof(ModalController)) as ModalController;
			if (!modalController)
			{
				Debug.LogError("There needs to be one active ModalController script on a GameObject in your scene.");
			}
		}
		return modalController;
	}

	GameObject OpenModal(GameObject template)
	{
		GameObject modal = Instantiate(template, this.transform, false);
		modal.SetActive(true);
		openModals.Add(modal);

		Transform closeButton = modal.transform.Find("TopPanel/ModalTopPanel/CloseButton");
		if (closeButton != null)
		{
			closeButton.GetComponent<Button>().onClick.AddListener(closeModal);
		}
		return modal;
	}

	public void closeModal()
	{
		// Modals destroyed by their own controllers (the data pack screens) are dropped first.
		openModals.RemoveAll(modal => !modal);
		if (openModals.Count > 0)
		{
			Destroy(openModals[openModals.Count - 1]);
			openModals.RemoveAt(openModals.Count - 1);
		}
	}

	/// <summary>
	/// Returns whether any modal was open, so the back button only offers to exit when none was.
	/// </summary>
	public bool closeAllModals()
	{
		openModals.RemoveAll(modal => !modal);
		bool anyOpen = openModals.Count > 0;
		foreach (GameObject modal in openModals)
		{
			Destroy(modal);
		}
		openModals.Clear();
		return anyOpen;
	}

	static void SetText(GameObject modal, string path, string text)
	{
		modal.transform.Find(path).GetComponent<Text>().text = text;
	}

	static void SetTitle(GameObject modal, string title)
	{
		SetText(modal, "TopPanel/ModalTopPanel/TitleText", title);
	}

	/// <summary>
	/// Lists are drawn by cloning a hidden template row next to itself, once per entry.
	/// </summary>
	static GameObject AddRow(Transform rowTemplate)
	{
		rowTemplate.gameObject.SetActive(false);
		GameObject row = Instantiate(rowTemplate.gameObject, rowTemplate.parent, false);
		row.SetActive(true);
		return row;
	}

	#region Players and packs
	public void showPlayerModal(PlayerData playerData, PlayerModalType type)
	{
		GameObject modal = OpenModal(playerModal);
		modal.GetComponent<PlayerModal>().PlayerData = playerData;
		modal.GetComponent<PlayerModal>().FillPlayerModal(type);
	}

	/// <summary>
	/// GameManager.BuyPlayerCallback finds this modal by the name PlayerCardShopModal.
	/// </summary>
	public void showShopPlayerModal(PlayerData playerData, PlayerModalType type)
	{
		GameObject modal = OpenModal(shopPlayerModal);
		modal.name = "PlayerCardShopModal";
		modal.GetComponent<PlayerModal>().PlayerData = playerData;
		modal.GetComponent<PlayerModal>().FillPlayerModal(type);

		GameObject.Find("BuyPlayer").transform.Find("Image").GetComponent<Button>().onClick.AddListener(() => PlayerFunctions.BuyPlayer(playerData, false));
		GameObject.Find("BuyPlayerMulti").transform.Find("Image").GetComponent<Button>().onClick.AddListener(() => PlayerFunctions.BuyPlayer(playerData, true));
	}

	/// <summary>
	/// The price follows GameManager.buyPack: the open-now credits, free for a slot pack, else
	/// the shop price of the level. A slot pack whose timer has not started costs drawPackSlots'
	/// price for its whole open time to open now (one credit per started ten minutes), and offers
	/// its start button only while no slot has started, as drawPackSlots lets one slot count down
	/// at a time. packType is not needed to draw the modal.
	/// </summary>
	public void showPackModal(int packLevel, int packSlot, int CreditAmount, int packType)
	{
		GameObject modal = OpenModal(packModal);
		SetTitle(modal, Util.GetPackName(packLevel, false));
		modal.transform.Find("PackImage").GetComponent<PackImageController>().LoadPackImage(packLevel);

		ClubData club = GameManager.Instance().gameData.clubData;
		int[] slotDates = { club.slot1PackDate, club.slot2PackDate, club.slot3PackDate, club.slot4PackDate };
		bool unstarted = packSlot > 0 && slotDates[packSlot - 1] <= 0;
		PackStartController startButton = modal.GetComponentInChildren<PackStartController>();
		startButton.gameObject.SetActive(unstarted && System.Array.TrueForAll(slotDates, date => date <= 0));
		startButton.packSlot = packSlot;
		startButton.GetComponent<Button>().onClick.AddListener(closeModal);
		if (unstarted)
		{
			CreditAmount = (int)Mathf.Max(1f, Mathf.Ceil(Mathf.Floor(Util.GetPackOpenNowTime(packLevel) / 60f) / 10f));
		}

		int price = CreditAmount;
		if (CreditAmount <= 0)
		{
			price = (packSlot > 0) ? 0 : Util.GetBuyPackAmount(packLevel, 0);
		}
		SetText(modal, "PriceText", price.ToString());

		ShopBuyPack buyButton = modal.GetComponentInChildren<ShopBuyPack>();
		buyButton.packLevel = packLevel;
		buyButton.packSlot = packSlot;
		buyButton.CreditAmount = CreditAmount;
		buyButton.GetComponent<Button>().onClick.AddListener(closeModal);
	}

	public void showPowerCardModal(int powerCardDataID, int level, int levelProgress)
	{
		PowerCardModal modal = OpenModal(powerCardModal).GetComponent<PowerCardModal>();
		modal.powerCardDataID = powerCardDataID;
		modal.level = level;
		modal.levelProgress = levelProgress;
		modal.FillPlayerModal();
	}

	public void showCashModal(int cashLevel, int CreditAmount, int CashAmount)
	{
		GameObject modal = OpenModal(cashModal);
		SetTitle(modal, Util.GetCashName(cashLevel));
		modal.transform.Find("CashImage").GetComponent<PackImageController>().LoadCashImage(cashLevel);
		SetText(modal, "CashText", Util.NumberFormatter(CashAmount));
		SetText(modal, "PriceText", CreditAmount.ToString());

		ShopCashActions buyButton = modal.GetComponentInChildren<ShopCashActions>();
		buyButton.cashLevel = cashLevel;
		buyButton.GetComponent<Button>().onClick.AddListener(closeModal);
	}

	/// <summary>
	/// Used for both cash and credits: its button closes every modal and moves to the shop screen.
	/// </summary>
	public void showNoCreditsModal(string title, string message, string buttonText)
	{
		GameObject modal = OpenModal(noCreditsModal);
		SetTitle(modal, title);
		SetText(modal, "MessageText", message);
		Transform shopButton = modal.transform.Find("ShopButton");
		shopButton.GetComponentInChildren<Text>().text = buttonText;
		shopButton.GetComponent<Button>().onClick.AddListener(() => {
			closeAllModals();
			GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveToScreen(-2);
		});
	}

	/// <summary>
	/// Shows the squad players whose XP was raised by club donations since the last visit.
	/// </summary>
	public void showDonationsMessage()
	{
		GameManager gm = GameManager.Instance();
		GameObject modal = OpenModal(donationsModal);
		SetTitle(modal, Translation.GetText("donation-received"));
		Transform panel = modal.transform.Find("PlayersPanel");

		foreach (int playerDataID in gm.gameData.donationMessageData.dm_PlayerDataID)
		{
			int index = System.Array.IndexOf(gm.gameData.playerDataIDs, playerDataID);
			if (index >= 0)
			{
				GameObject card = Instantiate(gm.PlayerCard, panel, false);
				card.GetComponent<PlayerCard>().PlayerData = gm.gameData.playerData[index];
				card.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.PackPlayer);
			}
		}
	}

	/// <summary>
	/// A tap on a squad card sends the request (Clan.sendPlayerRequestMessage), which closes this.
	/// </summary>
	public void showRequestPlayersModal()
	{
		GameManager gm = GameManager.Instance();
		GameObject modal = OpenModal(requestPlayersModal);
		SetTitle(modal, Translation.GetText("request-players"));
		Transform panel = modal.transform.Find("PlayersPanel");

		foreach (PlayerData playerData in gm.gameData.playerData)
		{
			GameObject card = Instantiate(gm.PlayerCard, panel, false);
			card.GetComponent<PlayerCard>().PlayerData = playerData;
			card.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.DonationRequest);
		}
	}
	#endregion

	#region Main screen
	public void ProfileHandler(int cid)
	{
		GameManager.Instance().ProfileHandler(cid);
	}

	public void ShowArenasModal(int arenaLevel)
	{
		DrawArenaModalContent(OpenModal(arenasModal), arenaLevel);
	}

	/// <summary>
	/// ArenaModalSwiper asks for the arenas either side without bounds; a level with no arena image
	/// leaves the modal as it is.
	/// </summary>
	public void DrawArenaModalContent(GameObject modal, int arenaLevel)
	{
		ArenaImageController arenaImage = modal.transform.Find("ArenaModal-Image").GetComponent<ArenaImageController>();
		if (arenaLevel < 0 || arenaLevel >= arenaImage.arenaImages.Length)
		{
			return;
		}
		modal.GetComponent<ArenaModalSwiper>().ArenaLevel = arenaLevel;
		arenaImage.LoadArenaImage(arenaLevel);
		SetText(modal, "ArenaModal-Name", Util.GetArenaName(arenaLevel));
		SetText(modal, "ArenaModal-Level", Util.GetArenaLevelName(arenaLevel));
		SetText(modal, "ArenaModal-Trophies", Util.GetMinPointsRequiredForArenaLevel(arenaLevel).ToString());
	}

	/// <summary>
	/// AchievementsPanel holds one row per type, named Achievement plus the type number, as
	/// GameManager.AchievementClaimedCallback expects. One row of each chain shows, by the same
	/// rule as that callback: the first step not yet claimed, or the last step once all are.
	/// </summary>
	public void ShowAchievementsModal()
	{
		GameManager gm = GameManager.Instance();
		GameObject modal = OpenModal(achievementsModal);
		Transform panel = modal.transform.Find("AchievementsPanel");

		Achievements achievements = new Achievements();
		foreach (ServerAchievement serverAchievement in gm.gameData.achievementsData)
		{
			achievements.SetAchieved((Achievement.type)serverAchievement.achievementType, serverAchievement.achieved == 1);
			achievements.SetClaimed((Achievement.type)serverAchievement.achievementType, serverAchievement.claimed == 1);
		}

		int lastParent = 0;
		bool prevWasClaimed = false;
		foreach (KeyValuePair<Achievement.type, Achievement> entry in achievements.List)
		{
			Achievement achievement = entry.Value;
			if (lastParent != achievement.ParentReward)
			{
				lastParent = achievement.ParentReward;
				prevWasClaimed = false;
			}

			bool display = achievement.ChildrenNumber == 1
				|| (achievement.Claimed && achievement.ParentOrder == achievement.ChildrenNumber)
				|| (!achievement.Claimed && achievement.ParentOrder == 1)
				|| (!achievement.Claimed && prevWasClaimed);
			prevWasClaimed = achievement.Achieved && achievement.Claimed;

			GameObject row = panel.Find("Achievement" + ((int)entry.Key).ToString()).gameObject;
			row.SetActive(display);
			SetText(row, "NameText", achievement.AchievementName);
			SetText(row, "DescriptionText", achievement.AchievementDescription);

			// Gold stars mark the claimed steps; a single-step achievement uses only the middle star.
			for (int star = 1; star <= 3; star++)
			{
				bool shown = achievement.ChildrenNumber > 1 || star == 2;
				bool gold = (achievement.ChildrenNumber == 1) ? achievement.Claimed : (star < achievement.ParentOrder || (star == achievement.ParentOrder && achievement.Claimed));
				row.transform.Find("StarGold" + star).gameObject.SetActive(shown && gold);
				row.transform.Find("StarWhite" + star).gameObject.SetActive(shown && !gold);
			}

			Transform rewards = row.transform.Find("RewardsPanel");
			SetText(rewards.gameObject, "CreditsText", "+" + achievement.CreditsReward);
			SetText(rewards.gameObject, "LevelText", "+" + achievement.ManagerPointsReward);
			GameObject greenButton = rewards.Find("GreenButton").gameObject;
			greenButton.SetActive(achievement.Achieved && !achievement.Claimed);
			greenButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("claim");
			greenButton.GetComponent<Button>().onClick.AddListener(() => gm.AchievementClaimed(greenButton, achievement));
		}
	}

	/// <summary>
	/// The template carries Settings (and the AjaxRequest it posts with); its buttons are wired to
	/// the Settings toggles and the help screen.
	/// </summary>
	public void ShowSettingsModal()
	{
		GameObject modal = OpenModal(settingsModal);
		Settings settings = modal.GetComponent<Settings>();

		Button musicButton = modal.transform.Find("MusicButton").GetComponent<Button>();
		Button sfxButton = modal.transform.Find("SfxButton").GetComponent<Button>();
		Button playServicesButton = modal.transform.Find("PlayServicesButton").GetComponent<Button>();
		musicButton.transform.Find("MusicEnabledText").GetComponentInChildren<Text>().text = Translation.GetText(PlayerPrefs.GetInt("Music") == 1 ? "settings-on" : "settings-off");
		sfxButton.transform.Find("SfxEnabledText").GetComponentInChildren<Text>().text = Translation.GetText(PlayerPrefs.GetInt("Sfx") == 1 ? "settings-on" : "settings-off");
		playServicesButton.transform.Find("PlayServicesConnectedText").GetComponent<Text>().text = Translation.GetText(Social.localUser.authenticated ? "settings-connected" : "settings-disconnected");

		musicButton.onClick.AddListener(() => settings.MusicEnabled(musicButton));
		sfxButton.onClick.AddListener(() => settings.SfxEnabled(sfxButton));
		playServicesButton.onClick.AddListener(() => settings.SocialUserConnectToggle(playServicesButton));
		modal.transform.Find("HelpButton").GetComponent<Button>().onClick.AddListener(() => {
			closeAllModals();
			HelpController.Instance().LoadHelp();
		});

		// One row per language of the translations file; UpdateLanguage posts the backend's name
		// for it and keeps the file's name.
		Translation translation = GameObject.Find("Startup").GetComponent<Translation>();
		Transform languageRow = modal.transform.Find("LanguagesPanel/LanguageRow");
		foreach (string language in Translation.GetAvailableLanguages())
		{
			GameObject row = AddRow(languageRow);
			SetText(row, "NameText", language);
			row.GetComponent<Button>().onClick.AddListener(() => translation.UpdateLanguage(Translation.GetLanguageCodeForBackEnd(language), language));
		}
	}

	public void ShowLeaderboardModal()
	{
		OpenModal(leaderboardModal);
	}

	public void ShowFixtureListModal()
	{
		OpenModal(fixtureListModal);
	}

	public void ShowTVListModal()
	{
		OpenModal(tvListModal);
	}

	/// <summary>
	/// The user's own club. closeOthers first closes the modals already open.
	/// </summary>
	public void ShowPlayerProfileModal(bool closeOthers)
	{
		if (closeOthers)
		{
			closeAllModals();
		}
		ClubData clubData = GameManager.Instance().gameData.clubData;
		GameObject modal = OpenModal(playerProfileModal);
		SetTitle(modal, clubData.clubName);
		SetText(modal, "LevelText", clubData.level.ToString());
		SetText(modal, "TrophiesText", clubData.gamePoints.ToString());
		SetText(modal, "WinsText", clubData.wins.ToString());
		SetText(modal, "ClubText", clubData.clanName);
	}

	/// <summary>
	/// The template carries Settings; its OK button sends the typed name through
	/// Settings.ChangeNameRequest, whose callback closes this modal. A null name starts the input
	/// from the club's current name.
	/// </summary>
	public void ShowChangeNameModal(string name)
	{
		GameObject modal = OpenModal(changeNameModal);
		Settings settings = modal.GetComponent<Settings>();
		InputField nameInput = modal.transform.Find("NameInput").GetComponent<InputField>();
		nameInput.text = name ?? GameManager.Instance().gameData.clubData.clubName;
		modal.transform.Find("OkButton").GetComponent<Button>().onClick.AddListener(() => settings.ChangeNameRequest(nameInput.text));
	}
	#endregion

	#region Clans
	/// <summary>
	/// A clan's page: the user's own clan (with a leave button, and promote, demote and kick on its
	/// members' rows) or another clan, with a join button. For a suggested clan the join button
	/// shows only when Clan.CheckClanConditionsMet passes; a clan known only from a search always
	/// offers it, as its type and required trophies are not known, and the backend decides.
	/// </summary>
	public void ShowClanLeaderboardModal(int clanID)
	{
		GameManager gm = GameManager.Instance();
		Clan clan = GameObject.Find("Clan").GetComponent<Clan>();
		GameObject modal = OpenModal(clanLeaderboardModal);
		bool ownClan = (clanID == gm.gameData.clanData.clanID);

		ClanData clanData = ownClan ? gm.gameData.clanData : null;
		for (int i = 0; clanData == null && i < gm.gameData.bestSuitedClans.Length; i++)
		{
			if (gm.gameData.bestSuitedClans[i].clanID == clanID)
			{
				clanData = gm.gameData.bestSuitedClans[i];
			}
		}

		if (clanData != null)
		{
			SetTitle(modal, clanData.clanName);
			SetText(modal, "DescriptionText", clanData.description);
			SetText(modal, "ScoreText", clanData.clanScore.ToString());
			GameObject.Find("MenuGlobals").GetComponent<ClanImageController>().LoadClanBadge(clanData.badgeID, modal.transform.Find("BadgeImage"));
			if (clanData.clanMembers != null)
			{
				Transform memberRow = modal.transform.Find("MembersPanel/MemberRow");
				foreach (ClanMember member in clanData.clanMembers)
				{
					Transform row = AddRow(memberRow).transform;
					SetText(row.gameObject, "NameText", member.clubName);
					// Promote and demote post the member's new role.
					row.Find("ManagePanel").gameObject.SetActive(ownClan);
					row.Find("ManagePanel/PromoteButton").GetComponent<Button>().onClick.AddListener(() => clan.PromoteClanMember(member.customerID, member.clanRoleID + 1, member.clubName));
					row.Find("ManagePanel/DemoteButton").GetComponent<Button>().onClick.AddListener(() => clan.DemoteClanMember(member.customerID, member.clanRoleID - 1, member.clubName));
					row.Find("ManagePanel/KickButton").GetComponent<Button>().onClick.AddListener(() => clan.KickClanMember(member.customerID, member.clubName));
				}
			}
		}

		modal.transform.Find("JoinButton").gameObject.SetActive(!ownClan && (clanData == null || clan.CheckClanConditionsMet(clanData.requiredTrophies, clanData.clanType)));
		modal.transform.Find("LeaveButton").gameObject.SetActive(ownClan);
		modal.transform.Find("JoinButton").GetComponent<Button>().onClick.AddListener(() => clan.JoinClan(clanID));
		modal.transform.Find("LeaveButton").GetComponent<Button>().onClick.AddListener(() => clan.LeaveClan());
	}

	/// <summary>
	/// create picks the badge of the clan being created (shown on its page), otherwise the badge in
	/// the clan settings.
	/// </summary>
	public void ShowClanBadgeModal(bool create)
	{
		Clan clan = GameObject.Find("Clan").GetComponent<Clan>();
		ClanImageController badges = GameObject.Find("MenuGlobals").GetComponent<ClanImageController>();
		GameObject modal = OpenModal(clanBadgeModal);
		Transform badgeRow = modal.transform.Find("BadgesPanel/BadgeButton");

		for (int i = 0; i < badges.clanBadges.Length; i++)
		{
			int badgeID = i;
			GameObject row = AddRow(badgeRow);
			badges.LoadClanBadge(badgeID, row.transform);
			row.GetComponent<Button>().onClick.AddListener(() => {
				if (create)
				{
					clan.createClanBadge = badgeID;
					badges.LoadClanBadge(badgeID, GameObject.Find("Club-BadgeImage").transform);
				}
				else
				{
					clan.settingsClanbadge = badgeID;
				}
				closeModal();
			});
		}
	}

	/// <summary>
	/// search picks the country of the advanced clan search, create the country of the clan being
	/// created, otherwise the country in the clan settings.
	/// </summary>
	public void ShowClanCountriesModal(bool search, bool create)
	{
		Clan clan = GameObject.Find("Clan").GetComponent<Clan>();
		GameObject modal = OpenModal(clanCountriesModal);
		Transform countryRow = modal.transform.Find("CountriesPanel/CountryRow");

		foreach (KeyValuePair<int, string> country in clan.clanCountries)
		{
			int countryCode = country.Key;
			string countryName = country.Value;
			GameObject row = AddRow(countryRow);
			SetText(row, "NameText", countryName);
			row.GetComponent<Button>().onClick.AddListener(() => {
				if (search)
				{
					clan.searchClanCountryCode = countryCode;
					GameObject.Find("SelectLocationBtn").GetComponentInChildren<Text>().text = countryName;
				}
				else if (create)
				{
					clan.createClanCountry = countryCode;
					GameObject.Find("Club-LocationBrowseButton").GetComponentInChildren<Text>().text = countryName;
				}
				else
				{
					clan.settingsClanCountryCode = countryCode;
				}
				closeModal();
			});
		}
	}

	/// <summary>
	/// create picks the home kit of the clan being created (shown on its page), otherwise the kit
	/// in the clan settings.
	/// </summary>
	public void ShowClanHomeKitModal(bool create)
	{
		Clan clan = GameObject.Find("Clan").GetComponent<Clan>();
		GameObject modal = OpenModal(clanHomeKitModal);
		Transform kitRow = modal.transform.Find("KitsPanel/KitButton");

		for (int i = 0; i < clan.clanHomeKits.Length; i++)
		{
			int kitID = i;
			GameObject row = AddRow(kitRow);
			row.GetComponent<Image>().sprite = clan.clanHomeKits[kitID];
			row.GetComponent<Button>().onClick.AddListener(() => {
				if (create)
				{
					clan.createClanKit = kitID;
					GameObject.Find("Club-HomeShirtImage").GetComponent<Image>().sprite = clan.clanHomeKits[kitID];
				}
				else
				{
					clan.settingsClankit = kitID;
				}
				closeModal();
			});
		}
	}
	#endregion

	#region Data packs
	/// <summary>
	/// The template carries DataPackEditorController, which draws the editor itself.
	/// </summary>
	public void showDataPackEdit()
	{
		OpenModal(dataPackEditModal);
	}

	/// <summary>
	/// The template carries DataPackListController, which fetches and draws the list itself.
	/// </summary>
	public void ShowDataPackSelectModal()
	{
		OpenModal(dataPackSelectModal);
	}

	public void ShowDataPackNoDataPackModal()
	{
		OpenModal(noDataPackModal);
	}
	#endregion
}
