/*
 * Drives the clan (club) screens: it posts clan actions to the server and redraws the chat,
 * search, best-clans, create and social panels from the replies. Each request builds a form whose
 * "postaction" field names the action and posts it through the AjaxRequest component on the same
 * object. The callback parses the JSON reply with JsonUtility or SimpleJSON, writes into the
 * shared game data reached through the GameManager found in Start, and redraws. Server pushes
 * arrive as dictionaries whose "message_data" entry holds JSON, and they add or remove chat
 * messages. Chat messages are clones of inactive templates under one Content transform, named
 * "Message" plus the clan message ID, so later handlers can find them again by name; Update polls
 * the keyboard and refreshes message ages, and LateUpdate re-scrolls the chat after drawing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Analytics;
using SimpleJSON;
using PlayerIOClient;
using BRITEVEX.Player.PlayerFunctions;

/// <summary>
/// The fields fall into groups: scene references set in the inspector, chat and keyboard state,
/// option indexes for the create, search and settings forms, and lookup tables for clan types,
/// trophy steps and countries that the cycle methods and requests read from.
/// </summary>
public class Clan : MonoBehaviour
{
    /// <summary>
    /// Inspector references. Of these, joinLeaveMessage is the fallback template that
    /// GetMessageType returns for a type outside the enum, and clanPageFriendlyButton is
    /// overwritten by DrawClanMessageScreen.
    /// </summary>
    public GameObject messageBox;
    public GameObject joinLeaveMessage;
    public GameObject friendlyMatchMessage;
    public GameObject matchResultsMessage;
    public GameObject donateCardMessage;
    public GameObject clanPageFriendlyButton;
    /// <summary>
    /// Set by fillHostedFriendlyMessage to the message box of a friendly request whose customer ID
    /// matches the ID stored in PlayerPrefs.
    /// </summary>
    private GameObject friendlyMessageBox;
    /// <summary>
    /// Opened by WriteClanMessage and polled every frame in Update while keyboardOpen is true.
    /// </summary>
    private TouchScreenKeyboard keyboard;
    private ScreenController screenController;
    /// <summary>
    /// Text taken from the finished keyboard and posted by SendClanMessage; WriteClanMessage clears
    /// it before each new keyboard.
    /// </summary>
    private string message = String.Empty;
    /// <summary>
    /// Found by name in Start and used by nearly every method here, so no request, callback or push
    /// handler may run before Start has run.
    /// </summary>
    private GameManager gm;
    private bool getNewMessagesBool = true;
    private bool keyboardOpen = false;
    /// <summary>
    /// Set to true whenever chat messages are drawn, hidden or deleted; LateUpdate then starts
    /// UpdateMessageScrolling on screen index 1, and that coroutine sets it back to false.
    /// </summary>
    private bool drawnMessages;
    private const float MIN_GENERAL_MESSAGE_SIZE = 14;
    /// <summary>
    /// Starts at 60 so that the first Update while in a clan already passes the "&gt; 59" test and
    /// fills in message ages at once instead of a minute later.
    /// </summary>
    private float timeSinceLastMessageUpdate = 60;
    private float ajaxTimer;
    private int messageID = 0;
    private Color activeTabColour = Util.HexToColour("015EFFFF");
    private Color inactiveTabColour =  Util.HexToColour("E1E1E1FF");

    /// <summary>
    /// Static, so it is shared by every Clan component. SetupInClanScreens sets it and
    /// LeaveClanCallBack clears it; Update refreshes message ages only while it is true.
    /// </summary>
    public static bool inAClan = false;
    /// <summary>
    /// Written by ChangeClanTab: true only when the message tab is the one chosen.
    /// </summary>
    public static bool onMessageScreen = true;
    /// <summary>
    /// Upper bound used by CycleNumClanMembers; the lower bound there is 1.
    /// </summary>
    public const int MAX_CLAN_MEMBERS = 50;

    //Screens
    public const int CLAN_CLUBS_SCREEN = 0;
    /// <summary>
    /// These screen IDs double as tab IDs: ChangeClanTab, SwitchNotInClanTabs and LockedClanTabs
    /// compare their tabClicked argument with them, and ResetClanData passes CLAN_CLUBS_SCREEN to
    /// the screen controller.
    /// </summary>
    public const int CLAN_CREATE_SCREEN = 1;
    public const int CLAN_SEARCH_SCREEN = 2;
    public const int CLAN_MESSAGE_SCREEN = 3;
    public const int CLAN_SOCIAL_SCREEN = 4;
    public const int CLAN_LOCKED_SCREEN = 5;

    //ClanTypes
    public const int CLAN_TYPE_OPEN = 0;
    /// <summary>
    /// The clan type values are the keys of clanTypes, so CycleClanType wraps across 0 to 2.
    /// CheckClanConditionsMet refuses joining any clan of CLAN_TYPE_CLOSED whatever the trophies.
    /// </summary>
    public const int CLAN_TYPE_INVITE = 1;
    public const int CLAN_TYPE_CLOSED = 2;

    /// <summary>
    /// DrawClanMessages casts each message's integer type to this enum, so the order fixes the
    /// numbers: GeneralMessage is 0 and KickMessage is 10. Inserting a member in the middle would
    /// shift every later type and draw messages with the wrong template.
    /// </summary>
    private enum ClanMessageType { GeneralMessage, JoinMessage, LeaveMessage, DonationMessage, FriendlyMatchCompleteMessage,
        FriendlyRequestedMessage, SharedMatchMessage, FriendlyStartedMessage, PromoteMessage, DemoteMessage, KickMessage}
    /// <summary>
    /// Left moves an option index down and right moves it up; the type and trophy cycles wrap at
    /// the ends, the member count cycle stops at its bounds.
    /// </summary>
    public enum OptionButtons { leftButton, rightButton }

    //UI numbers
    public int createClanCountry = 826;
    /// <summary>
    /// The type and trophy fields hold indexes, not values: a trophy index of 3 stands for
    /// clanTrophies[3], which is "600", and a type index for clanTypes. createClanCountry holds a
    /// clanCountries key, with 826 as the default.
    /// </summary>
    private int createClanType = 0;
    private int createClanTrophies = 0;
    /// <summary>
    /// Posted by CreateClan as clanBadgeID and clanHomeKitID; they are public fields, not
    /// parameters, so they must hold the chosen badge and kit before CreateClan runs.
    /// </summary>
    public int createClanBadge = 1;
    public int createClanKit = 0;
    /// <summary>
    /// Posted by AdvancedSearchForClan as searchClanCountryCode. Its start value 0 is not a key of
    /// clanCountries. searchClanTrophies indexes clanTrophies like the create index.
    /// </summary>
    public int searchClanCountryCode = 0;
    public int searchClanTrophies = 0;
    /// <summary>
    /// Read by ChangeClanSettings; settingsClanTrophies is an index into clanTrophies, and the
    /// country code is a clanCountries key with 826 as the default.
    /// </summary>
    public int settingsClanType = 0;
    public int settingsClanTrophies = 0;
    public int settingsClanCountryCode = 826;
    public int settingsClanbadge = 1;
    public int settingsClankit = 0;

    public Sprite[] clanHomeKits;

    /// <summary>
    /// Filled by SetupClanCreateOptions; its values are translation keys, so CycleClanType returns
    /// Translation.GetText of the chosen entry rather than the raw string.
    /// </summary>
    public Dictionary <int, string> clanTypes = new Dictionary<int, string>(); 
    /// <summary>
    /// Index to required trophies text, 0 to 10 mapping to "0" up to "2000" in steps of 200.
    /// </summary>
    private Dictionary<int, string> clanTrophies = new Dictionary<int, string>();
    /// <summary>
    /// Reference point for Unix seconds, used to stamp a locally drawn friendly request and to
    /// compute message ages.
    /// </summary>
    private DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Numeric country code to display name. The first entry, 826, is the default for the create
    /// and settings country fields.
    /// </summary>
    public Dictionary<int, string> clanCountries = new Dictionary<int, string>{ { 826, "United Kingdom" }, { 4, "Afghanistan" }, { 248, "Aland Islands" }, { 8, "Albania" },
    { 12, "Algeria"}, { 16, "American Samoa"}, { 20, "Andorra"}, { 24, "Angola"}, { 660, "Anguilla"}, { 28, "Antigua and Barbuda"}, { 32, "Argentina"}, { 51, "Armenia"}, { 533, "Aruba"}, { 36, "Australia"},
    { 40, "Austria"}, { 31, "Azerbaijan"}, { 44, "Bahamas"}, { 48, "Bahrain"}, { 50, "Bangladesh"}, { 52, "Barbados"}, { 112, "Belarus"}, { 56, "Belgium"}, { 84, "Belize"}, { 204, "Benin"},
    { 60, "Bermuda"}, { 64, "Bhutan"}, { 68, "Bolivia"}, { 70, "Bosnia & Herzegovina"}, { 72, "Botswana"}, { 76, "Brazil"}, { 92, "British Virgin Islands"}, { 96, "Brunei Darussalam"},
    { 100, "Bulgaria"}, { 854, "Burkina Faso"}, { 108, "Burundi"}, { 116, "Cambodia"}, { 120, "Cameroon"}, { 124, "Canada"}, { 132, "Cape Verde"}, { 136, "Cayman Islands"}, { 140, "Central African Republic"},
    { 148, "Chad"}, { 830, "Channel Islands"}, { 152, "Chile"}, { 156, "China"}, { 344, "Hong Kong"}, { 446, "Macao"}, { 170, "Colombia"}, { 174, "Comoros"}, { 178, "Congo"}, { 184, "Cook Islands"},
    { 188, "Costa Rica"}, { 384, "Ivory Coast"}, { 191, "Croatia"}, { 192, "Cuba"}, { 196, "Cyprus"}, { 203, "Czech Republic"}, { 408, "North Korea"}, { 180, "Congo DR"}, { 208, "Denmark"},
    { 262, "Djibouti"}, { 212, "Dominica"}, { 214, "Dominican Republic"}, { 218, "Ecuador"}, { 818, "Egypt"}, { 222, "El Salvador"}, { 226, "Equatorial Guinea"}, { 232, "Eritrea"}, { 233, "Estonia"},
    { 231, "Ethiopia"}, { 234, "Faroe Islands"}, { 238, "Falkland Islands (Malvinas)"}, { 242, "Fiji"}, { 246, "Finland"}, { 250, "France"}, { 254, "French Guiana"}, { 258, "French Polynesia"},
    { 266, "Gabon"}, { 270, "Gambia"}, { 268, "Georgia"}, { 276, "Germany"}, { 288, "Ghana"}, { 292, "Gibraltar"}, { 300, "Greece"}, { 304, "Greenland"}, { 308, "Grenada"}, { 312, "Guadeloupe"},
    { 316, "Guam"}, { 320, "Guatemala"}, { 831, "Guernsey"}, { 324, "Guinea"}, { 624, "Guinea-Bissau"}, { 328, "Guyana"}, { 332, "Haiti"}, { 336, "Holy See"}, { 340, "Honduras"}, { 348, "Hungary"},
    { 352, "Iceland"}, { 356, "India"}, { 360, "Indonesia"}, { 364, "Iran"}, { 368, "Iraq"}, { 372, "Ireland"}, { 833, "Isle of Man"}, { 376, "Israel"}, { 380, "Italy"}, { 388, "Jamaica"},
    { 392, "Japan"}, { 832, "Jersey"}, { 400, "Jordan"}, { 398, "Kazakhstan"}, { 404, "Kenya"}, { 296, "Kiribati"}, { 414, "Kuwait"}, { 417, "Kyrgyzstan"}, { 418, "Lao"}, { 428, "Latvia"},
    { 422, "Lebanon"}, { 426, "Lesotho"}, { 430, "Liberia"}, { 434, "Libya"}, { 438, "Liechtenstein"}, { 440, "Lithuania"}, { 442, "Luxembourg"}, { 450, "Madagascar"}, { 454, "Malawi"}, { 458, "Malaysia"},
    { 462, "Maldives"}, { 466, "Mali"}, { 470, "Malta"}, { 584, "Marshall Islands"}, { 474, "Martinique"}, { 478, "Mauritania"}, { 480, "Mauritius"}, { 175, "Mayotte"}, { 484, "Mexico"},
    { 583, "Micronesia"}, { 492, "Monaco"}, { 496, "Mongolia"}, { 500, "Montserrat"}, { 504, "Morocco"}, { 508, "Mozambique"}, { 104, "Myanmar"}, { 516, "Namibia"}, { 520, "Nauru"},
    { 524, "Nepal"}, { 528, "Netherlands"}, { 530, "Curaçao"}, { 540, "New Caledonia"}, { 554, "New Zealand"}, { 558, "Nicaragua"}, { 562, "Niger"}, { 566, "Nigeria"}, { 570, "Niue"},
    { 574, "Norfolk Island"}, { 580, "Northern Mariana Islands"}, { 578, "Norway"}, { 275, "Palestinian Territory"}, { 512, "Oman"}, { 586, "Pakistan"}, { 585, "Palau"},
    { 591, "Panama"}, { 598, "Papua New Guinea"}, { 600, "Paraguay"}, { 604, "Peru"}, { 608, "Philippines"}, { 612, "Pitcairn"}, { 616, "Poland"}, { 620, "Portugal"}, { 630, "Puerto Rico"},
    { 634, "Qatar"}, { 410, "Korea Republic"}, { 498, "Moldova"}, { 638, "Réunion"}, { 642, "Romania"}, { 643, "Russia"}, { 646, "Rwanda"}, { 654, "Saint Helena"}, { 659, "Saint Kitts & Nevis"},
    { 662, "Saint Lucia"}, { 666, "Saint Pierre and Miquelon"}, { 670, "Saint Vincent and the Grenadines"}, { 882, "Samoa"}, { 674, "San Marino"}, { 678, "Sao Tome and Principe"},
    { 682, "Saudi Arabia"}, { 686, "Senegal"}, { 891, "Serbia and Montenegro"}, { 690, "Seychelles"}, { 694, "Sierra Leone"}, { 702, "Singapore"}, { 703, "Slovakia"}, { 705, "Slovenia"},
    { 90, "Solomon Islands"}, { 706, "Somalia"}, { 710, "South Africa"}, { 724, "Spain"}, { 144, "Sri Lanka"}, { 736, "Sudan"}, { 740, "Suriname"}, { 744, "Svalbard"}, { 748, "Swaziland"},
    { 752, "Sweden"}, { 756, "Switzerland"}, { 760, "Syria"}, { 762, "Tajikistan"}, { 764, "Thailand"}, { 807, "Republic of Macedonia"}, { 626, "Timor-Leste"}, { 768, "Togo"},
    { 772, "Tokelau"}, { 776, "Tonga"}, { 780, "Trinidad & Tobago"}, { 788, "Tunisia"}, { 792, "Turkey"}, { 795, "Turkmenistan"}, { 796, "Turks and Caicos Islands"}, { 798, "Tuvalu"}, 
    { 800, "Uganda"}, { 804, "Ukraine"}, { 784, "United Arab Emirates"}, { 834, "Tanzania"}, { 840, "United States"}, { 850, "Virgin Islands"}, { 858, "Uruguay"}, { 860, "Uzbekistan"},
    { 548, "Vanuatu"}, { 862, "Venezuela"}, { 704, "Vietnam"}, { 876, "Wallis and Futuna Islands"}, { 732, "Western Sahara"}, { 887, "Yemen"}, { 894, "Zambia"}, { 716, "Zimbabwe"}, { 499, "Montenegro"},
    { 688, "Serbia"}
    };

    // Use this for initialization
    void Start()
    {
        // GameObject.Find matches by name among active objects, so an active object named
        // "GameManager" with a GameManager component must exist when this component starts.
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        // Dictionary.Add throws on a key that is already present, so this setup may run only once
        // per component.
        SetupClanCreateOptions();
    }

    private void SetupClanCreateOptions()
    {
        //Set Up Clan Type options
        clanTypes.Add(CLAN_TYPE_OPEN, "open");
        clanTypes.Add(CLAN_TYPE_INVITE, "invite");
        clanTypes.Add(CLAN_TYPE_CLOSED, "closed");

        //Set Up Clan Trophies Select
        for (int i = 0; i < 11; i++)
        {
            // Each step is 200 trophies: i = 0 gives "0", i = 3 gives "600", i = 10 gives "2000",
            // eleven entries in all.
            clanTrophies.Add(i, (200 * i).ToString());
        }
    }

    /*
     * Functions to call on the server to populate UI
     * Functions to handle the callback from the server
     */

    public void GetUsersClanData()
    {
        // Requests the player's full clan record; the callback replaces clanData and redraws the
        // chat from scratch.
        Util.DebugLog("###Clan.GetUsersClanData()");
        // Every request method here expects an AjaxRequest component on this same GameObject and
        // hands it the form plus the callback to run with the reply.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "getUsersClanData");
        ar.Post(postParams, GetUsersClanDataCallBack);
    }

    private void GetUsersClanDataCallBack(WWW response)
    {
        Util.DebugLog("###Clan.GetUsersClanDataCallBack(), response:" + response.text);
        string json = response.text;
        // The whole clanData object is replaced from the reply's top-level fields, so anything
        // kept in the old object, such as messages appended by pushes, is dropped.
        gm.gameData.clanData = JsonUtility.FromJson<ClanData>(json);
        // onResume true destroys the active message objects first, so the replaced message list is
        // not drawn on top of the old one.
        DrawClanMessages(gm.gameData.clanData.clanMessages, true);
    }

    public void JoinClan(int clanID)
    {
        // The modal is closed and the loading screen shown before posting; the callback removes
        // the loading screen.
        ModalController.Instance().closeModal();
        gm.DrawLoadingActionScreen();
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "joinClan");
        postParams.Add("clanId", clanID.ToString());
        ar.Post(postParams, JoinClanCallBack);
    }

    private void JoinClanCallBack(WWW response)
    {
        
        gm.RemoveLoadingActionScreen();
        var json = response.text;
        // After replacing clanData, its name, badge and ID are mirrored into clubData so views
        // reading the club record show the clan just joined.
        gm.gameData.clanData = JsonUtility.FromJson<ClanData>(json);
        gm.gameData.clubData.clanName = gm.gameData.clanData.clanName;
        gm.gameData.clubData.clanBadgeID = gm.gameData.clanData.badgeID;
        gm.gameData.clubData.clanID = gm.gameData.clanData.clanID;
        gm.DrawClanPage();
        // Joining a clan awards the TeamPlayer achievement, the same one a created clan awards.
        gm.AchievementAchieved(Achievement.type.TeamPlayer);
    }

    public void LeaveClan()
    {
        ModalController.Instance().closeModal();
        gm.DrawLoadingActionScreen();
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "leaveClan");
        // The clan to leave is the one currently held in clanData.
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        ar.Post(postParams, LeaveClanCallBack);
    }

    private void LeaveClanCallBack(WWW response)
    {
        gm.RemoveLoadingActionScreen();
        var json = response.text;
        // Cleared before the redraw so Update stops refreshing message ages.
        inAClan = false;
        // The same reply text is parsed as GameData twice, once for clanData and once for
        // bestSuitedClans, which feed the not-in-clan pages.
        gm.gameData.clanData = JsonUtility.FromJson<GameData>(response.text).clanData;
        gm.gameData.bestSuitedClans = JsonUtility.FromJson<GameData>(response.text).bestSuitedClans;

        // The clan fields in clubData are copied from whatever clanData the reply carried, so the
        // club record follows the server's view after leaving.
        gm.gameData.clubData.clanName = gm.gameData.clanData.clanName;
        gm.gameData.clubData.clanBadgeID = gm.gameData.clanData.badgeID;
        gm.gameData.clubData.clanID = gm.gameData.clanData.clanID;

        // Remove old chat messages
        Transform content = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").Find("ScrollView").Find("Viewport").Find("Content");
        // Only active children are destroyed: the inactive children of Content are the message
        // templates that GetMessageType clones, and destroying them would break every later draw.
        foreach (Transform child in content)
        {
            if (child.gameObject.activeSelf)
                Destroy(child.gameObject);
        }
        // Screen positions are reset before DrawClanPage so the redrawn page does not keep the
        // chat's scroll offset.
        GameObject.Find("ScreenScroller").GetComponent<ScreenController>().ResetScreenPositons();
        gm.DrawClanPage();
    }

    public bool CreateClan(string clanName, string requiredTrophies, int clanType, string clanDescription)
    {
        // Creating a club needs at least 300 credits on the client side. The name must also be
        // non-empty, otherwise a toast is shown and nothing is sent. Returns whether it was sent.
        if(gm.gameData.clubData.credits >= 300)
        {
            if (clanName != String.Empty)
            {
                AjaxRequest ar = GetComponent<AjaxRequest>();
                Dictionary<string, string> postParams = new Dictionary<string, string>();
                postParams.Add("postaction", "createClan");
                postParams.Add("createClanName", clanName);
                postParams.Add("clanTrophies", requiredTrophies);
                postParams.Add("clanType", clanType.ToString());
                // Country, badge and kit come from this component's fields rather than from
                // parameters, while the trophies arrive already converted to text.
                postParams.Add("clanCountryCode", createClanCountry.ToString());
                postParams.Add("clanDescription", clanDescription);
                postParams.Add("clanBadgeID", createClanBadge.ToString());
                postParams.Add("clanHomeKitID", createClanKit.ToString());
                ar.Post(postParams, CreateClanCallback);
                return true;
            }
            else
            {
                gm.ShowToast(Translation.GetText("enter-club-name"));
            }
        }
        else
        {
            // With fewer than 300 credits nothing is posted and the shop modal is shown; the
            // method then returns false.
            String title = Translation.GetText("not-enough-credits");
            String message = Translation.GetText("youre-out-of-credits-message");
            String buttonText = Translation.GetText("go-to-shop");
            ModalController.Instance().showNoCreditsModal(title, message, buttonText);
        }
        return false;
    }

    public void ChangeClanSettings(string clanDescription)
    {
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "changeClanSettings");
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        // clanTrophies is indexed by the settings index, so settingsClanTrophies must stay within
        // 0 to 10 or the lookup throws KeyNotFoundException.
        postParams.Add("changeClanTrophies", clanTrophies[settingsClanTrophies]);
        postParams.Add("changeClanType", settingsClanType.ToString());
        postParams.Add("changeClanCountryCode", settingsClanCountryCode.ToString());
        postParams.Add("changeClanDescription", clanDescription);
        postParams.Add("changeClanBadgeID", settingsClanbadge.ToString());
        postParams.Add("changeClanKitID", settingsClankit.ToString());
        ar.Post(postParams, ChangeClanSettingsCallback);
    }

    private void ChangeClanSettingsCallback(WWW response)
    {
        JSONNode json = JSON.Parse(response.text);
        JSONNode clanData = json["clanData"];
        // Only the listed fields of the existing clanData are updated in place, read from the
        // reply's nested "clanData" object whose keys start with capitals; messages and members
        // are untouched.
        gm.gameData.clanData.badgeID = clanData["ClanBadgeID"].AsInt;
        gm.gameData.clanData.homeKitID = clanData["ClanHomeKitID"].AsInt;
        gm.gameData.clanData.countryCode = clanData["ClanCountryCode"].AsInt;
        gm.gameData.clanData.requiredTrophies = clanData["ClanRequiredTrophies"].AsInt;
        gm.gameData.clanData.clanType = clanData["ClanType"].AsInt;
        gm.gameData.clanData.description = clanData["ClanDescription"];

        //Refresh overlay heading
        GameObject overlay = GameObject.Find("OverlayCanvas").transform.Find("ClubOverlay").gameObject;
        // Only the overlay heading's badge image is refreshed here; the other heading texts keep
        // what DrawClanMessageScreen wrote.
        GameObject heading = overlay.transform.Find("ClubHeading").gameObject;
        LoadClanBadge(gm.gameData.clanData.badgeID,heading.transform.Find("ClubHeading-Default/BadgeImage"));
    }

    private void CreateClanCallback(WWW response)
    {
        String s = response.text;
        gm.gameData.clanData = JsonUtility.FromJson<GameData>(response.text).clanData;
        // The creator's clan role is read from the top level of the same response, parsed as
        // ClubData; the new clan's name, badge and ID are copied into clubData as on a join.
        gm.gameData.clubData.clanRoleID = JsonUtility.FromJson<ClubData>(response.text).clanRoleID;
        gm.gameData.clubData.clanName = gm.gameData.clanData.clanName;
        gm.gameData.clubData.clanBadgeID = gm.gameData.clanData.badgeID;
        gm.gameData.clubData.clanID = gm.gameData.clanData.clanID;

        gm.DrawClanPage();
        gm.AchievementAchieved(Achievement.type.TeamPlayer);
        // Clan creation is reported as a custom "InGamePurchase" analytics event with Type
        // "CreateClan".
        Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object> { { "Type", "CreateClan" } });
    }

    private void SearchForClan(string clanName)
    {
        // Name-only search; it shares SearchForClanCallback with the advanced search.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "searchForClan");
        postParams.Add("searchClanName", clanName);
        ar.Post(postParams, SearchForClanCallback);
    }

    private void AdvancedSearchForClan(InputField inputField, string clanPoints, string minClanMembers, string maxClanMembers, string clanCountryCode)
    {
        // Member counts and minimum points are posted as the texts shown in the advanced search
        // bar, and the country comes from the searchClanCountryCode field.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "advancedSearchForClan");
        postParams.Add("searchClanName", inputField.text); //clanName
        postParams.Add("searchClanPoints", clanPoints); //clanPoints
        postParams.Add("searchMinMembers", minClanMembers); //clanMinMembers
        postParams.Add("searchMaxMembers", maxClanMembers); //clanMaxMembers
        // The country sent is the searchClanCountryCode field set elsewhere, not the
        // clanCountryCode argument.
        postParams.Add("searchClanCountryCode", searchClanCountryCode.ToString()); //clanCountryCode
        ar.Post(postParams, SearchForClanCallback);
        Util.DebugLog("advanced search!!");
    }

    private void SearchForClanCallback(WWW response)
    {
        // Both panels are found by global name, so they must be active when the reply arrives.
        GameObject searchPanel = GameObject.Find("SearchPanel");
        GameObject searchListPanel = GameObject.Find("SearchListPanel");

        // The row named SearchListRow is the template: each result first writes its texts and
        // badge into it, then clones it, so every clone starts with that result's values.
        GameObject searchListRow = searchListPanel.transform.Find("SearchListRow").gameObject;
        Text clubName = searchListRow.transform.Find("NameText").GetComponent<Text>();
        Text clubPoints = searchListRow.transform.Find("PointsText").GetComponent<Text>();
        Transform clubBadge = searchListRow.transform.Find("Club-ClubBadge");


        // Every child but the template, matched by name, is destroyed so earlier results are
        // cleared before the new ones are added.
        foreach (Transform child in searchListPanel.transform)
        {
            if (child.name != searchListRow.name)
            {
                Destroy(child.gameObject);
            }
        }

        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(response.text);
        SimpleJSON.JSONNode data = json["Data"];

        // An empty "Data" array shows the no-results text and adds no rows.
        if (data.Count == 0 || data == null)
        {
            searchPanel.transform.Find("NoResultsText").gameObject.SetActive(true);
        }
        else
        {
            for (int i = 0; i < data.Count; ++i)
            {
                JSONNode item = data[i];
                // clanID is declared inside the loop, so each row's click listener captures its
                // own clan ID rather than the last one.
                var clanID = item["ClanID"].AsInt;
                int badgeid = item["ClanBadgeID"].AsInt;
                LoadClanBadge(badgeid, clubBadge);
                clubName.text = item["ClanName"];
                clubPoints.text = item["ClanPoints"];

                // The clone copies the template's current texts; SetParent keeps world position,
                // and the template's local scale is then reapplied so rows match it.
                GameObject newRow = Instantiate(searchListRow);
                newRow.transform.SetParent(searchListPanel.transform);
                newRow.transform.localScale = searchListRow.transform.localScale;
                newRow.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowClanLeaderboardModal(clanID));

                newRow.SetActive(true);
                // The no-results text is hidden again for each result drawn, clearing it after an
                // earlier empty search.
                searchPanel.transform.Find("NoResultsText").gameObject.SetActive(false);
            }
        }
        // The template is hidden after the loop so it never shows as a row of its own.
        searchListRow.SetActive(false);
    }

    public void PromoteClanMember(int customerID, int clanRoleID, string clubName)
    {
        // Sends the target's customer ID as custIdRoles, the new role, the promoter's own role and
        // both club names; the callback only logs the reply.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "promoteClanMember");
        postParams.Add("custIdRoles", customerID.ToString()); //clubs id
        postParams.Add("clanRoleID", clanRoleID.ToString());
        postParams.Add("clanRoleIdPromoter", gm.gameData.clubData.clanRoleID.ToString());
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        postParams.Add("clubName", clubName);
        postParams.Add("clubNamePromoter", gm.gameData.clubData.clubName);
        ar.Post(postParams, PromoteClanMemberCallback);
    }
    public void PromoteClanMemberCallback(WWW response)
    {
        Util.DebugLog(response.text);
    }

    public void DemoteClanMember(int customerID, int clanRoleID, string clubName)
    {
        // Same form as a promotion, without the demoter's role; the reply is only logged.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "demoteClanMember");
        postParams.Add("custIdRoles", customerID.ToString());
        postParams.Add("clanRoleID", clanRoleID.ToString());
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        postParams.Add("clubName", clubName);
        postParams.Add("clubNameDemoter", gm.gameData.clubData.clubName);
        ar.Post(postParams, DemoteClanMemberCallback);
    }
    public void DemoteClanMemberCallback(WWW response)
    {
        Util.DebugLog(response.text);
    }

    public void KickClanMember(int customerID, string clubName)
    {
        // Sends the kicked member's customer ID and club name with the kicker's club name; the
        // reply is only logged.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "kickClanMember");
        postParams.Add("custIdRoles", customerID.ToString());
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        postParams.Add("clubName", clubName);
        postParams.Add("clubNameKicker", gm.gameData.clubData.clubName);
        ar.Post(postParams, KickClanMemberCallback);
    }
    public void KickClanMemberCallback(WWW response)
    {
        Util.DebugLog(response.text);
    }

    public void CreateFriendlyMessage(string roomID)
    {
        // Posts a message with empty text that carries the multiplayer room ID, so other clients
        // can join or watch that room from the chat.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "createFriendlyMessage");
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        postParams.Add("messageClubName", gm.gameData.clubData.clubName);
        // The text field is sent but left empty; the room ID below is what the message carries.
        postParams.Add("clanMessage", String.Empty);
        postParams.Add("roomID", roomID);
        ar.Post(postParams, SendClanMessageCallBack);
    }

    public void DeleteFriendlyMessage(long clubID)
    {
        // Asks the server to remove the friendly messages of the given club; LogCallback only logs
        // the reply.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "deleteFriendlyMessages");
        postParams.Add("clubID", clubID.ToString());
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        ar.Post(postParams, LogCallback);
    }

    private void SendClanMessage()
    {
        // Posts the text held in the message field, filled by Update when the keyboard finishes.
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "sendClanMessage");
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        postParams.Add("messageClubName", gm.gameData.clubData.clubName);
        postParams.Add("clanMessage", message);
        ar.Post(postParams, SendClanMessageCallBack);
    }

    public void SendClanMessageCallBack(WWW response)
    {
        // The reply is parsed and logged; nothing is drawn or stored here.
        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(response.text);
        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        Util.DebugLog(response.text);
    }

    public void LogCallback(WWW response)
    {
        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(response.text);
        Util.DebugLog(response.text);
    }
    /*
     * Server Push Handlers
     */

    public void PushedClanMessageHandler(IDictionary<string, string> pushData)
    {
        // The loading screen is removed here as well, since some actions show it and then wait for
        // a push instead of a reply.
        gm.RemoveLoadingActionScreen();
        var dataJson = pushData["message_data"].ToString();
        Util.DebugLog("Clan.PushedClanMessageHandler() messageDataJson: " + dataJson);

        // The pushed JSON is read as a GameData object and only its clanData is used; a missing
        // "message_data" key throws KeyNotFoundException from the dictionary indexer.
        var pushedClanData = JsonUtility.FromJson<GameData>(dataJson).clanData;
        // New messages are appended to the stored list and drawn with onResume false, so existing
        // message objects stay in place.
        gm.gameData.clanData.clanMessages.AddRange(pushedClanData.clanMessages);

        DrawClanMessages(pushedClanData.clanMessages, false);

        // Screen index 1 is compared directly; when the player is on another screen, the badge
        // count grows by the number of new messages. screenController is set in Update, so it must
        // have run once before a push arrives.
        if (screenController.currentScreen != 1 && pushedClanData.clanMessages.Count > 0)
        {
            // Update the red notification wiht messageCount
            UpdateMsgNotificationImg(pushedClanData.clanMessages.Count);
        }
    }

    public void PushedClanFriendlyMessageUpdatedHandler(IDictionary<string, string> pushData)
    {
        // Order matters: StartCoroutine runs DeleteClanMessage up to its first yield at once, so
        // the old friendly boxes are collected before the new ones are drawn and the replacement
        // with the same name suffix is not deleted.
        DeleteFriendlyMessage(pushData);
        // The same push is then handled as ordinary new messages, drawing the updated friendly
        // message.
        PushedClanMessageHandler(pushData);
    }

    public void DeleteFriendlyMessage(IDictionary<string, string> pushData)
    {
        Util.DebugLog("DeleteFriendlyMessage");
        // Same parsing as PushedClanMessageHandler; only the first pushed message's customer ID is
        // used.
        var dataJson = pushData["message_data"].ToString();
        Util.DebugLog("Clan.DeleteFriendlyMessage() messageDataJson: " + dataJson);

        var pushedClanData = JsonUtility.FromJson<GameData>(dataJson).clanData;
        if (pushedClanData.clanMessages.Count > 0)
        {
            // Friendly message objects are named with "-" plus the customer ID, so this ID selects
            // every friendly box that customer posted.
            var customerID = pushedClanData.clanMessages[0].customerID;
            Util.DebugLog("DeleteFriendlyMessage customer ID = " + customerID);
            StartCoroutine(DeleteClanMessage(customerID, true));
        }
        else
        {
            Util.DebugLog("Clan messages empty");
        }

    }

    public void PushedClanFriendlyMessageDeletedHandler(IDictionary<string, string> pushData)
    {
        // The deleted-friendly push carries customerID at the top level of its JSON, not inside
        // clanData.
        var dataJson = pushData["message_data"].ToString();
        Util.DebugLog("Clan.PushedClanFriendlyMessageDeletedHandler() messageDataJson: " + dataJson);

        JSONNode json = JSON.Parse(dataJson);
        // The customer ID is the value matched against the "-" suffix of friendly message names in
        // DeleteClanMessage.
        var customerID = json["customerID"].AsInt;
        var clanID = json["clanID"].AsInt;

        Util.DebugLog("Clan.PushedClanFriendlyMessageDeletedHandler() calling DeleteClanMessage() customerID = " + customerID);
        StartCoroutine(DeleteClanMessage(customerID, true));
    }

    public void PushedReceivedDonationHandler(IDictionary<string, string> pushData)
    {
        // Pushed after a donation to a request; it updates that request's bar for every client and
        // the receiver's own player data.
        var dataJson = pushData["message_data"].ToString();
        Util.DebugLog("Clan.PushedReceivedDonationHandler() messageDataJson: " + dataJson);

        JSONNode json = JSON.Parse(dataJson);
        // XPMax is read as a float, so the division for the bar fill below is done in floating
        // point.
        float donationMax = json["XPMax"].AsFloat;
        int alreadyDonated = json["XPAlreadyDonatedTotal"].AsInt;
        int messageID = json["MessageID"].AsInt;
        string receivedFrom = json["ReceivedFrom"];
        int requestCustomerID = json["RequestCustomerID"].AsInt;
        int xpReceived = json["XPReceived"].AsInt;
        int playerDataID = json["PlayerDataID"].AsInt;
        int removeMessage = json["RemoveMessage"].AsInt;

        //Update message donate bar
        Transform messageObject = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").Find("ScrollView").Find("Viewport").Find("Content").Find("Message"+ messageID).Find("DonateCardMessage");
        // The request's message object is reached through Message plus the pushed MessageID, so
        // that request must already be drawn in the chat content.
        Text xPProgressText = messageObject.Find("DonationTemplateProgressBarLarge").Find("CardTemplate-LevelProgress").GetComponent<Text>();
        xPProgressText.text = alreadyDonated + " / " + donationMax;
        // Update width of progress bar
        RectTransform parentProgress = messageObject.Find("DonationTemplateProgressBarLarge").Find("CardTemplate-LevelOutterImage").GetComponent<RectTransform>();
        // The inner bar is resized as a share of its parent's width rather than scaled, so its
        // height is left as it was.
        RectTransform childProgress = messageObject.Find("DonationTemplateProgressBarLarge").Find("CardTemplate-LevelOutterImage").Find("ProgressBarInner").GetComponent<RectTransform>();
        // Get the parent width
        float parentWidth = parentProgress.GetComponent<RectTransform>().rect.width;
        // The start value 1.0 is overwritten on the next line.
        float fill = 1.0f;

        // Calculates the percentage based on the maximum xp that can be donated
        fill = (float)alreadyDonated / donationMax;
        // Example: 30 donated of a 60 maximum gives 0.5, half the parent width; 75 of 60 gives
        // 1.25, clamped to 1. A zero maximum with a positive total gives infinity, which also
        // clamps to 1.
        fill = fill > 1.0f ? 1.0f : fill;
        
        // Set width (sizeDelta value is width for the RectTransform) to
        // a percentage of the parents width
        childProgress.sizeDelta = new Vector2(parentWidth * fill, childProgress.sizeDelta.y);

        //If you are the one who has received this donation
        if (PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk").Equals(requestCustomerID.ToString()))
        {
            // This branch runs only on the client whose stored PlayerPrefs ID equals the pushed
            // RequestCustomerID.
            Util.DebugLog("Clan.PushedReceivedDonationHandler is requester");
            gm.ShowTopToast(Translation.GetText("donation-received") + ": " + receivedFrom);

            //Update local copy of playerData
            int key = Array.IndexOf(gm.gameData.playerDataIDs, playerDataID);
            // Array.IndexOf returns -1 when the donated player is not among the local
            // playerDataIDs; then nothing local is changed.
            Util.DebugLog("player found? key:" + key);
            if (key >= 0)
            {
                // Received XP is added to the local level progress, and the card text shows
                // progress against the target for that level and rating.
                gm.gameData.playerData[key].levelProgress += xpReceived;
                PlayerData pd = gm.gameData.playerData[key];
                int target = PlayerFunctions.GetLevelProgressTarget(pd.level, pd.rating);

                //Update request message with cardtemplate
                Text cardsYouHaveProgress = messageObject.Find("Donate-CardsYouHaveBar").Find("Donate-CardYouHaveText").GetComponent<Text>();
                // For example, 40 progress with a target of 100 reads "40 / 100".
                cardsYouHaveProgress.text = pd.levelProgress + " / " + target;

                // All player objects are switched on first because GameObject.Find only finds
                // active objects; the squad and tactics cards of this player are then found by
                // name and destroyed.
                gm.toggleAllPlayerObjects(true);
                string squadObjName = "squad" + playerDataID.ToString();
                string tacticsObjName = "tactics" + playerDataID.ToString();
                //Remove from screen first
                Destroy(GameObject.Find(squadObjName));
                Destroy(GameObject.Find(tacticsObjName));

                // Destroy takes effect at the end of the frame, so the destroyed squad card is
                // still in spawnedPlayerCards under its name, and this loop finds its slot i for
                // addPlayerToSpawnedArray.
                for (int i = 0; i < gm.spawnedPlayerCards.Count; i++)
                {
                    if (gm.spawnedPlayerCards[i].name == squadObjName)
                    {
                        gm.addPlayerToSpawnedArray(key,i);                    
                    }
                }
                // The squad, transfer list and upgrade markers are redrawn so the changed level
                // progress shows everywhere.
                gm.redrawSquadScreen();
                gm.drawTransferList(gm.gameData.transferData);
                gm.CheckForUpgradablePlayers(gm.gameData.playerData);                
            }
            else
            {
                Util.DebugLog("Clan.PushedReceivedDonationHandler is NOT the requester");
            }
        }

        //Could be s a user that requested multiple cards so wont need to remove message and end up donating everything at once
        if (removeMessage == 1)
        {
            // The whole message box, the parent of DonateCardMessage, is hidden after 1.5 seconds
            // so the final bar can be seen first.
            StartCoroutine(HideClanMessageAfterDelay(messageObject.parent.gameObject, 1.5f));
            drawnMessages = true;
        }

    }

    private IEnumerator HideClanMessageAfterDelay (GameObject control, float secondsDelay)
    {
        // The control is deactivated rather than destroyed, so the object stays in Content but is
        // skipped by active-only searches.
        yield return new WaitForSeconds(secondsDelay);
        control.SetActive(false);
    }

    /*
     * Functions handling returned messages drawn in notification panel
     * update next messsage notification popup
     */
    private void UpdateMsgNotificationImg(int messageCount)
    {
        // The badge lives under NavImageLayer, ClubImage, MsgNotificationImage in the navigation
        // bar found by name.
        GameObject inGameNavigationBar = GameObject.Find("NavigationBarSlide");
        var clubBottomNavieSlideIcon = inGameNavigationBar.transform.Find("NavImageLayer").transform.Find("ClubImage").transform.Find("MsgNotificationImage").gameObject;

        // The true argument includes inactive children, since the badge is hidden when there are
        // no unread messages.
        String msgNotitficationImageText = clubBottomNavieSlideIcon.GetComponentInChildren<Text>(true).text;
        // The badge text must hold an integer or int.Parse throws FormatException. Example: shown
        // "2" with 3 new messages gives 5.
        int messagesTotal = int.Parse(msgNotitficationImageText) + messageCount;

        // The badge is activated first, so the plain GetComponentInChildren on the next line finds
        // its now-active Text.
        clubBottomNavieSlideIcon.SetActive(true);
        clubBottomNavieSlideIcon.GetComponentInChildren<Text>().text = messagesTotal.ToString();
    }


    /*
     * Functions for Managing the Donate Player Requests
     */
     
    public void sendPlayerDonation(int pid, string messageID, string customerID, int clanMessageID)
    {
        // A donation is applied locally before the server answers, always 25 XP per tap;
        // donationData's three arrays are rebuilt so they stay the same length and index-aligned.
        bool donationFound = false;
        int updatedXPValue = 25;
        List<int> updatedClanMessageList = new List<int>();
        List<int> updatedXpSentList = new List<int>();
        List<int> updatedPlayerRequestList = new List<int>();
        //Run through clanMessageIDs to check if the clanMessageID already exists
        //if it does its just an update of the XP if not a new member of the XP arrays is created
        for (int i = 0; i < gm.gameData.donationData.clanMessageID.Length; i++)
        {
            //All data is re looped as nothing should be removed
            updatedClanMessageList.Add(gm.gameData.donationData.clanMessageID[i]);
            updatedPlayerRequestList.Add(gm.gameData.donationData.playerRequestID[i]);
            // A repeat donation to the same request adds 25 to its entry, for example 50 becomes 75.
            if (clanMessageID == gm.gameData.donationData.clanMessageID[i])
            {
                donationFound = true;
                updatedXPValue = gm.gameData.donationData.xPSent[i] + 25;

                //Set up the new xpSent array
                 updatedXpSentList.Add(updatedXPValue);
            }
            else
            {
                updatedXpSentList.Add(gm.gameData.donationData.xPSent[i]);
            }
        }
        // When no entry matched, one entry is appended to each array: clanMessageID [7] with
        // xPSent [50] becomes [7, 9] with [50, 25] for a first donation to message 9.
        if (!donationFound)
        {
            //Set up the new xpSent array
            updatedClanMessageList.Add(clanMessageID);
            updatedXpSentList.Add(25);
            updatedPlayerRequestList.Add(pid);
        }
      
        //Update final array member
        gm.gameData.donationData.clanMessageID = updatedClanMessageList.ToArray();
        gm.gameData.donationData.xPSent = updatedXpSentList.ToArray();
        gm.gameData.donationData.playerRequestID = updatedPlayerRequestList.ToArray();

        // Get the requestDonation that was pressed
        GameObject messageObject = GameObject.Find("Message" + clanMessageID).transform.Find("DonateCardMessage").gameObject;


        // The +25 is shown at once: the donor's player loses 25 level progress and the request's
        // bar gains 25. On failure the callback applies -25 to undo it.
        updatePlayerDonationSent(messageObject, pid, int.Parse(customerID), clanMessageID, 25);

        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();

        postParams.Add("postaction", "sendPlayerDonation");
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        postParams.Add("pid", pid.ToString());
        // mdID is the messageIndex string that drawDonationCard captured when it wired the donate
        // button.
        postParams.Add("mdID", messageID);
        postParams.Add("viewingCustomerID", customerID);
        ar.Post(postParams, sendPlayerDonationCallBack);
    }
   
    private void updatePlayerDonationSent(GameObject go, int PlayerDataID, int customerID, int clanMessageID, int xpChange)
    {
        //Update the XP correctly
        int level = 1;
        int levelProgress = 0;
        // The donor's own copy of the player is found by playerDataID; when it is missing only the
        // request card changes.
        int key = Array.IndexOf(gm.gameData.playerDataIDs, PlayerDataID);
        if (key >= 0)
        {
            level = gm.gameData.playerData[key].level;
            // Donating takes XP from the donor: 100 progress with xpChange 25 becomes 75, and
            // xpChange -25 restores it to 100.
            gm.gameData.playerData[key].levelProgress = gm.gameData.playerData[key].levelProgress - xpChange;
            levelProgress = gm.gameData.playerData[key].levelProgress;
        }

        // The card's PlayerData gains xpChange in donateProgress, and drawDonationCard then reads
        // it back to redraw the bar, texts and the donate button.
        PlayerData playerData = go.transform.Find("DonateCardTemplate").GetComponent<PlayerCard>().PlayerData;
        playerData.donateProgress = playerData.donateProgress + xpChange;
        drawDonationCard(go, customerID.ToString(), clanMessageID.ToString(), clanMessageID);
    }

    private void sendPlayerDonationCallBack(WWW response)
    {
        // The top bar's sorting order is changed for 5 seconds so the cash and manager point
        // feedback below can be seen.
        GameObject.Find("ScreenScroller").GetComponent<ScreenController>().ChangeTopBarSortingOrderForDuration("SplashScreen", 5.0f);
        String s = response.text;
        GameData json = JsonUtility.FromJson<GameData>(response.text);
        // The server's donationData replaces the local arrays built optimistically in
        // sendPlayerDonation.
        gm.gameData.donationData = json.donationData;
        // The old donated total is kept before clubData is replaced, so the achievement checks
        // compare the total from before this donation.
        int oldDonatedTotal = gm.gameData.clubData.donatedTotal;
       
        SimpleJSON.JSONNode result = SimpleJSON.JSON.Parse(response.text);
        // success decides between keeping the optimistic change and undoing it; removeMessage
        // decides whether the request box is hidden.
        int success = result["success"].AsInt;
        int removeMessage = result["removeMessage"].AsInt;
        SimpleJSON.JSONNode message = result["message"];
        int clanMessageID = result["clanMessageID"].AsInt;

        Util.DebugLog("!!! sendPlayerDonationCallBack" + response.text);

        // Get the requestDonation that was pressed 
        GameObject messageObject = GameObject.Find("Message" + clanMessageID).transform.Find("DonateCardMessage").gameObject;

        // customerID and PlayerDataID in the reply are used to undo the optimistic change if the
        // donation failed.
        int customerID = result["customerID"].AsInt;
        int playerDataID = result["PlayerDataID"].AsInt;

        // On success the reply's clubData replaces the local one and the rewards are animated on
        // the request's message.
        if (success == 1)
        {
            // Udpate the clubData
            gm.gameData.clubData = json.clubData; 
            gm.CheckForUpgradablePlayers(gm.gameData.playerData);

            // Each achievement fires only when the total before this reply is exactly 290, 1490 or
            // 9990.
            if(oldDonatedTotal == 290)
            {
                gm.AchievementAchieved(Achievement.type.FriendInNeed);
            }
            if(oldDonatedTotal == 1490)
            {
                gm.AchievementAchieved(Achievement.type.GreatFriend);
            }
            if(oldDonatedTotal == 9990)
            {
                gm.AchievementAchieved(Achievement.type.SuperFriend);
            }
            Util.DebugLog("!!!00000!!!!:::: clanMessageID" + clanMessageID);

            int xpMax = result["XPMax"].AsInt; //Max xp the card can possibly obtain
            int xpAlreadyDonatedtotal = result["XPAlreadyDonatedTotal"].AsInt;
            
            int cashIncrease = result["cashIncrease"].AsInt; //Mainly for animating the cash balance
            int managerPtsIncrease = result["managerPtsIncrease"].AsInt;//Mainly for animating the cash balance
            print("!!!00000!!!!:::: clanMessageID" + clanMessageID);            
           
            // The balance before the increase is kept so UpdateCashBalanceFeedback can animate
            // from the old value to the new one on this message.
            int cashBalanceTotal = gm.gameData.clubData.cash; //next 2 lines animate the cash balance
            messageObject.transform.Find("CashTextToast").GetComponent<Text>().text = "+" + cashIncrease.ToString();
            gm.gameData.clubData.cash = cashBalanceTotal + cashIncrease;
            gm.UpdateCashBalanceFeedback(cashBalanceTotal, gm.gameData.clubData.cash, messageObject);
          
            messageObject.transform.Find("MPTextToast").GetComponent<Text>().text = "+" + managerPtsIncrease.ToString();
            // Manager points are raised by the increase, and the feedback is given the new total
            // and the increase.
            gm.gameData.clubData.managerPoints = gm.gameData.clubData.managerPoints + managerPtsIncrease;
            gm.UpdateLevelPointsFeedback(gm.gameData.clubData.managerPoints, managerPtsIncrease, messageObject);

         
          
            int level = 1;
            int levelProgress = 0;

            // The donated player is looked up to refresh its card bars with the level and progress
            // held locally.
            int key = Array.IndexOf(gm.gameData.playerDataIDs, playerDataID);
            if (key >= 0)
            {
                level = gm.gameData.playerData[key].level;
                levelProgress = gm.gameData.playerData[key].levelProgress;
            }

            // The same index is used in playerData, spawnedPlayerCards and spawnedTacticsCards, so
            // those lists must share order, and the donated player must be in playerDataIDs.
            GameObject cardSpawned = gm.spawnedPlayerCards[key];
            cardSpawned.transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(level, gm.gameData.playerData[key].rating, levelProgress);
            
            GameObject cardSpawned_Tactics = gm.spawnedTacticsCards[key];
            cardSpawned_Tactics.transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBarSmall(Clone)").FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(level, gm.gameData.playerData[key].rating, levelProgress);



            //Could be s a user that requested multiple cards so wont need to remove message and end up donating everything at once
            if (removeMessage == 1)
            {
                // The request is hidden after 1.5 seconds when the server says it is complete;
                // otherwise it stays for more donations.
                StartCoroutine(HideClanMessageAfterDelay(messageObject.transform.parent.gameObject, 1.5f));


                drawnMessages = true;
            }

            Analytics.CustomEvent("DonationSent", new Dictionary<string, object> { {"PlayerDataID", playerDataID } });
        }
        else
        {
            // On failure a completed request is hidden; otherwise the optimistic +25 is reversed
            // with -25, giving back the donor's progress and lowering the bar again.
            if (removeMessage == 1)
            {
                StartCoroutine(HideClanMessageAfterDelay(messageObject.transform.parent.gameObject, 1.5f));
            }
            else
            {
                // For example a bar shown at 60 after the tap returns to 35, and the donor's
                // progress goes from 75 back to 100.
                updatePlayerDonationSent(messageObject, playerDataID, customerID, clanMessageID, -25);
            }
            // The reply's "message" node is shown as the toast text.
            gm.ShowToast(message);
        }
    }

    public void sendPlayerRequestMessage(string pid)
    {
        // The modal is closed and the loading screen shown; SendPlayerRequestCallBack removes it.
        ModalController.Instance().closeModal();
        gm.DrawLoadingActionScreen();
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "sendPlayerRequestMessage");
        postParams.Add("clanId", gm.gameData.clanData.clanID.ToString());
        postParams.Add("pid", pid);
        ar.Post(postParams, SendPlayerRequestCallBack);
        // The analytics event is sent right after posting, before the server has answered.
        Analytics.CustomEvent("DonationRequest", new Dictionary<string, object> { { "PlayerDataID", pid} });
    }

    public void SendPlayerRequestCallBack(WWW response)
    {
        gm.RemoveLoadingActionScreen();

        string dataJson = response.text;
        // The reply is read as pack slot data and handed to the GameManager.
        PackSlotDataDownload json = JsonUtility.FromJson<PackSlotDataDownload>(dataJson);
        gm.updatePackSlotData(json);
        Util.DebugLog("---response from plaerRequest" + response.text);
    }

    /*
     * 
     * Functions handling Game play and messaging Clan 
     * Friendlies 
     * 
     */

    public void GetBestClansList()
    {
        AjaxRequest ar = GetComponent<AjaxRequest>();
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("postaction", "topClans");
    }

    public void LockedClanTabs(int tabClicked)
    {
        // Only CLAN_LOCKED_SCREEN and CLAN_SOCIAL_SCREEN are handled; any other value tints both
        // tabs inactive and hides both panels.
        GameObject lockedScreen = GameObject.Find("ClubsScreen").transform.Find("Club-CantJoinScreen").gameObject;
        GameObject clanTabPanel = lockedScreen.transform.Find("Club-Tabs").gameObject;
        GameObject lockedClanPanel = lockedScreen.transform.Find("ClubsLockedScreen").gameObject;
        GameObject friendsClanPanel = lockedScreen.transform.Find("SocialPanel").gameObject;

        // Change active color to current one
        clanTabPanel.transform.Find("ClubsLockedTab").GetComponent<Image>().color = tabClicked == CLAN_LOCKED_SCREEN ? activeTabColour : inactiveTabColour;
        clanTabPanel.transform.Find("FriendsClubTab").GetComponent<Image>().color = tabClicked == CLAN_SOCIAL_SCREEN ? activeTabColour : inactiveTabColour;

        // Each panel is active only when its tab ID matches, so exactly one shows for the two
        // handled IDs.
        lockedClanPanel.SetActive(tabClicked == CLAN_LOCKED_SCREEN);
        friendsClanPanel.SetActive(tabClicked == CLAN_SOCIAL_SCREEN);
    }

    public bool CheckClanConditionsMet(int requiredTrophies, int clanType)
    {
        // Both conditions must hold: with 450 game points, a 400 requirement and an open or invite
        // clan gives true; a closed clan gives false at any points.
        if(gm.gameData.clubData.gamePoints >= requiredTrophies && clanType != CLAN_TYPE_CLOSED)
        {
            return true;
        }
        else
        {
            Util.DebugLog(requiredTrophies + " " + clanType);
            return false;
        }
       
    }

    public void ChangeClanTab(int tabClicked)
    {
        // Every tab other than the message tab clears the static flag.
        onMessageScreen = (tabClicked == CLAN_MESSAGE_SCREEN) ? true : false;

        GameObject clubScreen = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").gameObject;
        GameObject clanTabPanel = GameObject.Find("OverlayCanvas").transform.Find("ClubOverlay").transform.Find("TabsPanel").gameObject;

        // Change active color to current one
        clanTabPanel.transform.Find("ClubButton").GetComponent<Image>().color = tabClicked == CLAN_MESSAGE_SCREEN ? activeTabColour : inactiveTabColour;
        clanTabPanel.transform.Find("SearchClubButton").GetComponent<Image>().color = tabClicked == CLAN_SEARCH_SCREEN ? activeTabColour : inactiveTabColour;
        clanTabPanel.transform.Find("SocialClubButton").GetComponent<Image>().color = tabClicked == CLAN_SOCIAL_SCREEN ? activeTabColour : inactiveTabColour;

        // Trigger the new screen

        clubScreen.transform.Find("SearchPanel").gameObject.SetActive(tabClicked == CLAN_SEARCH_SCREEN);
        // Each panel is shown only for its own tab ID; an ID outside the three used here hides all
        // of them.
        clubScreen.transform.Find("ScrollView").gameObject.SetActive(tabClicked == CLAN_MESSAGE_SCREEN);
        clubScreen.transform.Find("SocialPanel").gameObject.SetActive(tabClicked == CLAN_SOCIAL_SCREEN);
        // The search panel's raycaster is switched off whenever another tab is chosen, so the
        // hidden panel receives no pointer input.
        clubScreen.transform.Find("SearchPanel").GetComponent<GraphicRaycaster>().enabled = tabClicked == CLAN_SEARCH_SCREEN;

        // Positions are reset after switching so the new tab starts at its top.
        GameObject.Find("ScreenScroller").GetComponent<ScreenController>().ResetScreenPositons();
    }

    public string CycleClanType(OptionButtons buttonPressed, bool create)
    {
        // The create and settings forms each keep their own type index; the flag selects which one
        // is read and then written back.
        int type = create ? createClanType : settingsClanType;

        // Left wraps from open to the last type and right wraps from the last back to open: closed
        // (2) pressed right becomes open (0), open (0) pressed left becomes closed (2).
        if (buttonPressed == OptionButtons.leftButton)
        {
            if(type != CLAN_TYPE_OPEN)
            {
                type--;
            }
            else
            {
                type = clanTypes.Count - 1;
            }
        }
        else
        {
            // The upper end is clanTypes.Count - 1, so the dictionary must be filled in Start
            // before the first cycle.
            if(type != clanTypes.Count-1)
            {
                type++;
            }
            else
            {
                type = CLAN_TYPE_OPEN;
            }
        }

        if (create)
        {
            createClanType = type;
            Util.DebugLog("create" + createClanType);
        }
        else
        {
            settingsClanType = type;
            Util.DebugLog("settings" + settingsClanType);
        }         
        // The returned label is the translation of the type's key, for example the translation of
        // "invite" for index 1.
        return Translation.GetText(clanTypes[type]);
    }

    public string CycleClanTrophies(OptionButtons buttonPressed, bool create, bool search)
    {
        int requiredTrophies = 0;
        // On reading, search is checked before create; on writing below, create is checked before
        // search. The callers in this class pass at most one of them as true.
        if (search)
        {
            requiredTrophies = searchClanTrophies;
        }
        else if (create)
        {
            requiredTrophies = createClanTrophies;
        }
        else
        {
            requiredTrophies = settingsClanTrophies;
        }

        // Wraps like the type cycle: index 0 pressed left becomes 10 and shows "2000", index 10
        // pressed right becomes 0 and shows "0".
        if (buttonPressed == OptionButtons.leftButton)
        {
            if (requiredTrophies != 0)
            {
                requiredTrophies--;
            }
            else
            {
                requiredTrophies = clanTrophies.Count - 1;
            }
        }
        else
        {
            // The upper end is clanTrophies.Count - 1, which is 10 once SetupClanCreateOptions has
            // run.
            if (requiredTrophies != clanTrophies.Count - 1)
            {
                requiredTrophies++;
            }
            else
            {
                requiredTrophies = 0;
            }
        }
        // The new index is stored back into the form it belongs to, and the returned text is what
        // the caller shows.
        if (create)
        {
            createClanTrophies = requiredTrophies;
        }
        else if (search)
        {
            searchClanTrophies = requiredTrophies;
        }
        else
        {
            settingsClanTrophies = requiredTrophies;
        }
        // The label is the trophy text for the index, for example index 4 returns "800".
        return clanTrophies[requiredTrophies];
    }

    private string CycleNumClanMembers(OptionButtons buttonPressed, int membersToChange)
    {
        // Unlike the other cycles this one stops at its ends: 1 pressed left stays 1, and 50
        // pressed right stays 50.
        if (buttonPressed == OptionButtons.leftButton)
        {
            if (membersToChange > 1)
            {
                membersToChange--;
            }
        }
        else
        {
            // The count is passed in and returned as text; the caller parses the Text it shows and
            // stores the result back in it, so no field holds the value.
            if (membersToChange < MAX_CLAN_MEMBERS)
            {
                membersToChange++;
            }
        }
        return membersToChange.ToString();
    }

    public void SetupInClanScreens()
    {
        // Set first so Update starts refreshing message ages as soon as the in-clan pages exist.
        inAClan = true;
        GameObject clubScreen = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").gameObject;
        DrawClanMessageScreen(clubScreen);
        DrawSearchClanPage(clubScreen);
        DrawSocialPage(clubScreen);
        // The social panel starts hidden; the message tab is the one shown first.
        clubScreen.transform.Find("SocialPanel").gameObject.SetActive(false);
    }

    public void DrawSocialPage(GameObject clubScreen)
    {
        // Shared by the in-clan and not-in-clan screens; each passes its own root, which must
        // contain SocialPanel with FriendsScrollView and FacebookPanel.
        Transform socialPanel = clubScreen.transform.Find("SocialPanel");
        Transform scrollView = socialPanel.Find("FriendsScrollView");
        Transform panel = scrollView.Find("FriendsPanel");

        Transform fbPanel = socialPanel.Find("FacebookPanel");
        Transform fb = fbPanel.Find("Panel");
        GameObject row = panel.transform.Find("RowPanel").gameObject;

        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        GameObject rank = row.transform.Find("RankPanel").gameObject;
        // The single row is filled with this player's own club, clan, level and game points,
        // ranked first.
        rank.transform.Find("RankText").GetComponent<Text>().text = "1";
        row.transform.Find("NameText").GetComponent<Text>().text = gm.gameData.clubData.clubName;
        row.transform.Find("ClanText").GetComponent<Text>().text = gm.gameData.clanData.clanName;
        row.transform.Find("LevelText").GetComponent<Text>().text = gm.gameData.clubData.level.ToString();
        row.transform.Find("PointsText").GetComponent<Text>().text = gm.gameData.clubData.gamePoints.ToString();

        fb.GetComponent<Button>().onClick.AddListener(() => gm.ShowToast("Coming Soon"));

        // The panel is drawn hidden; a tab switch shows it.
        socialPanel.gameObject.SetActive(false);
    }

    private void DrawSearchClanPage (GameObject clubScreen)
    {
        // Shared by both screen roots; every control is found under the given root, so each root
        // needs the same child layout.
        GameObject searchPanel = clubScreen.transform.Find("SearchPanel").gameObject;
        GameObject advancedSearchBar = searchPanel.transform.Find("AdvancedSearchOptions").gameObject;
        GameObject advancedSearchBarButton = searchPanel.transform.Find("AdvancedSearchBar").gameObject;
        GameObject searchButton = searchPanel.transform.Find("SearchButton").gameObject;
        InputField searchInput = searchPanel.transform.Find("InputField").GetComponent<InputField>();
        Text clanTrophiesText = advancedSearchBar.transform.Find("Search-MinClanPoints").GetComponentInChildren<Text>();
        Text clanMinMembersText = advancedSearchBar.transform.Find("MembersMinValue").GetComponentInChildren<Text>();
        Text clanMaxMembersText = advancedSearchBar.transform.Find("MembersMaxValue").GetComponentInChildren<Text>();
        // The show button only opens the advanced bar; whether the bar is open later decides which
        // search runs.
        advancedSearchBarButton.transform.Find("ShowAdvancedSearchBtn").GetComponent<Button>().onClick.AddListener(() => advancedSearchBar.SetActive(true));
        advancedSearchBarButton.transform.Find("ShowAdvancedSearchBtn").GetComponentInChildren<Text>().text = Translation.GetText("show");
        advancedSearchBarButton.transform.Find("AdvancedSearchText").GetComponent<Text>().text = Translation.GetText("advanced-search");
        searchPanel.transform.Find("SearchButton").GetComponentInChildren<Text>().text = Translation.GetText("search");

        //Advanced Clan Search Options stuff
        advancedSearchBar.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => advancedSearchBar.SetActive(false));
        // Listeners are cleared before adding, so drawing the page again leaves one handler per
        // button.
        advancedSearchBar.transform.Find("ClanPoints-LeftBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        advancedSearchBar.transform.Find("ClanPoints-LeftBtn").GetComponent<Button>().onClick.AddListener(() => clanTrophiesText.text = CycleClanTrophies(OptionButtons.leftButton, false, true));
        advancedSearchBar.transform.Find("ClanPoints-RightBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        advancedSearchBar.transform.Find("ClanPoints-RightBtn").GetComponent<Button>().onClick.AddListener(() => clanTrophiesText.text = CycleClanTrophies(OptionButtons.rightButton, false, true));
        advancedSearchBar.transform.Find("SelectLocationBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        advancedSearchBar.transform.Find("SelectLocationBtn").GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowClanCountriesModal(true, false));
        advancedSearchBar.transform.Find("SelectLocationBtn").GetComponentInChildren<Text>().text = Translation.GetText("select");
        advancedSearchBar.transform.Find("SearchLocationTitle").GetComponent<Text>().text = Translation.GetText("club-location");
        advancedSearchBar.transform.Find("SearchMembersTitle").GetComponent<Text>().text = Translation.GetText("members");
        advancedSearchBar.transform.Find("SearchClanPointsTitle").GetComponent<Text>().text = Translation.GetText("min-club-points");

        searchButton.GetComponent<Button>().onClick.RemoveAllListeners();
        searchButton.GetComponent<Button>().onClick.AddListener(() => {
            // With the advanced bar open the advanced search runs even with an empty name; with it
            // closed a non-empty name is required, otherwise a toast asks for text.
            if (advancedSearchBar.activeSelf)
            {
                AdvancedSearchForClan(searchInput, clanTrophiesText.text, clanMinMembersText.text, clanMaxMembersText.text, searchClanCountryCode.ToString());
            }
            else if(searchInput.text != String.Empty)
            {
                SearchForClan(searchInput.text);
            }
            else
            {
                gm.ShowToast(Translation.GetText("enter-text"));
            }
       });

        //Set up search list results
        GameObject searchListRow = searchPanel.transform.Find("SearchListContainer").transform.Find("SearchListScrollView").transform.Find("SearchListPanel").transform.Find("SearchListRow").gameObject;
        // The search result template starts hidden, as does the whole search panel until its tab
        // is chosen.
        searchListRow.SetActive(false);
        searchPanel.SetActive(false);
        advancedSearchBar.transform.Find("AdvancedSearchOptionsText").GetComponent<Text>().text = Translation.GetText("advanced-search");

        advancedSearchBar.transform.Find("MembersMin-LeftBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // The member count buttons parse the shown text, so the min and max Texts must start with
        // integers or int.Parse throws FormatException.
        advancedSearchBar.transform.Find("MembersMin-LeftBtn").GetComponent<Button>().onClick.AddListener(() => clanMinMembersText.text = CycleNumClanMembers(OptionButtons.leftButton, int.Parse(clanMinMembersText.text)));
        advancedSearchBar.transform.Find("MembersMin-RightBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // Raising the minimum above the maximum drags the maximum up with it: min 10 and max 10,
        // min pressed right, gives 11 and 11.
        advancedSearchBar.transform.Find("MembersMin-RightBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            clanMinMembersText.text = CycleNumClanMembers(OptionButtons.rightButton, int.Parse(clanMinMembersText.text));
            if (int.Parse(clanMinMembersText.text) > int.Parse(clanMaxMembersText.text))
            {
                clanMaxMembersText.text = clanMinMembersText.text;
            }
        });
        advancedSearchBar.transform.Find("MembersMax-LeftBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // Lowering the maximum below the minimum drags the minimum down: min 5 and max 5, max
        // pressed left, gives 4 and 4.
        advancedSearchBar.transform.Find("MembersMax-LeftBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            clanMaxMembersText.text = CycleNumClanMembers(OptionButtons.leftButton, int.Parse(clanMaxMembersText.text));
            if (int.Parse(clanMaxMembersText.text) < int.Parse(clanMinMembersText.text))
            {
                clanMinMembersText.text = clanMaxMembersText.text;
            }
        });
        advancedSearchBar.transform.Find("MembersMax-RightBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // Raising the maximum cannot break min ≤ max, so no adjustment is needed here.
        advancedSearchBar.transform.Find("MembersMax-RightBtn").GetComponent<Button>().onClick.AddListener(() => clanMaxMembersText.text = CycleNumClanMembers(OptionButtons.rightButton, int.Parse(clanMaxMembersText.text)));
    }

    private void DrawClanMessageScreen(GameObject clubScreen)
    {
        // The heading, message bar and tabs live in the overlay canvas, not in the clubs screen
        // passed in.
        GameObject overlay = GameObject.Find("OverlayCanvas").transform.Find("ClubOverlay").gameObject;
        var heading = overlay.transform.Find("ClubHeading").gameObject;
        var chat = GameObject.Find("OverlayCanvas").transform.Find("ClubOverlay").transform.Find("Club-MessageBar").gameObject;
        var clanTabPanel = GameObject.Find("OverlayCanvas").transform.Find("ClubOverlay").transform.Find("TabsPanel").gameObject;

        // Friendly Match Request Button
        var friendlyMatchRequest = heading.transform.Find("Club-FriendlyMatch").gameObject;
        if(friendlyMatchRequest != null)
        {
            friendlyMatchRequest.GetComponentInChildren<Text>().text = Translation.GetText("friendly-match");
            // The friendly match button is stored in the public field after its label is set.
            clanPageFriendlyButton = friendlyMatchRequest;
        }
        // The heading's friendly button starts as "host a friendly"; ToggleClubScreenFriendlyInput
        // later swaps it between host and cancel.
        Button button = heading.transform.Find("Club-FriendlyMatch").GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => HostFriendlyGame());

        clanTabPanel.transform.Find("ClubButton").GetComponent<Button>().onClick.AddListener(() => ChangeClanTab(CLAN_MESSAGE_SCREEN));
        clanTabPanel.transform.Find("ClubButton").GetComponentInChildren<Text>().text = Translation.GetText("club");
        clanTabPanel.transform.Find("SearchClubButton").GetComponent<Button>().onClick.AddListener(() => ChangeClanTab(CLAN_SEARCH_SCREEN));
        clanTabPanel.transform.Find("SearchClubButton").GetComponentInChildren<Text>().text = Translation.GetText("search");
        clanTabPanel.transform.Find("SocialClubButton").GetComponent<Button>().onClick.AddListener(() => ChangeClanTab(CLAN_SOCIAL_SCREEN));
        clanTabPanel.transform.Find("SocialClubButton").GetComponentInChildren<Text>().text = Translation.GetText("string-friends");

        //Set up header part of club chat
        var headingDefault = heading.transform.Find("ClubHeading-Default").gameObject;
        headingDefault.transform.Find("Club-TrophiesTitle").GetComponent<Text>().text = Translation.GetText("club-trophies");
        headingDefault.transform.Find("Club-OnlineTitle").GetComponent<Text>().text = "Online";
        // The heading shows the current clan's badge, name, score and online count from clanData.
        LoadClanBadge(gm.gameData.clanData.badgeID,headingDefault.transform.Find("BadgeImage"));
        headingDefault.transform.Find("Club-NameText").GetComponent<Text>().text = gm.gameData.clanData.clanName;
        headingDefault.transform.Find("Club-Trophies").GetComponent<Text>().text = gm.gameData.clanData.clanScore.ToString();
        // Online count over members, for example 3 online of 20 reads "3/20".
        headingDefault.transform.Find("Club-OnlineTitle").Find("Club-OnlineText").GetComponent<Text>().text = gm.gameData.clanData.onlineCount.ToString()+ "/" + gm.gameData.clanData.numClanMembers.ToString();
        headingDefault.transform.Find("Club-InfoButton").GetComponent<Button>().onClick.RemoveAllListeners();
        headingDefault.transform.Find("Club-InfoButton").GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowClanLeaderboardModal(gm.gameData.clanData.clanID));

        //Bottom panel with msg write to club & request players
        chat.transform.Find("Club-MessageButton").GetComponent<Button>().onClick.AddListener(() => WriteClanMessage());
        // The message button opens the keyboard; the donate button opens the request modal, and
        // its disabled twin only shows a wait toast.
        chat.transform.Find("Club-MessageButton").GetComponentInChildren<Text>().text = Translation.GetText("message");
        chat.transform.Find("Club-DonateButton").GetComponent<Button>().onClick.RemoveAllListeners();
        chat.transform.Find("Club-DonateButton").GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().showRequestPlayersModal());
        chat.transform.Find("Club-DonateButton-disabled").GetComponent<Button>().onClick.AddListener(() => gm.ShowToast(Translation.GetText("wait-request-player")));
        chat.transform.Find("Club-DonateButton").GetComponentInChildren<Text>().text = Translation.GetText("request-players");
        // Existing messages are drawn without clearing, so this must run on an empty content area
        // or messages repeat.
        DrawClanMessages(gm.gameData.clanData.clanMessages, false);
    }

    public void ToggleClubScreenHostingFriendly(bool hosting)
    {
        // Hosting shows the hosting panel and hides the default heading and the tabs, so the
        // player cannot switch tabs while hosting.
        gm.clanPageHostingFriendly.SetActive(hosting);
        gm.clanPageHeadingDefault.SetActive(!hosting);
        GameObject.Find("ClubOverlay").transform.Find("TabsPanel").gameObject.SetActive(!hosting);
        // The friendly button and navigation slide are switched opposite to hosting: hosting true
        // turns the button into cancel and disables sliding.
        ToggleClubScreenFriendlyInput(!hosting);
    }

    private void ToggleClubScreenFriendlyInput(bool enabled)
    {
        // The overlay is found by global name, so it must be active when hosting starts or stops.
        Button[] buttons = GameObject.Find("ClubOverlay").GetComponentsInChildren<Button>();
        Button friendlyButton = GameObject.Find("ClubOverlay").transform.Find("ClubHeading").transform.Find("Club-FriendlyMatch").GetComponent<Button>();

        // Listeners are cleared on each switch so one tap runs either host or cancel, never both.
        if (enabled)
        {
            friendlyButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("friendly-match");
            friendlyButton.onClick.RemoveAllListeners();
            friendlyButton.onClick.AddListener(() => HostFriendlyGame());
        }
        else
        {
            friendlyButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("j-cancel");
            friendlyButton.onClick.RemoveAllListeners();
            friendlyButton.onClick.AddListener(() => CancelFriendlyGame());
        }

        // Sliding away through the navigation bar is blocked while hosting and allowed again
        // afterwards.
        gm.ToggleNavBarSlideEnabled(enabled);
    }

    private void CancelFriendlyGame()
    {
        // The multiplayer side is cancelled first, then the UI is restored, the server is told to
        // drop this club's friendly messages, and the local friendly boxes are removed.
        GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().CancelFriendlyGame();
        ToggleClubScreenHostingFriendly(false);
        DeleteFriendlyMessage((long)gm.gameData.clubData.clubID);
        // Local removal matches friendly boxes whose names end with "-" plus the ID stored in
        // PlayerPrefs, the suffix DrawClanMessages gives friendly messages.
        StartCoroutine(DeleteClanMessage(int.Parse(PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk")), true));
    }

    private void HostFriendlyGame()
    {
        // The UI switches to hosting before the request is drawn and the multiplayer host starts.
        ToggleClubScreenHostingFriendly(true);
        List<ClanMessages> messages = new List<ClanMessages>();
        // A FriendlyRequestedMessage (type 5) is built locally with the ID stored in PlayerPrefs
        // as its customer, the club name, and the current Unix seconds.
        ClanMessages friendlyRequest = new ClanMessages(String.Empty, int.Parse(PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk")), 0, gm.gameData.clubData.clubName, (int)(System.DateTime.UtcNow - epochStart).TotalSeconds, (int)ClanMessageType.FriendlyRequestedMessage, null);
        friendlyRequest.gamePoints = gm.gameData.clubData.gamePoints;
        messages.Add(friendlyRequest);
        // The request is drawn at once without a server round trip; since its customer matches,
        // fillHostedFriendlyMessage hides its join button.
        DrawClanMessages(messages, false);
        gm.clanPageHostingFriendly.SetActive(true);
        // The multiplayer host is started last, after the UI and local message are in place.
        GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().HostFriendlyGame();
    }

    public void SwitchNotInClanTabs(int tabClicked)
    {
        // Tabs of the not-in-clan screen: each of the four panels is active only for its own tab
        // ID, and other IDs hide all four.
        GameObject notInClubsScreen = GameObject.Find("ClubsScreen").transform.Find("Club-NotInClubScreen").gameObject;
        GameObject clanTabPanel = notInClubsScreen.transform.Find("Club-Tabs").gameObject;
        GameObject bestClanPanel = notInClubsScreen.transform.Find("Club-BestClubs").gameObject;
        GameObject createClanPanel = notInClubsScreen.transform.Find("Club-CreateClub").gameObject;
        GameObject searchPanel = notInClubsScreen.transform.Find("SearchPanel").gameObject;
        GameObject socialPanel = notInClubsScreen.transform.Find("SocialPanel").gameObject;

        // Change active color to current one
        clanTabPanel.transform.Find("ClubsTab").GetComponent<Image>().color = tabClicked == CLAN_CLUBS_SCREEN ? activeTabColour : inactiveTabColour;
        clanTabPanel.transform.Find("CreateClubTab").GetComponent<Image>().color = tabClicked == CLAN_CREATE_SCREEN ? activeTabColour : inactiveTabColour;
        clanTabPanel.transform.Find("SearchClubTab").GetComponent<Image>().color = tabClicked == CLAN_SEARCH_SCREEN ? activeTabColour : inactiveTabColour;
        clanTabPanel.transform.Find("FriendsClubTab").GetComponent<Image>().color = tabClicked == CLAN_SOCIAL_SCREEN ? activeTabColour : inactiveTabColour;

        // Exactly one panel shows for each of the four handled IDs.
        bestClanPanel.SetActive(tabClicked == CLAN_CLUBS_SCREEN);
        createClanPanel.SetActive(tabClicked == CLAN_CREATE_SCREEN);
        searchPanel.SetActive(tabClicked == CLAN_SEARCH_SCREEN);
        socialPanel.SetActive(tabClicked == CLAN_SOCIAL_SCREEN);
    }

    private void SetUpNotInClanScreenText()
    {
        // Only sets translated labels; no listeners or data are touched.
        GameObject notInClubsScreen = GameObject.Find("ClubsScreen").transform.Find("Club-NotInClubScreen").gameObject;
        GameObject clanTabPanel = notInClubsScreen.transform.Find("Club-Tabs").gameObject;
        GameObject createClanPanel = notInClubsScreen.transform.Find("Club-CreateClub").gameObject;
        GameObject searchPanel = notInClubsScreen.transform.Find("SearchPanel").gameObject;

        //clanTabPanel
        clanTabPanel.transform.Find("ClubsTab").GetComponentInChildren<Text>().text = Translation.GetText("club");
        clanTabPanel.transform.Find("CreateClubTab").GetComponentInChildren<Text>().text = Translation.GetText("create");
        clanTabPanel.transform.Find("SearchClubTab").GetComponentInChildren<Text>().text = Translation.GetText("search");
        clanTabPanel.transform.Find("FriendsClubTab").GetComponentInChildren<Text>().text = Translation.GetText("string-friends");

        //bestClanPanel
        GameObject bestClanHeading = notInClubsScreen.transform.Find("Club-BestClubs").gameObject;
        bestClanHeading.transform.Find("Club-BestClubHeading").GetComponentInChildren<Text>().text = Translation.GetText("club-heading");

        //createClanPanel
        createClanPanel.transform.Find("Club-CreateHeading").GetComponentInChildren<Text>().text = Translation.GetText("Club-create-heading");
        createClanPanel.transform.Find("Club-NameHeading").GetComponent<Text>().text = Translation.GetText("club-name");
        createClanPanel.transform.Find("Club-NameInput").GetComponentInChildren<Text>().text = Translation.GetText("enter-name");
        createClanPanel.transform.Find("Club-BadgeHeading").GetComponent<Text>().text = Translation.GetText("badge");
        createClanPanel.transform.Find("Club-HomeKitHeading").GetComponent<Text>().text = Translation.GetText("home-kit");
        createClanPanel.transform.Find("Club-DescriptionHeading").GetComponent<Text>().text = Translation.GetText("description");
        createClanPanel.transform.Find("Club-DescriptionInput").GetComponentInChildren<Text>().text = Translation.GetText("enter-text");
        createClanPanel.transform.Find("Club-TypeHeading").GetComponent<Text>().text = Translation.GetText("type");
        createClanPanel.transform.Find("Club-TrophiesHeading").GetComponent<Text>().text = Translation.GetText("required-trophies");
        createClanPanel.transform.Find("Club-LocationHeading").GetComponent<Text>().text = Translation.GetText("location");
        createClanPanel.transform.Find("Club-LocationBrowseButton").GetComponentInChildren<Text>().text = Translation.GetText("browse");

        //searchPanel
        GameObject playerInputPH = searchPanel.transform.Find("InputField").transform.Find("Placeholder").gameObject;
        playerInputPH.GetComponent<Text>().text = Translation.GetText("enter-name");
    }

    public void SetupNotInClanScreens()
    {
        //Draw out notInClanScreens
        GameObject notInClubsScreen = GameObject.Find("ClubsScreen").transform.Find("Club-NotInClubScreen").gameObject;
        // The four pages are drawn under the not-in-clan root, then the labels are translated.
        DrawBestSuitedClansPage(notInClubsScreen);
        DrawCreateClanPage(notInClubsScreen);
        DrawSearchClanPage(notInClubsScreen);
        DrawSocialPage(notInClubsScreen);

        //Set up text
        SetUpNotInClanScreenText();
    }

    private void DrawBestSuitedClansPage(GameObject clubScreen)
    {
        // The row panel is found by global name, not under the given root, so only one
        // BestClubsPanel can be active in the scene.
        GameObject bestClanPanel = clubScreen.transform.Find("Club-BestClubs").gameObject;
        // The template row is filled for each clan and then cloned, the same pattern as the search
        // results.
        GameObject panel = GameObject.Find("BestClubsPanel");
        GameObject row = panel.transform.Find("BestClubsRow").gameObject;
        UnityEngine.UI.Text clubName = row.transform.Find("NameText").GetComponent<UnityEngine.UI.Text>();
        UnityEngine.UI.Text clubPoints = row.transform.Find("PointsPanel").transform.Find("PointsText").GetComponent<UnityEngine.UI.Text>();
        Transform clubBadge = row.transform.Find("Club-ClubBadge");

        bestClanPanel.transform.Find("Club-BestClubHeading").GetComponentInChildren<Text>().text = Translation.GetText("club-heading");

        // Active children are destroyed and the inactive template is kept for later draws.
        foreach (Transform child in panel.transform)
        {
            if(child.gameObject.activeSelf)
            {
                Destroy(child.gameObject);
            }
        }

        for (int i = 0; i < gm.gameData.bestSuitedClans.Length; i++)
        {

            ClanData json = gm.gameData.bestSuitedClans[i];
            // clanID is a per-iteration local, so each row's listener opens its own clan.
            var clanID = json.clanID;
            int badgeid = json.badgeID;
            clubName.text = json.clanName;
            clubPoints.text = json.clanScore.ToString();
            LoadClanBadge(badgeid, clubBadge);

            // The clone copies the template's current texts; the template's local scale is
            // reapplied after parenting.
            GameObject newRow = Instantiate(row);
            newRow.transform.SetParent(panel.transform);
            newRow.transform.localScale = row.transform.localScale;
            newRow.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowClanLeaderboardModal(clanID));

            newRow.SetActive(true);
        }
        // The template is hidden after the loop so it does not appear as a row.
        row.SetActive(false);
    }

    private void DrawCreateClanPage(GameObject clubScreen)
    {
        // Wires every control of the create form; the type and trophy buttons write their cycle's
        // label into the shown Text.
        GameObject createClanPanel = clubScreen.transform.Find("Club-CreateClub").gameObject;
        GameObject typeLeftBtn = createClanPanel.transform.Find("Club-TypeButtonLeft").gameObject;
        GameObject typeRightBtn = createClanPanel.transform.Find("Club-TypeButtonRight").gameObject;
        GameObject trophiesLeftBtn = createClanPanel.transform.Find("Club-TrophiesButtonLeft").gameObject;
        GameObject trophiesRightBtn = createClanPanel.transform.Find("Club-TrophiesButtonRight").gameObject;
        GameObject chooseBadge = createClanPanel.transform.Find("Club-BadgeImage").gameObject;
        GameObject chooseKit = createClanPanel.transform.Find("Club-HomeShirtImage").gameObject;
        GameObject chooseLocationBtn = createClanPanel.transform.Find("Club-LocationBrowseButton").gameObject;
        GameObject createClanBtn = createClanPanel.transform.Find("Club-CreateClubButton").gameObject;
        Text typeText = createClanPanel.transform.Find("Club-TypeSelected").GetComponentInChildren<Text>();
        Text trophiesText = createClanPanel.transform.Find("Club-TrophiesSelected").GetComponentInChildren<Text>();
        InputField clanNameInput = createClanPanel.transform.Find("Club-NameInput").GetComponent<InputField>();
        InputField clanDescriptionInput = createClanPanel.transform.Find("Club-DescriptionInput").GetComponent<InputField>();

        typeText.text = Translation.GetText("open");
        // The 300 in the label matches the credit check in CreateClan; the two must change
        // together.
        createClanBtn.GetComponentInChildren<Text>().text = Translation.GetText("create") + " 300";

        typeLeftBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        // Each type button cycles the create type index and shows the translated name it returns.
        typeLeftBtn.GetComponent<Button>().onClick.AddListener(() => typeText.text = CycleClanType(OptionButtons.leftButton, true));
        typeRightBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        typeRightBtn.GetComponent<Button>().onClick.AddListener(() => typeText.text = CycleClanType(OptionButtons.rightButton, true));
        trophiesLeftBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        // Each trophy button cycles the create trophy index and shows its text value.
        trophiesLeftBtn.GetComponent<Button>().onClick.AddListener(() => trophiesText.text = CycleClanTrophies(OptionButtons.leftButton, true, false));
        trophiesRightBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        trophiesRightBtn.GetComponent<Button>().onClick.AddListener(() => trophiesText.text = CycleClanTrophies(OptionButtons.rightButton, true, false));
        chooseBadge.GetComponent<Button>().onClick.RemoveAllListeners();
        chooseBadge.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowClanBadgeModal(true));
        chooseKit.GetComponent<Button>().onClick.RemoveAllListeners();
        chooseKit.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowClanHomeKitModal(true));
        chooseLocationBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        chooseLocationBtn.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowClanCountriesModal(false, true));

        // The button colour and interactable state are set each time the page is drawn.
        createClanBtn.GetComponent<Image>().color = Util.HexToColour("005FD3FF");
        createClanBtn.GetComponent<Button>().interactable = true;
        createClanBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        createClanBtn.GetComponent<Button>().onClick.AddListener(() => {
            // The trophy index is turned into its text value, for example index 3 becomes "600",
            // before it is posted.
            // The button is disabled after a tap that sends the request, to prevent duplicate
            // creates. It is re-enabled only when this page is drawn again.
            if (CreateClan(clanNameInput.text, clanTrophies[createClanTrophies], createClanType, clanDescriptionInput.text))
                createClanBtn.GetComponent<Button>().interactable = false;
        });
        // The create panel is drawn hidden; SwitchNotInClanTabs shows it.
        createClanPanel.SetActive(false);
    }

    public void playerDonationErrorMsg(string errorMsg)
    {
        // Used as the donate button's listener when drawDonationCard finds that a donation is not
        // allowed.
        gm.ShowToast(errorMsg);
    }


    private void ResetClanData()
    {
        // Local reset to "no club": ID 0, translated "no-club" name, messages and badge cleared,
        // then the clubs screen and page are redrawn; screenController must already be set.
        gm.gameData.clanData.clanID = 0;
        gm.gameData.clanData.clanName = Translation.GetText("no-club");
        gm.gameData.clanData.clanMessages.Clear();
        gm.gameData.clubData.clanName = Translation.GetText("no-club");
        gm.gameData.clanData.badgeID = 0;
        gm.gameData.clanData.clanID = 0;
        screenController.MoveToScreen(CLAN_CLUBS_SCREEN);
        gm.DrawClanPage();
    }

    public void DrawClanMessages(List<ClanMessages> messages, bool onResume)
    {
        // All messages are added under this Content transform, which also holds the inactive
        // templates.
        Transform content = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").Find("ScrollView").Find("Viewport").Find("Content");

        //Remove old chat messages
        if (onResume)
        {
            // Only active children are destroyed, keeping the inactive templates for cloning.
            foreach (Transform child in content)
            {
                if (child.gameObject.activeSelf)
                    Destroy(child.gameObject);
            }
        }
        // Each message is cloned from the template for its type, named, filled by the filler for
        // its type, and started with a bounce.
        for (int i = 0; i < messages.Count; i++)
        {
            // worldPositionStays false keeps the template's local layout under Content.
            GameObject newMessageBox = Instantiate(GetMessageType((ClanMessageType)messages[i].type, messages[i].customerID), content, false);
            newMessageBox.SetActive(true);
            // Names start as "Message" plus the clan message ID; the donation push, donate
            // callbacks and UpdateMessageDate find messages by this name.
            newMessageBox.name = "Message" + messages[i].clanMessageID.ToString();
            switch ((ClanMessageType)messages[i].type)
            {
                case ClanMessageType.GeneralMessage:
                    fillGeneralMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i].customerID.ToString(), messages[i].message, messages[i].clubName);
                    break;
                case ClanMessageType.JoinMessage:
                case ClanMessageType.LeaveMessage:
                    fillJoinLeaveMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i].message);
                    break;
                case ClanMessageType.DonationMessage:
                    // The index i in this call's list is passed as the message index that the
                    // donate button later posts.
                    fillDonationMessage(newMessageBox.transform.GetChild(0).gameObject, Util.GetClubNameOfClanMember(messages[i].customerID.ToString()), messages[i].customerID.ToString(), i.ToString(), messages[i].clanMessageID, messages[i].requestedPlayer);
                    break;
                case ClanMessageType.SharedMatchMessage:
                    fillMatchResultsMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i], false, false);
                    break;
                case ClanMessageType.FriendlyMatchCompleteMessage:
                    fillMatchResultsMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i], true, true);
                    break;
                case ClanMessageType.FriendlyRequestedMessage:
                    // Friendly boxes get "-" plus the customer ID, for example message 120 from
                    // customer 55 becomes "Message120-55", which DeleteClanMessage matches by
                    // suffix.
                    newMessageBox.name = newMessageBox.name + "-" + messages[i].customerID.ToString();
                    fillHostedFriendlyMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i], false);
                    break;
                case ClanMessageType.FriendlyStartedMessage:
                    newMessageBox.name = newMessageBox.name + "-" + messages[i].customerID.ToString();
                    fillMatchResultsMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i], true, false);
                    break;
                case ClanMessageType.PromoteMessage:
                    FillPromoteMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i].message);
                    break;
                case ClanMessageType.DemoteMessage:
                    FillDemoteMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i].message);
                    break;
                case ClanMessageType.KickMessage:
                    FillKickMessage(newMessageBox.transform.GetChild(0).gameObject, messages[i].message);
                    break;
            }
            // Each new box gets the "startbounce" trigger on the first Animator in its children.
            newMessageBox.GetComponentInChildren<Animator>().SetTrigger("startbounce");
        }
        // Set so LateUpdate re-scrolls the chat after the new boxes are laid out.
        drawnMessages = true;
    }

    private IEnumerator ExpandMessage(GameObject messageBox, Vector3 targetScale)
    {
        // Scales from the current scale toward the target over about half a second, one Lerp step
        // per frame.
        var oldScale = messageBox.transform.localScale;
        float scaleDuration = 0.5f;
        float time = 0;
        while (time < 1.0f)
        {
            messageBox.transform.localScale = Vector3.Lerp(oldScale, targetScale, time);

            yield return null;
            time += Time.deltaTime / scaleDuration;
        }
    }

    private GameObject GetMessageType(ClanMessageType type, int customerID)
    {
        // The templates are children of the chat Content, found by their fixed names.
        GameObject contentBox = GameObject.Find("Club-InClubScreen").transform.Find("ScrollView").transform.Find("Viewport").transform.Find("Content").gameObject;

        switch (type)
        {
            case ClanMessageType.GeneralMessage:
                // A general message uses the right-side template when its customer ID equals the
                // ID stored in PlayerPrefs, and the left-side one otherwise.
                if (PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk") == customerID.ToString())
                {
                    return contentBox.transform.Find("MessageRight").gameObject;
                }
                else
                {
                    return contentBox.transform.Find("MessageLeft").gameObject;
                }
            case ClanMessageType.JoinMessage:
                return contentBox.transform.Find("MessageJoin").gameObject;
            case ClanMessageType.LeaveMessage:
                return contentBox.transform.Find("MessageLeave").gameObject;
            case ClanMessageType.DonationMessage:
                return contentBox.transform.Find("MessageRequestPlayer").gameObject;
            // Completed friendlies, shared matches and started friendlies all use the same match
            // template; fillMatchResultsMessage sets it up differently for each.
            case ClanMessageType.FriendlyMatchCompleteMessage:
                return contentBox.transform.Find("MessageFriendlyCompleted").gameObject;
            case ClanMessageType.SharedMatchMessage:
                return contentBox.transform.Find("MessageFriendlyCompleted").gameObject;
            case ClanMessageType.FriendlyRequestedMessage:
                return contentBox.transform.Find("MessageFriendlyMatchRequest").gameObject;
            case ClanMessageType.FriendlyStartedMessage:
                return contentBox.transform.Find("MessageFriendlyCompleted").gameObject;
            case ClanMessageType.PromoteMessage:
                return contentBox.transform.Find("MessagePromote").gameObject;
            case ClanMessageType.DemoteMessage:
                return contentBox.transform.Find("MessageDemote").gameObject;
            case ClanMessageType.KickMessage:
                return contentBox.transform.Find("MessageKick").gameObject;
            // A type value outside the enum falls back to the inspector's joinLeaveMessage.
            default:
                return joinLeaveMessage;
        }
    }

    private void fillGeneralMessage(GameObject messageGameObject, string customerID, string messageText, string clubName)
    {
        // Tapping the club name opens the sender's profile; the ID text was built from an int, so
        // int.Parse succeeds.
        messageGameObject.transform.Find("Message-ClubName").GetComponent<Button>().onClick.AddListener(()=> ModalController.Instance().ProfileHandler(int.Parse(customerID)));
        messageGameObject.transform.Find("Message-Text").GetComponent<Text>().text = messageText;
        messageGameObject.transform.Find("Message-ClubName").GetComponent<Text>().text = clubName;
    }

    private void fillJoinLeaveMessage(GameObject messageGameObject, string messageText)
    {
        // Join, leave, promote, demote and kick messages all write their text into the first Text
        // in the box.
        messageGameObject.GetComponentInChildren<Text>().text = messageText;
    }

    private void FillPromoteMessage(GameObject messageGameObject, string messageText)
    {
        messageGameObject.GetComponentInChildren<Text>().text = messageText;
    }

    private void FillDemoteMessage(GameObject messageGameObject, string messageText)
    {
        messageGameObject.GetComponentInChildren<Text>().text = messageText;
    }

    private void FillKickMessage(GameObject messageGameObject, string messageText)
    {
        messageGameObject.GetComponentInChildren<Text>().text = messageText;
    }

    private void fillHostedFriendlyMessage(GameObject messageGameObject, ClanMessages clanMessage, bool hasStarted)
    {
        // The multiplayer component is looked up once and captured by the button listeners below.
        PlayerIOMultiplayer multiplayer = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();

        messageGameObject.transform.Find("PlayerName").GetComponent<Text>().text = clanMessage.clubName;
        messageGameObject.transform.Find("PointsPanel").Find("GamePoints").GetComponent<Text>().text = clanMessage.gamePoints.ToString();
        messageGameObject.transform.Find("FriendlyMatchText").GetComponent<Text>().text = Translation.GetText("fixture-lookingforfriendly-title");
        messageGameObject.transform.Find("PlayerClubIDHidden").GetComponent<Text>().text = clanMessage.clubID.ToString();

        GameObject button = messageGameObject.transform.Find("FriendlyMatchButton").gameObject;
        // The host's own request hides its button; other players get join or watch.
        if (clanMessage.customerID.ToString() == PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk"))
        {
            // The host's own request box is remembered in friendlyMessageBox.
            friendlyMessageBox = messageGameObject;
            {
                button.SetActive(false);
            }
        }
        else
        {
            // The club ID is written into a hidden Text above and parsed back as a long for the
            // multiplayer calls.
            long clubID = long.Parse(messageGameObject.transform.Find("PlayerClubIDHidden").GetComponent<Text>().text);
            if (hasStarted)
            {
                button.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("fixture-watch");
                button.GetComponent<Button>().onClick.RemoveAllListeners();
                // The listeners capture the message for its room ID; DrawClanMessages always
                // passes hasStarted false, so the join branch is the one it wires.
                button.GetComponent<Button>().onClick.AddListener(() => multiplayer.SpectateFriendly(clubID, clanMessage.roomID));
            }
            else
            {
                button.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("fixture-join");
                button.GetComponent<Button>().onClick.RemoveAllListeners();
                button.GetComponent<Button>().onClick.AddListener(() => multiplayer.JoinFriendlyGame(clubID, clanMessage.roomID));
            }
        }
    }

    private void fillMatchResultsMessage(GameObject messageGameObject, ClanMessages clanMessage, bool isFriendly, bool isFriendlyComplete)
    {
        // Three cases: a shared match shows "<club name> shared" title; a friendly in progress
        // hides the scores and can be watched; a completed friendly shows the scores.
        GameObject bottomPanel = messageGameObject.transform.Find("BottomBar").gameObject;
        int views = 0;

        Text matchResults = messageGameObject.transform.Find("MatchResultsText").GetComponent<Text>();
        // An in-progress friendly gets its title first, which a completed one then overwrites.
        if (isFriendly)
        {
            matchResults.text = Translation.GetText("fixture-friendlymatchinprogress-title");
            if (isFriendlyComplete)
            {
                matchResults.text = Translation.GetText("fixture-friendlymatchresult-title");
            }
        }
        else
        {
            // A shared match's title starts with the sharing club's name.
            matchResults.text = clanMessage.clubName + " " + Translation.GetText("fixture-sharedmatch-title");
        }

        LoadClanBadge( clanMessage.homeBadgeID, messageGameObject.transform.Find("HomeBadge"));
        LoadClanBadge( clanMessage.awayBadgeID, messageGameObject.transform.Find("AwayBadge"));

        Text awayTeam = messageGameObject.transform.Find("AwayTeam").GetComponent<Text>();
        Text homeTeam = messageGameObject.transform.Find("HomeTeam").GetComponent<Text>();
        awayTeam.text = clanMessage.awayClubName;
        homeTeam.text = clanMessage.homeClubName;
        awayTeam.text = clanMessage.awayClubName;

        // While a friendly is in progress, both scores and the divider image between them are
        // hidden.
        if (isFriendly && !isFriendlyComplete)
        {
            messageGameObject.transform.Find("HomeScore").gameObject.SetActive(false);
            messageGameObject.transform.Find("AwayScore").gameObject.SetActive(false);
            messageGameObject.transform.Find("Image (1)").gameObject.SetActive(false);
        }
        else
        {
            messageGameObject.transform.Find("HomeScore").GetComponent<Text>().text = clanMessage.homeScore;
            messageGameObject.transform.Find("AwayScore").GetComponent<Text>().text = clanMessage.awayScore;
        }

        messageGameObject.transform.Find("HomeClan").GetComponent<Text>().text = clanMessage.homeClanName;
        messageGameObject.transform.Find("AwayClan").GetComponent<Text>().text = clanMessage.awayClanName;

        // Only an in-progress friendly can be watched; the other cases show a "coming soon" toast.
        if (isFriendly && !isFriendlyComplete)
        {
            long clubID = long.Parse(clanMessage.clubID.ToString());
            bottomPanel.transform.Find("FixtureWatchButton").GetComponent<Button>().onClick.AddListener(() => GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().SpectateFriendly(clubID, clanMessage.roomID));
        }
        else
        {
            bottomPanel.transform.Find("FixtureWatchButton").GetComponent<Button>().onClick.AddListener(() => gm.ShowToast(Translation.GetText("coming-soon")));
        }

        bottomPanel.transform.Find("FixtureWatchButton").Find("FixtureWatchText").GetComponent<Text>().text = Translation.GetText("fixture-watch");
        // The views counter is fixed at 0 here, so it always reads "0" plus the translated word.
        bottomPanel.transform.Find("Views").GetComponent<Text>().text = views + " " + Translation.GetText("fixture-views");
    }

    private void fillDonationMessage(GameObject messageGameObject, string clubName, string customerID, string messageIndex, int clanMessageID, PlayerData playerdata)
    {
        // The requested player is put on the card before FillPlayerCard, which draws it as a
        // donation card.
        messageGameObject.transform.Find("DonateCardTemplate").GetComponent<PlayerCard>().PlayerData = playerdata;
        messageGameObject.transform.Find("DonateCardTemplate").GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.DonationCard);
        messageGameObject.transform.Find("Donate-ClubName").GetComponent<Text>().text = clubName;
        // The bar, XP texts and donate button are drawn by drawDonationCard, which the donation
        // path also calls to redraw the same card.
        drawDonationCard(messageGameObject, customerID, messageIndex, clanMessageID);
    }
      

    public void drawDonationCard(GameObject go, string customerID, string messageIndex, int clanMessageID)
    {
        // Reads the request's player from its card; every later value is computed from it and from
        // the local game data.
        PlayerData playerdata = go.transform.Find("DonateCardTemplate").GetComponent<PlayerCard>().PlayerData;

        RectTransform parentProgress = go.transform.Find("DonationTemplateProgressBarLarge").Find("CardTemplate-LevelOutterImage").GetComponent<RectTransform>();
        RectTransform childProgress = go.transform.Find("DonationTemplateProgressBarLarge").Find("CardTemplate-LevelOutterImage").Find("ProgressBarInner").GetComponent<RectTransform>();

        
        // Get the parent width
        float parentWidth = parentProgress.GetComponent<RectTransform>().rect.width;
        float fill = 1.0f;

        // Calculate the fill
        fill = (float)playerdata.donateProgress / (float)playerdata.donateTarget;
        // Example: donateProgress 25 of donateTarget 100 gives 0.25, so the inner bar is a quarter
        // of the parent's width; anything above the target clamps to full.
        fill = fill > 1.0f ? 1.0f : fill;
        
        // Set width (sizeDelta value is width for the RectTransform) to
        // a percentage of the parents width
        childProgress.sizeDelta = new Vector2(parentWidth * fill, childProgress.sizeDelta.y);

        //Update texts and images
        go.transform.Find("DonationTemplateProgressBarLarge").Find("CardTemplate-LevelProgress").GetComponent<Text>().text = playerdata.donateProgress + " / " + playerdata.donateTarget;

        int level = 1;
        int levelProgress = 0;

        // The donor's own copy of the requested player is found by ID; -1 means the donor does not
        // have that player.
        int key = Array.IndexOf(gm.gameData.playerDataIDs, playerdata.playerDataID);
        Util.DebugLog("player found? key:" + key);
        if (key >= 0)
        {
            level = gm.gameData.playerData[key].level;
            levelProgress = gm.gameData.playerData[key].levelProgress;
        }

        // The donor's XP line shows current progress against the target for the donor's level and
        // the card rating, for example "60 / 100".
        int requiredXP = PlayerFunctions.GetLevelProgressTarget(level, playerdata.rating);
        go.transform.Find("Donate-CardsYouHaveBar").Find("Donate-CardYouHaveText").GetComponent<Text>().text = levelProgress + " / " + requiredXP;

        go.transform.Find("Donate-YouHaveText").GetComponent<Text>().text = Translation.GetText("donation-your-xp") + ":";
        go.transform.Find("Donate-ReceivedText").GetComponent<Text>().text = Translation.GetText("donation-received") + ":";

        //Donate button actions
        bool canDonate = true;
        string errorMessage = String.Empty;
        // The donate button is blocked when the request is the viewer's own, when the viewer lacks
        // the player, when the viewer has under 25 XP, or when the viewer already sent the allowed
        // maximum.
        if (customerID == PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk"))
        {
            canDonate = false;
            errorMessage = Translation.GetText("requests-self-donate");
        }
        else if (key >= 0)
        {
            // At least 25 progress is needed because each donation moves exactly 25 XP.
            if (levelProgress >= 25)
            {
                int updatedXPValue = 0;
                // An entry exists only if this client donated to the same clan message before;
                // without one there is no limit check.
                int donationFound = Array.IndexOf(gm.gameData.donationData.clanMessageID, clanMessageID);
                if (donationFound >= 0)
                {
                    updatedXPValue = gm.gameData.donationData.xPSent[donationFound];
                    int playerCardType = PlayerFunctions.GetPlayerCardType(playerdata.rating);
                    int maxDonationAmount = 25;
                    // The maximum depends on card type and arena level: type 0 reads
                    // configPackData[4], any other type [5], at index arena level minus 1, so
                    // level 3 reads arenaData[2].
                    int leagueLevel = Util.GetArenaLevel(gm.gameData.clubData.gamePoints);

                    if (playerCardType == 0)
                    {
                        maxDonationAmount = gm.configData.configPackData[4].arenaData[leagueLevel - 1];
                    }
                    else //Star
                    {
                        maxDonationAmount = gm.configData.configPackData[5].arenaData[leagueLevel - 1];
                    }

                    // Example: 50 already sent against a maximum of 50 blocks further donations.
                    if (updatedXPValue >= maxDonationAmount)
                    {
                        // Max donate received, no DonateButton functionality
                        canDonate = false;
                        string maxDonationErrorMessage = Translation.GetText("requests-maxdonataion");
                        // The translated message's "{20}" placeholder is replaced by the actual
                        // maximum.
                        errorMessage = maxDonationErrorMessage.Replace("{20}", maxDonationAmount.ToString());
                    }
                }
            }
            else
            {
                // The viewer has the player but less than 25 progress to give.
                canDonate = false;
                errorMessage = Translation.GetText("requests-no-xp");
            }
        }
        else
        {
            // The viewer does not have the requested player, so there is nothing to donate.
            canDonate = false;
            errorMessage = Translation.GetText("requests-no-player");
        }

        //Set up the donate button
        go.transform.Find("DonateButton").GetComponent<Button>().onClick.RemoveAllListeners();
        go.transform.Find("DonateButton").Find("Text").GetComponent<Text>().text = Translation.GetText("donation-donate");
        // Listeners were cleared just above because this method runs again after each tap; keeping
        // old listeners would send several donations for one tap.
        if (canDonate) {
            // The listener captures the message index and clan message ID that this call received.
            go.transform.Find("DonateButton").GetComponent<Button>().onClick.AddListener(() => sendPlayerDonation(playerdata.playerDataID, messageIndex, customerID.ToString(), clanMessageID));
        }
        else
        {
            // A blocked button shows the reason as a toast and turns grey.
            go.transform.Find("DonateButton").GetComponent<Button>().onClick.AddListener(() => playerDonationErrorMsg(errorMessage));
            go.transform.Find("DonateButton").GetComponent<Image>().color = Color.grey;
        }
    }


    public IEnumerator DeleteClanMessage(int messageID, bool friendly)
    {
        // Messages to remove are looked up under the chat Content, by name.
        GameObject clubScreen = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").transform.Find("ScrollView").transform.Find("Viewport").transform.Find("Content").gameObject;
        Vector3 targetScale = Vector3.zero;
        List<GameObject> messagesToDestroy = new List<GameObject>();
        float scaleDuration = 0.5f;

        // For friendly, messageID is a customer ID and every friendly-tagged box with that suffix
        // is removed; otherwise it is a clan message ID naming one box.
        if (friendly)
        {
            //Get Multiple Messages to delete
            foreach (Transform message in clubScreen.transform)
            {
                // The dash keeps IDs apart: for ID 5, "Message12-5" matches but "Message12-15"
                // does not, because it ends in "15".
                if (message.tag == "FriendlyMessage" && message.name.EndsWith("-" + messageID))
                {
                    Util.DebugLog("DeleteClanMessage is Friendly, deleting message");
                    messagesToDestroy.Add(message.gameObject);
                }
            }
        }
        else
        {     
            // The box "Message" plus the ID must exist, otherwise the lookup returns null and
            // accessing its gameObject throws.
            messagesToDestroy.Add(clubScreen.transform.Find("Message" + messageID.ToString()).gameObject);
        }

        // Boxes are bounced and destroyed one after another, 1.5 seconds each, so three boxes take
        // 4.5 seconds.
        for (var i = 0; i < messagesToDestroy.Count; i++)
        {
            messagesToDestroy[i].transform.GetComponentInChildren<Animator>().SetTrigger("startbounce");
            yield return new WaitForSeconds(1.5f);

            Destroy(messagesToDestroy[i].gameObject);
        }
        // Set after the last removal so LateUpdate re-scrolls the shorter chat.
        drawnMessages = true;
    }

    public void WriteClanMessage()
    {
        Util.DebugLog("open keyboard");
        // The previous text is cleared so a stale message cannot be sent.
        message = String.Empty;

        // Opens the default keyboard without autocorrection, multiline, secure or alert mode, with
        // a one-space placeholder; Update sends the text when it finishes.
        keyboard = TouchScreenKeyboard.Open(message, TouchScreenKeyboardType.Default, false, false, false, false, " ");
        keyboardOpen = true;
    }

    private void UpdateMessageDate()
    {
        // Every stored message gets its age label recomputed from its Unix date.
        for (var i = gm.gameData.clanData.clanMessages.Count - 1; i >= 0; i--)
        {
            string oldMsgID = gm.gameData.clanData.clanMessages[i].clanMessageID.ToString();
            ClanMessages oldClanMsg = gm.gameData.clanData.clanMessages[i];
            String dateString = string.Empty;

            // Now is the local Unix time plus the server time difference, so ages follow the
            // server clock.
            int timeNow = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds + gm.serverTimeDifference;

            oldClanMsg.date += (int)Time.deltaTime;
            // The absolute difference is used, so a date slightly ahead of now still yields a
            // positive age.
            float t = Mathf.Abs(timeNow - oldClanMsg.date);

            // The age is split into days, hours and minutes. Example: 93784 seconds gives 1 day, 2
            // hours, 3 minutes, shown as days and hours only.
            float days = Mathf.Floor(t / 86400);
            t -= days * 86400;
            float hours = Mathf.Floor(t / 3600) % 24;
            t -= hours * 3600;
            float minutes = Mathf.Floor(t / 60) % 60;
            t -= minutes * 60;
            float seconds = Mathf.Floor(t % 60);
            // Under a minute the label is empty; under an hour it shows minutes; under a day hours
            // with two-digit minutes, so 2 h 5 min reads "2" + hour word + " 05" + minute word.
            if (days == 0)
            {
                if (hours == 0)
                {
                    if (minutes == 0)
                    {
                        dateString = string.Empty;
                    }
                    else
                    {
                        dateString = minutes.ToString() + Translation.GetText("string-time-Min");
                    }
                }
                else
                {
                    // Minutes use the "00" format only in this case.
                    dateString = hours + Translation.GetText("string-time-H") + " " + minutes.ToString("00") + Translation.GetText("string-time-Min");
                }
            }
            else
            {
                dateString = days + Translation.GetText("string-time-Days") + " " + hours + Translation.GetText("string-time-H");
            }
            // Only active boxes with a Message-Date child in their first child get the label;
            // other types and hidden boxes are skipped.
            if (GameObject.Find("Message" + oldMsgID) != null && GameObject.Find("Message" + oldMsgID).transform.GetChild(0).transform.Find("Message-Date") != null)
            {
                GameObject.Find("Message" + oldMsgID).transform.GetChild(0).transform.Find("Message-Date").GetComponent<Text>().text = dateString;
            }
        }


    }
  

    IEnumerator UpdateMessageScrolling(float secondsDelay)
    {
        //Style message overflow
        yield return new WaitForSeconds(secondsDelay);

        // Waits for the given delay so the new boxes are laid out before the content height is
        // read.
        Transform clubScreen = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").transform.Find("ScrollView").transform.Find("Viewport").transform.Find("Content");
        int childCount = clubScreen.transform.childCount - 7;

        // The scroll limit is the content height minus 350, so content 1350 tall gives a clubMaxY
        // of 1000.
        GameObject.Find("ScreenScroller").GetComponent<ScreenController>().clubMaxY = clubScreen.GetComponent<RectTransform>().rect.height - 350;

        Util.DebugLog("club max y " + GameObject.Find("ScreenScroller").GetComponent<ScreenController>().clubMaxY);

        // The camera's parent is moved to -clubMaxY × 0.015 on y, keeping x and z; 1000 gives -15.
        Camera.main.transform.parent.localPosition = new Vector3(Camera.main.transform.parent.localPosition.x, -GameObject.Find("ScreenScroller").GetComponent<ScreenController>().clubMaxY * 0.015f, Camera.main.transform.parent.localPosition.z);
        drawnMessages = false;
    }

    void LoadClanBadge(int badgeId, Transform target)
    {
        // Badge loading is delegated to the ClanImageController on the object named MenuGlobals.
        GameObject.Find("MenuGlobals").GetComponent<ClanImageController>().LoadClanBadge(badgeId, target);
    }

    private void Update()
    {
        // The screen controller is found lazily on the first Update; the push handler and
        // LateUpdate read it, so they rely on at least one Update having run.
        if(screenController == null)
        {
            screenController = GameObject.Find("ScreenScroller").GetComponentInChildren<ScreenController>();
        }

        //Get keyboard entry
        if (keyboardOpen)
        {
            // The message is sent only when the keyboard is done, not cancelled and not empty;
            // otherwise keyboardOpen stays true and polling continues.
            if (keyboard != null && keyboard.done && !keyboard.wasCanceled && keyboard.text != String.Empty)
            {
                message = keyboard.text;
                SendClanMessage();
                keyboardOpen = false;
            }
        }
        if (inAClan)
        {
            //Update message dates every min
            if (timeSinceLastMessageUpdate > 59)
            {
                // Ages are refreshed once the timer passes 59 seconds, so about once a minute
                // while in a clan.
                UpdateMessageDate();
                timeSinceLastMessageUpdate = 0;
            }
            else
            {
                timeSinceLastMessageUpdate += Time.deltaTime;
            }
        }

        if (inAClan && screenController.currentScreen == 1)
        {
            if (ajaxTimer > 2.0f && getNewMessagesBool)
            {
                ajaxTimer = 0;
            }
            else
            {
                ajaxTimer += Time.deltaTime;
            }
        }
    }

    private void LateUpdate()
    {
        //Adjust position of new messages
        if (drawnMessages && screenController.currentScreen == 1)
        {
            // Runs while drawnMessages is set and screen index 1 is showing; the flag stays true
            // until UpdateMessageScrolling clears it after its 0.1 second delay.
            StartCoroutine(UpdateMessageScrolling(0.1f));
        }
    }
}
