/*
 * Loads player and club images into UI Image sprites from StaticData, from URLs cached in two
 * static dictionaries, or through the player and logo atlases of the PlayerCardImageController on
 * the MenuGlobals object. Card rules come from the GameManager's config. GetPlayerCardType turns a
 * rating into tier 0, 1 or 2, and that tier indexes the per-tier arrays for maximum level, card
 * targets, gold costs, XP and recharge time. The buy, upgrade and release helpers combine these
 * checks with cash and ownership before calling the GameManager or showing modals. The download
 * methods are coroutines that yield on WWW, so a MonoBehaviour must start them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace BRITEVEX.Player.PlayerFunctions {
	public static class PlayerFunctions {
		/// <summary>
		/// Cache keyed by image URL, with "-big" appended for large images, and filled by
		/// UpdateDPImage when caching is on. A later download with the same key replaces the entry.
		/// </summary>
		public static Dictionary<string, Texture2D> playerTextures = new Dictionary<string, Texture2D>();
		/// <summary>
		/// Holds the sprites built from the textures in playerTextures under the same keys, so both
		/// caches stay in step.
		/// </summary>
		public static Dictionary<string, Sprite> playerSprites = new Dictionary<string, Sprite>();

		/// <summary>
		/// Takes the sprite straight from StaticData for the given id at the requested size. The
		/// url argument is not read here.
		/// </summary>
		public static void UpdatePlayerImage(string url, GameObject playerImageObject, int playerDataID, int width = 256, int height = 256)
		{
			playerImageObject.GetComponent<Image>().sprite = StaticData.GetSprite (playerDataID, width, height);
		}

		/// <summary>
		/// Goes through the player atlas: the texture from StaticData is added only if that id is
		/// not yet cached, and the sprite is then read back from the atlas. Repeated calls for one
		/// id therefore reuse the first texture, and a null image object still gets the texture
		/// cached.
		/// </summary>
		public static void UpdatePlayerImageDP(string url, GameObject playerImageObject, int playerDataID, int width = 256, int height = 256)
		{

			// GameObject.Find returns null when no object is named MenuGlobals, and the chained
			// GetComponent call then throws, so the scene must contain it.
			PlayerCardImageController imageController = GameObject.Find("MenuGlobals").GetComponent<PlayerCardImageController>();

			Texture2D tempTex = StaticData.GetTexture (playerDataID, width, height);
			TextureFormat format = tempTex.format;
			if (!imageController.isPlayerCached(playerDataID)){
				imageController.AddImageToPlayerAtlas(tempTex, playerDataID);
			}
			Sprite tempSprite = imageController.GetImageFromPlayerAtlas(playerDataID);



			if (playerImageObject != null) {
				playerImageObject.GetComponent<Image> ().sprite = tempSprite;
			}

		}

		/// <summary>
		/// The caller must run this coroutine with StartCoroutine so that the yield waits for the
		/// download. On a download error nothing changes and the current sprite stays in place.
		/// </summary>
		public static IEnumerator UpdateDPImage (string url, GameObject ClubImageObject, int ClubID = 0, bool isBigImg = false, bool cache = true){

			WWW www = new WWW(url);
			yield return www;

			string imgKey = url;
			// Big and small versions of one URL get separate cache keys, e.g. "x.png" and
			// "x.png-big".
			if (isBigImg) {
				imgKey = imgKey + "-big";
			}

			if (www.error == null) {
				// LoadImageIntoTexture resizes the texture to the downloaded image's dimensions,
				// so the initial 256 by 256 size does not limit the result.
				Texture2D tempTex = new Texture2D (256, 256, TextureFormat.RGB24, false);
				www.LoadImageIntoTexture (tempTex);

				TextureFormat format = tempTex.format;

				if (cache) {
					playerTextures[imgKey] = tempTex;
				}

				// The sprite covers the whole texture and has its pivot at the centre (0.5, 0.5).
				Sprite tempSprite = Sprite.Create(tempTex, new Rect(new Vector2(0,0), 
					new Vector2(tempTex.width, tempTex.height)), new Vector2(0.5f,0.5f));
				if (cache) {
					playerSprites[imgKey] = tempSprite;
				}

				// With a null target the call only fills the cache.
				if (ClubImageObject != null) {
					ClubImageObject.GetComponent<Image> ().sprite = tempSprite;
				}

			}
		}

		/// <summary>
		/// A null texture leaves the image unchanged. ClubImageObject must carry an Image
		/// component.
		/// </summary>
		public static void UpdateImageFromTexture(GameObject ClubImageObject, Texture2D tempTex){
			if (tempTex != null) {
				Sprite tempSprite = Sprite.Create(tempTex, new Rect(new Vector2(0,0), 
					new Vector2(tempTex.width, tempTex.height)), new Vector2(0.5f,0.5f));
				ClubImageObject.GetComponent<Image>().sprite = tempSprite;
			}
		}

		/// <summary>
		/// Holds the most recently downloaded test image, so it stays referenced after the
		/// coroutine ends. UpdateDPTestImageAction writes it too.
		/// </summary>
		public static Texture2D testTex;
		/// <summary>
		/// Downloads an image to preview it on ClubImageObject; clubID is not read. On failure a
		/// translated toast is shown through the GameManager if that object exists, and otherwise
		/// the failure passes silently.
		/// </summary>
		public static IEnumerator UpdateDPTestImage (string url, GameObject ClubImageObject, int clubID){

			Debug.Log (url);

			WWW www = new WWW(url);
			yield return www;


			if (www.error == null) {
				testTex = new Texture2D (1, 1, TextureFormat.RGB24, false);
				www.LoadImageIntoTexture (testTex);

				TextureFormat format = testTex.format;

				Sprite tempSprite = Sprite.Create(testTex, new Rect(new Vector2(0,0), 
					new Vector2(testTex.width, testTex.height)), new Vector2(0.5f,0.5f));
				ClubImageObject.GetComponent<Image>().sprite = tempSprite;
			}else{
				GameObject go = GameObject.Find ("GameManager");
				if (go) {
					GameManager gm = go.GetComponent<GameManager> ();
					gm.ShowToast (Translation.GetText ("dpi-failed") + " " + Translation.GetText ("dpi-failed2"));
				}
			}
		}

		public static Texture2D testTexAction;

		/// <summary>
		/// Performs the same download as UpdateDPTestImage, but also checks the size and drives the
		/// data pack edit modal. The check and confirm buttons are enabled, and the URL stored,
		/// only for images within the limit.
		/// </summary>
		public static IEnumerator UpdateDPTestImageAction (string url, GameObject ClubImageObject, int clubID){

			Debug.Log (url);

			WWW www = new WWW(url);
			yield return www;


			if (www.error == null) {
				testTex = new Texture2D (256, 256, TextureFormat.RGB24, false);
				www.LoadImageIntoTexture (testTex);

				TextureFormat format = testTex.format;

				int width = testTex.width;
				int height = testTex.height;

				// An image over 400 pixels on either side is rejected: 401 by 200 fails while 400
				// by 400 passes. On rejection the preview sprite is not changed.
				if(width > 400 || height > 400){
					GameManager.instance.ShowToast(Translation.GetText ("dpiu-size"));

					// The modal is found by its instantiated name, so it must be open when the
					// download completes or the GetComponent call throws.
					GameObject go1 = GameObject.Find("DatapackEditModal (Clone)");
					DataPackEditorController dpec = go1.GetComponent<DataPackEditorController>();
					dpec.disableButton(GameObject.Find("DPEICheckBtnAction"));
					dpec.disableButton(GameObject.Find("DPEIConfBtn"));
				}else{
					Sprite tempSprite = Sprite.Create(testTex, new Rect(new Vector2(0,0), 
						new Vector2(testTex.width, testTex.height)), new Vector2(0.5f,0.5f));
					ClubImageObject.GetComponent<Image>().sprite = tempSprite;

					GameObject go1 = GameObject.Find("DatapackEditModal (Clone)");
					DataPackEditorController dpec = go1.GetComponent<DataPackEditorController>();
					dpec.enableButton(GameObject.Find("DPEICheckBtnAction"));
					dpec.enableButton(GameObject.Find("DPEIConfBtn"));
					GameObject dpEIPanel = GameObject.Find("DataPackEditImgPanel");
					DataPackEditImgPanelController eipc = dpEIPanel.GetComponent<DataPackEditImgPanelController>();
					// Records the accepted URL on the edit panel's data object.
					eipc.dpc.ImageURLAction = url;
				}
			}else{
				GameObject go = GameObject.Find ("GameManager");
				if (go) {
					GameManager gm = go.GetComponent<GameManager> ();
					gm.ShowToast (Translation.GetText ("dpi-failed") + " " + Translation.GetText ("dpi-failed2"));
				}
			}
		}

		/// <summary>
		/// Uses the logo atlas as the cache. A cached club id is applied at once without any
		/// download; otherwise the image is fetched and added to the atlas under clubID.
		/// </summary>
		public static IEnumerator UpdateClubImage (string url, GameObject ClubImageObject, int clubID)
		{
			PlayerCardImageController imageController = GameObject.Find("MenuGlobals").GetComponent<PlayerCardImageController>();
			if (imageController.isClubCached(clubID)) {
				Sprite tempSprite2 = imageController.GetImageFromLogoAtlas (clubID);
				ClubImageObject.GetComponent<Image> ().sprite = tempSprite2;
			} else {


				if (url.Substring (0, 4) != "http") {
					url = "http:" + url;
				}

				WWW www = new WWW (url);
				yield return www;

				if (www.error == null) {
					Texture2D tempTex = new Texture2D (256, 256, TextureFormat.RGB24, false);
					www.LoadImageIntoTexture (tempTex);

					TextureFormat format = tempTex.format;
					// The cache is checked again because another coroutine may have stored the
					// same id while this one waited on the download, and checking avoids adding
					// the id twice.
					if (!imageController.isClubCached(clubID)){
						imageController.AddImageToLogoAtlas(tempTex, clubID);
					}
					Sprite tempSprite = imageController.GetImageFromLogoAtlas(clubID);

					ClubImageObject.GetComponent<Image> ().sprite = tempSprite;

				}
			}
		}

		/// <summary>
		/// Fills the player atlas without touching any UI. A cached id needs no work; otherwise the
		/// downloaded texture is added under playerID, and download errors are ignored.
		/// </summary>
		public static IEnumerator AddPlayerImageToAtlas (string url, int playerID)
		{
			PlayerCardImageController imageController = GameObject.Find("MenuGlobals").GetComponent<PlayerCardImageController>();
			if (imageController.isPlayerCached(playerID)) {
				Sprite tempSprite = imageController.GetImageFromPlayerAtlas (playerID);
			} else {


				if (url.Substring (0, 4) != "http") {
					url = "http:" + url;
				}

				WWW www = new WWW (url);
				yield return www;

				if (www.error == null) {
					Texture2D tempTex = new Texture2D (256, 256, TextureFormat.RGB24, false);
					www.LoadImageIntoTexture (tempTex);

					TextureFormat format = tempTex.format;
					if (!imageController.isPlayerCached(playerID)){
						imageController.AddImageToPlayerAtlas(tempTex, playerID);
					}
					Sprite tempSprite = imageController.GetImageFromPlayerAtlas(playerID);

				}
			}
		}

		/// <summary>
		/// Works like AddPlayerImageToAtlas for the logo atlas, keyed by clubID, with the same http
		/// prefixing and the same re-check after the download.
		/// </summary>
		public static IEnumerator AddClubImageToAtlas (string url, int clubID)
		{
			PlayerCardImageController imageController = GameObject.Find("MenuGlobals").GetComponent<PlayerCardImageController>();
			if (imageController.isClubCached(clubID)) {
				Sprite tempSprite = imageController.GetImageFromLogoAtlas (clubID);
			} else {


				if (url.Substring (0, 4) != "http") {
					url = "http:" + url;
				}

				WWW www = new WWW (url);
				yield return www;

				if (www.error == null) {
					Texture2D tempTex = new Texture2D (256, 256, TextureFormat.RGB24, false);
					www.LoadImageIntoTexture (tempTex);

					TextureFormat format = tempTex.format;
					if (!imageController.isClubCached(clubID)){
						imageController.AddImageToLogoAtlas(tempTex, clubID);
					}
					Sprite tempSprite = imageController.GetImageFromLogoAtlas(clubID);

				}
			}
		}
			
		/// <summary>
		/// Maps each of the 24 ids, 1 to 24, to a list of power indexes from 0 to 11. Ids 1 to 12
		/// carry one index each (the id minus one), ids 13 to 20 carry two and ids 21 to 24 carry
		/// three.
		/// </summary>
		public static Dictionary <int, List<int>> powerCardPowers = new Dictionary <int, List<int>>
		{
			{1,new List<int>{0}},
			{2,new List<int>{1}},
			{3,new List<int>{2}},
			{4,new List<int>{3}},
			{5,new List<int>{4}},
			{6,new List<int>{5}},
			{7,new List<int>{6}},
			{8,new List<int>{7}},
			{9,new List<int>{8}},
			{10,new List<int>{9}},
			{11,new List<int>{10}},
			{12,new List<int>{11}},
			{13,new List<int>{0, 3}},
			{14,new List<int>{2, 3}},
			{15,new List<int>{0, 5}},
			{16,new List<int>{3, 5}},
			{17,new List<int>{5, 7}},
			{18,new List<int>{1, 4}},
			{19,new List<int>{1, 3}},
			{20,new List<int>{1, 2}},
			{21,new List<int>{0, 3, 5}},
			{22,new List<int>{1, 4, 3}},
			{23,new List<int>{5, 7, 3}},
			{24,new List<int>{0, 3, 2}}
		};


		/// <summary>
		/// Card type 0 has one ability; type 1, type 2 and any other value have two.
		/// </summary>
		public static int GetNumberOfPlayerAbilities(int cardType){
			switch (cardType)
			{
			case 0: 
				return 1;
			case 1:
			case 2:
			default:
				return 2;
			}
		}

		/// <summary>
		/// Builds the stat rows shown for a power card. abilityId indexes configPowerCards
		/// directly, while level is 1-based: level 1 reads element 0 of the per-level arrays, and
		/// level 0 throws.
		/// </summary>
		public static List<AbilityStatData> GetAbilityStats(int abilityId, int level){
			
			GameManager gm = GameManager.Instance ();

			ConfigPowerCardData[] powerCardsData = gm.configData.configPowerCards;
			ConfigPowerCardData powerCardData = powerCardsData [abilityId];

			List<AbilityStatData> abilityStatsList = new List<AbilityStatData>();

			// Lists the candidate fixed stats in display order. Each one gets a row only if the
			// switch below gives it a nonzero value.
			int[] abilityStatTypeArray = new int[]{2,3,7}; //2=duration 3=radius, 7=playerpower

			foreach(int abilityType in abilityStatTypeArray)
			{

				string statName = GetAbilityStatName(abilityType);
				float statValue = 0;
				int statNumDP = 0;
				string statUnit = string.Empty;
				string statPrefix = string.Empty;

				switch (abilityType)
				{
				case 2: //duration
					// For example, level 3 reads powerCardDuration[2], which is shown with one
					// decimal place and the translated seconds unit.
					statValue = powerCardData.powerCardDuration[level-1];
					statNumDP = 1;
					statUnit = Translation.GetText("string-time-sec");
					break;
				case 5: //Affects
					statValue = powerCardData.abilityAffected;
					statUnit = string.Empty;
					break;
				default:
					break;
				}

				// Zero values are dropped, so a card with a duration of 0 gets no duration row.
				if (statValue != 0) {
					AbilityStatData stat = new AbilityStatData();
					stat.type = abilityType;
					stat.name = statName;
					stat.value = statValue;
					stat.numDP = statNumDP;
					stat.unit = statUnit;
					stat.prefix = statPrefix;
					abilityStatsList.Add (stat);
				}
			}

			// Every effect adds a percentage row whatever its value. Positive amounts get a "+"
			// prefix, so 12.5 shows as "+12.5%"; negative amounts keep their own sign, and zero
			// gets no prefix.
			for (int i = 0; i < powerCardData.effects.Length; i++)
			{
				AbilityStatData stat = new AbilityStatData ();
				stat.type = 0;
				stat.name = powerCardData.effects [i].name;
				stat.value = powerCardData.effects [i].amount [level - 1];
				stat.id = powerCardData.effects [i].id;
				stat.numDP = Util.GetNumDecimalPlaces (stat.value);
				stat.unit = "%";
				stat.prefix = string.Empty;
				if (stat.value > 0) {
					stat.prefix = "+";
				}
				abilityStatsList.Add (stat);
			}

			return abilityStatsList;

		}

		/// <summary>
		/// Returns the translated label for stat type codes 1 to 7, and an empty string for any
		/// other code.
		/// </summary>
		public static string GetAbilityStatName(int abilityStat){
			switch (abilityStat)
			{
			case 1: 
				return Translation.GetText("ability-deploytime");
			case 2:
				return Translation.GetText("ability-duration");
			case 3:
				return Translation.GetText("ability-radius");
			case 4:
				return Translation.GetText("ability-effect");
			case 5:
				return Translation.GetText("ability-affects");
			case 6:
				return Translation.GetText("ability-cooldown");
			case 7:
				return Translation.GetText("ability-plypwr");
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Gives an empty string rather than a label for any affect code not listed.
		/// </summary>
		public static string GetAbilityAffectedString(int affected){
			switch (affected)
			{
			case Constants.ABILITY_AFFECTS_PLAYER: 
				return Translation.GetText("ability-thisply");
			case Constants.ABILITY_AFFECTS_TEAM_PLAYERS:
				return Translation.GetText("ability-yourply");
			case Constants.ABILITY_AFFECTS_OPP_PLAYERS:
				return Translation.GetText("ability-theirply");
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Takes a base time by card tier (30, 60 or 90 seconds, with unknown tiers treated as 30)
		/// and scales it by the manager-level multiplier; a tier 1 card with multiplier 0.8 gives
		/// 48 seconds. The club level indexes abilityCooldown directly, so that array needs an
		/// entry for every reachable level.
		/// </summary>
		public static float GetAbilityRechargeTime(int playerRating){
			
			GameManager gm = GameManager.Instance();
			float rechargeTime = 0.0f;
			int level = gm.gameData.clubData.level;
			float mul = gm.configData.configManagerLevel.abilityCooldown[level];
			switch (GetPlayerCardType(playerRating))
			{
			case 0: 
			default:
				rechargeTime = 30.0f;
				break;
			case 1:
				rechargeTime = 60.0f;
				break;
			case 2:
				rechargeTime = 90.0f;
				break;
			}
			rechargeTime = rechargeTime * mul;

			return rechargeTime;
		}

		/// <summary>
		/// The tier's number of per-level card requirements is the maximum level; four entries cap
		/// the card at level 4.
		/// </summary>
		public static int GetMaximumLevel(int playerRating){
			GameManager gm = GameManager.instance;
			int cardType = GetPlayerCardType(playerRating);
			return gm.configData.configPlayerUpgrades[cardType].requiredCards.Length;
		}

		/// <summary>
		/// Returns the cards needed to move up from level, or 0 once level reaches the end of the
		/// array or the maximum. IsUpgradeAvailable covers that case with its own level check.
		/// </summary>
		public static int GetLevelProgressTarget(int level, int playerRating){
			ConfigData configData = GameObject.Find("GameManager").GetComponent<GameManager>().configData;
			int cardType = GetPlayerCardType(playerRating);
			if(level >= configData.configPlayerUpgrades[cardType].requiredCards.Length ||
				level == GetMaximumLevel(playerRating)){
				return 0;
			}
			return configData.configPlayerUpgrades[cardType].requiredCards[level];
		}

		/// <summary>
		/// Returns the gold needed for the next level, or int.MaxValue at or beyond the end, so a
		/// cash comparison against it can never pass.
		/// </summary>
		public static int GetLevelUpgradeCost(int level, int playerRating){
			ConfigData configData = GameObject.Find("GameManager").GetComponent<GameManager>().configData;
			int cardType = GetPlayerCardType(playerRating);
			if(level >= configData.configPlayerUpgrades[cardType].requriedGold.Length ||
				level == GetMaximumLevel(playerRating)){
				return int.MaxValue;
			}
			return configData.configPlayerUpgrades[cardType].requriedGold[level];
		}
		/// <summary>
		/// Returns the XP awarded by the upgrade from level, or 0 when no further level exists.
		/// </summary>
		public static int GetLevelUpgradeXPGained(int level, int playerRating){
			ConfigData configData = GameObject.Find("GameManager").GetComponent<GameManager>().configData;
			int cardType = GetPlayerCardType(playerRating);
			if(level >= configData.configPlayerUpgrades[cardType].xpGained.Length ||
				level == GetMaximumLevel(playerRating)){
				return 0;
			}
			return configData.configPlayerUpgrades[cardType].xpGained[level];
		}

		/// <summary>
		/// True only when progress has reached the target and the level is below the maximum.
		/// Target 10 with progress 12 at level 2 of 4 is available, but at level 4 it is not, even
		/// though the target there is 0.
		/// </summary>
		public static bool IsUpgradeAvailable(int level, int playerRating, int levelProgress){

			int levelProgressTarget = GetLevelProgressTarget(level, playerRating);

			if (levelProgress >= levelProgressTarget && level < GetMaximumLevel(playerRating)) {
				return true;
			} 
			return false;
		}

		/// <summary>
		/// Maps position description codes to translated labels. Any code not listed, including
		/// gaps such as 26, falls back to the "unknown" text.
		/// </summary>
		public static string GetPlayerDescriptionName(int value){
			switch (value)
			{
			case 1: return Translation.GetText("posdesc-k");
			case 10: return Translation.GetText("posdesc-stop");
			case 11: return Translation.GetText("posdesc-gdef");
			case 12: return Translation.GetText("posdesc-bpd");
			case 13: return Translation.GetText("posdesc-fb");
			case 14: return Translation.GetText("posdesc-wb");
			case 20: return Translation.GetText("posdesc-bwm");
			case 21: return Translation.GetText("posdesc-dlp");
			case 22: return Translation.GetText("posdesc-btbm");
			case 23: return Translation.GetText("posdesc-gm");
			case 24: return Translation.GetText("posdesc-play");
			case 25: return Translation.GetText("posdesc-wm");
			case 27: return Translation.GetText("posdesc-wing");
			case 28: return Translation.GetText("posdesc-advp");
			case 40: return Translation.GetText("posdesc-tm");
			case 41: return Translation.GetText("posdesc-fini");
			case 42: return Translation.GetText("posdesc-wfwd");
			case 43: return Translation.GetText("posdesc-dlf");
			case 44: return Translation.GetText("posdesc-genf");	
			default: return Translation.GetText("unknown");
			}
		}

		/// <summary>
		/// Places a rating against two ascending boundaries: below the first gives 0, below the
		/// second gives 1, otherwise 2. With boundaries 70 and 85, a rating of 80 gives 1 and 85
		/// gives 2.
		/// </summary>
		public static int GetPlayerCardType(int playerRating){
			GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
			ConfigData configData = GameObject.Find("GameManager").GetComponent<GameManager>().configData;
			if(playerRating < configData.configCardBoundaries[0]){ //good level
				return 0;
			}
			else if(playerRating < configData.configCardBoundaries[1]){
				return 1;
			}
			else {
				return 2;
			}
		}

		public static string GetPlayerCardName(int playerRating){
			switch(GetPlayerCardType(playerRating)){
			case 0:
			default:
				return Translation.GetText("card-level-good");
			case 1:
				return Translation.GetText("card-level-superb");
			case 2:
				return Translation.GetText("card-level-elite");
			}
		}

		public static string GetPlayerCardColour(int playerRating){
			switch(GetPlayerCardType(playerRating)){
			case 0:
			default:
				return Constants.PLAYER_CARD_STANDARD_COLOR;
			case 1:
				return Constants.PLAYER_CARD_SUPERB_COLOR;
			case 2:
				return Constants.PLAYER_CARD_ELITE_COLOR;
			}
		}

		/// <summary>
		/// Shortens a whole number with k, m or bn, rounding thousands and millions to one decimal
		/// place and billions to two. So 1234567 gives "1.2m", 1250000000 gives "1.25bn" and 999
		/// stays "999"; double.ToString uses the current culture's decimal separator.
		/// </summary>
		public static string GetValueText(int value){
			string valueText = string.Empty;
			string prefix = string.Empty;
			// The sign is split off first and restored as "- " with a space, so -1500 gives "-
			// 1.5k". Math.Abs throws OverflowException for int.MinValue.
			bool isNeg = value < 0;
			value = System.Math.Abs(value);
			if(value >= 1000000000){
				double val = System.Math.Round((double) ((float) value / (float)1000000000), 2); 
				int intVal = (int)System.Math.Round((double) ((float) value / (float)1000000000));
				// Whole rounded values print without a decimal part, so 2000000 gives "2m".
				if (val.ToString () == intVal.ToString() + ".0") {
					valueText = prefix + intVal.ToString () + "bn";
				} else {
					valueText = prefix + val.ToString () + "bn";
				}
			}else if(value >= 1000000){
				double val = System.Math.Round((double) ((float) value / (float)1000000), 1); 
				int intVal = (int)System.Math.Round((double) ((float) value / (float)1000000));
				if (val.ToString () == intVal.ToString() + ".0") {
					valueText = prefix + intVal.ToString () + "m";
				} else {
					valueText = prefix + val.ToString () + "m";
				}
			}else if(value >= 1000){
				double val = System.Math.Round((double) ((float) value / (float)1000), 1); 
				int intVal = (int)System.Math.Round((double) ((float) value / (float)1000));
				if (val.ToString () == intVal.ToString() + ".0") {
					valueText = prefix + intVal.ToString () + "k";
				} else {
					valueText = prefix + val.ToString () + "k";
				}
			}else{
				double val = System.Math.Round((double)((float)value / (float)1), 1);
				int intVal = (int)value;
				if(val.ToString() == intVal.ToString() + ".0"){
					valueText = prefix + intVal.ToString();
				}else{
					valueText = prefix + val.ToString();
				}
			}
			if (isNeg) {
				valueText = "- " + valueText;
			}
			return valueText;
		}

		/// <summary>
		/// Opens the upgrade screen only for an owned player (its id is in playerDataIDs) whose
		/// upgrade is available and affordable. A cash shortfall shows the no-credits modal; an
		/// unowned or not-ready player only logs.
		/// </summary>
		public static void UpgradePlayer(PlayerData playerData){
			GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
			GameData gameData = gm.gameData;
			if(System.Array.IndexOf(gameData.playerDataIDs, playerData.playerDataID) > -1 &&
				IsUpgradeAvailable(playerData.level, playerData.rating, playerData.levelProgress)){
				// At maximum level the cost would be int.MaxValue, but IsUpgradeAvailable has
				// already excluded that case.
				int tempCost = GetLevelUpgradeCost(playerData.level, playerData.rating);
				if(gameData.clubData.cash >= tempCost){
					ModalController.Instance().closeAllModals();
					gm.DrawPlayerUpgradeScreen(playerData);
				}
				else{
					string tempModalTitle = Translation.GetText("not-enough-cash");
					string tempModalDesc = Translation.GetText("youre-out-of-cash-message");
					string tempModalButtonText = Translation.GetText("go-to-shop");
					ModalController.Instance().showNoCreditsModal(tempModalTitle, tempModalDesc, tempModalButtonText);
				}
			}
			else{
				Debug.Log("Error - Player not found");
			}
		}

		/// <summary>
		/// Releases only owned players, and closes the open modals before the GameManager performs
		/// the release.
		/// </summary>
		public static void ReleasePlayer(PlayerData playerData){
			GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
			GameData gameData = gm.gameData;
			if(System.Array.IndexOf(gameData.playerDataIDs, playerData.playerDataID) > -1){
				ModalController.Instance().closeAllModals();
				gm.ReleasePlayer(playerData.playerDataID);
			}
			else{
				Debug.Log("Error - Player not found");
			}
		}

		/// <summary>
		/// Multi-buy multiplies the coin value by 9 for tier 1 or 2 cards and by 90 for tier 0, so
		/// a tier 0 card worth 100 costs 9000. The cash check uses this total, while
		/// GameManager.BuyPlayer receives only the id and the flag.
		/// </summary>
		public static void BuyPlayer(PlayerData playerData, bool multiBuy){
			GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
			GameData gameData = gm.gameData;

			int playerValue = playerData.coinValue;
			if (multiBuy) {
				int cardType = GetPlayerCardType (playerData.rating);
				if(cardType != 0){
					playerValue *= 9;
				}else{
					playerValue *= 90;
				}
			}
			if (gameData.clubData.cash >= playerValue) {
				// The purchase sound is played before the purchase call.
				gm.PlayClip (gm.mac.PlayerBuy, false);
				gm.BuyPlayer (playerData.playerDataID, multiBuy);
			} else {
				string tempModalTitle = Translation.GetText("not-enough-cash");
				string tempModalDesc = Translation.GetText("youre-out-of-cash-message");
				string tempModalButtonText = Translation.GetText("go-to-shop");
				ModalController.Instance().showNoCreditsModal(tempModalTitle, tempModalDesc, tempModalButtonText);
			}
		}

		/// <summary>
		/// Power cards use the fixed rating Constants.POWERCARD_RATING, which places them in a
		/// single card tier for thresholds and cost. With enough cash, this method only closes the
		/// open modals.
		/// </summary>
		public static void UpgradePowerCard(int powerCardDataID, int level, int levelProgress){

			GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
			GameData gameData = gm.gameData;

			if(IsUpgradeAvailable(level, Constants.POWERCARD_RATING, levelProgress)){
				int tempCost = GetLevelUpgradeCost(level, Constants.POWERCARD_RATING);
				if(gameData.clubData.cash >= tempCost){
					ModalController.Instance().closeAllModals();
				}
				else{
					string tempModalTitle = Translation.GetText("not-enough-cash");
					string tempModalDesc = Translation.GetText("youre-out-of-cash-message");
					string tempModalButtonText = Translation.GetText("go-to-shop");
					ModalController.Instance().showNoCreditsModal(tempModalTitle, tempModalDesc, tempModalButtonText);
				}
			}
			else{
				Debug.Log("Error - Player not found");
			}

		}
	}


}
