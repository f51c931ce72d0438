/*
 * Drives a help screen that either takes a new support message or shows an existing support ticket
 * conversation. LoadHelp activates the object and runs Init once to find the UI children and wire
 * the buttons. It then shows the loading screen and posts getSupportInitialData; the callback
 * stores ticketData and picks the ticket screen when ticketID is above zero, otherwise the form.
 * Form sends and ticket replies both post sendSupportMessage, and SendMessageCallback merges the
 * returned message into ticketData. ticketData and currentScreen are shared by all of these, and
 * Update polls the reply box on the ticket screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Globalization;

public class HelpController : MonoBehaviour {

    /// <summary>
    /// Set only by the first Awake; later instances leave it unchanged, and Instance() returns null
    /// until some Awake has run.
    /// </summary>
    private static HelpController instance;
    /// <summary>
    /// Guards Init so it runs once per component: running it again would add a second onClick
    /// listener to each button, and one click would then send twice.
    /// </summary>
    private bool runOnce = false;
    private GameManager gm;
    /// <summary>
    /// Screen ids stored in currentScreen and dispatched by SwitchScreen; while currentScreen is
    /// still -1, Update does nothing.
    /// </summary>
    private const int HELP_SCREEN_LOADING = 0;
    private const int HELP_SCREEN_SUPPORT_FORM = 1;
    private const int HELP_SCREEN_SUPPORT_TICKET = 2;
    /// <summary>
    /// Minimum lengths in characters of the InputField text: a form message of 24 characters is
    /// refused, and a reply of 4 is accepted.
    /// </summary>
    private const int SUPPORT_FORM_MIN_CHARS = 25;
    private const int SUPPORT_TICKET_REPLY_MIN_CHARS = 4;
    /// <summary>
    /// Compared with ticketData.status in DrawSupportTicket; at this value the reply box is hidden
    /// and the new question button is shown instead.
    /// </summary>
    private const int SUPPORT_TICKET_STATUS_CLOSED = 3;

    private int currentScreen = -1;
    /// <summary>
    /// Ticket state from the server, where a ticketID above zero marks an open ticket. SendMessage
    /// replaces it with a fresh TicketData before posting, and SendMessageCallback fills that
    /// object.
    /// </summary>
    private TicketData ticketData;

    private Transform topPanel;
    private Transform bottomPanel;
    private Transform allScreens;

    private Transform backBtn;
    private Transform title;
    private Transform convoBtn;
    private Transform sendBtn;

    private Transform overlay;
    private Transform loadingPanel;

    private Transform supportFormPanel;
    private Transform supportFormMessageBox;
    private Transform supportFormName;
    private string defaultMessage;
    private string customerName;
    private GameObject messageToolTip;
    private int platformType;

    private Transform supportTicketPanel;
    private Transform supportTicketConversation;
    private Transform supportTicketCustomerMsg;
    private Transform supportTicketStaffMsg;
    private Transform supportTicketOverlay;
    private Transform supportTicketMessageBox;
    private Transform supportTicketSendBtn;
    private Transform supportTicketNewQuestionBtn;
    private string ticketDefaultMessage;
    /// <summary>
    /// Mirrors whether the reply send button is active, so Update calls SetActive only when the
    /// text length crosses the threshold.
    /// </summary>
    private bool showTicketSendBtn = false;

    public static HelpController Instance() {
        return instance;
    }

    void Awake () {
        if (instance == null) {
            instance = this;
        }
    }
    
    /// <summary>
    /// Typing "ok" (2 characters) keeps the send button hidden, "okay" (4) shows it, and deleting
    /// back below 4 hides it again.
    /// </summary>
    public void Update () {
        if (currentScreen == HELP_SCREEN_SUPPORT_TICKET) {
            if (supportTicketMessageBox.GetComponent<InputField>().text.Length >= SUPPORT_TICKET_REPLY_MIN_CHARS) {
                if (!showTicketSendBtn) {
                    supportTicketSendBtn.gameObject.SetActive(true);
                    showTicketSendBtn = true;
                }
            } else {
                if (showTicketSendBtn) {
                    supportTicketSendBtn.gameObject.SetActive(false);
                    showTicketSendBtn = false;
                }
            }
        }
    }

    /// <summary>
    /// Init has to run before ShowLoading, because ShowLoading and SwitchScreen use panels that
    /// only Init looks up. Each call posts a new request, so reopening help refreshes ticketData.
    /// </summary>
    public void LoadHelp () {
        this.gameObject.SetActive(true);

        if (!runOnce) {
            this.Init();
        }
        this.ShowLoading ();
        this.GetInitialData ();
    }

    public void CloseHelp () {
        this.gameObject.SetActive(false);
    }

    public void Prev () {
        this.CloseHelp ();
    }

    public void ShowLoading () {
        this.loadingPanel.gameObject.SetActive(true);
        this.SwitchScreen(HELP_SCREEN_LOADING);
    }

    public void HideLoading () {
        this.loadingPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves both screen panels into AllScreens and zeroes their anchored positions.
    /// InitSupportForm and InitSupportTicket look the panels up under allScreens, so this move must
    /// come first; gm must be set before InitSupportForm reads the club name from it.
    /// </summary>
    public void Init () {
        this.gm = GameManager.Instance();

        topPanel = this.transform.Find("TopPanel");
        bottomPanel = this.transform.Find("BottomPanel");
        allScreens = bottomPanel.Find("AllScreens");
        overlay = bottomPanel.Find("Overlay");
        loadingPanel = bottomPanel.Find("LoadingPanel");

        bottomPanel.Find("SupportFormScreen").Find("SupportFormPanel").SetParent(allScreens);
        allScreens.Find("SupportFormPanel").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        bottomPanel.Find("SupportTicketScreen").Find("SupportTicketPanel").SetParent(allScreens);
        allScreens.Find("SupportTicketPanel").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        this.InitTopBar();
        this.InitSupportForm();
        this.InitSupportTicket();

        this.runOnce = true;
    }

    public void GetInitialData () {
        AjaxRequest ajaxRequest = this.GetComponent<AjaxRequest>();
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("postaction", "getSupportInitialData");
        ajaxRequest.Post(
            parameters,
            new AjaxRequestWWWCallback(GetInitialDataCallback)
        );
    }

    /// <summary>
    /// Keeps only ticketData from the parsed JSON. The conversation is rebuilt before the screen is
    /// chosen, and opening an existing ticket also resets the support notification count.
    /// </summary>
    public void GetInitialDataCallback (WWW response) {

        string results = response.text;
        InitialSupportData data = JsonUtility.FromJson<InitialSupportData>(results);
        ticketData = data.ticketData;

        this.RedrawSupportTicket();

        this.HideLoading();
        if (IsTicketOpen()) {
            GameManager.Instance().ResetSupportNotificationCount();
            this.SwitchScreen(HELP_SCREEN_SUPPORT_TICKET);
        }
        else {
            this.SwitchScreen(HELP_SCREEN_SUPPORT_FORM);
        }
    }

    public void InitTopBar () {
        this.backBtn = topPanel.Find("BackButton");
        this.title = topPanel.Find("Title");
        this.convoBtn = topPanel.Find("ConversationButton");
        this.sendBtn = topPanel.Find("SendButton");

        // Back keeps no screen history, so from either screen it leaves help entirely.
        this.backBtn.GetComponent<Button>().onClick.AddListener(() => {
            this.Prev();
        });

        // SwitchScreen hides this form submit button, and only DrawSupportForm shows it again.
        this.sendBtn.GetComponent<Button>().onClick.AddListener(() => {
            this.SendMessage();
        });
    }

    public void InitSupportForm () {
        supportFormPanel = allScreens.Find("SupportFormPanel");
        supportFormMessageBox = supportFormPanel.Find("MessageBox");
        supportFormName = supportFormPanel.Find("NameBox");
        defaultMessage = Translation.GetText("support-canwehelp");
        // The club name prefills the name box and labels every customer bubble in the
        // conversation.
        customerName = this.gm.gameData.clubData.clubName;
        string moreWords = Translation.GetText("support-morewords");
        // Built once here and reused by SendMessage whenever the message is too short.
        messageToolTip = ToolTipController.Instance().CreateToolTip(moreWords, supportFormMessageBox);

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            platformType = 1;
        }
        else if (Application.platform == RuntimePlatform.Android) {
            platformType = 2;
        }
        else {
            platformType = 3;
        }
    }

    public void InitSupportTicket () {
        supportTicketPanel = allScreens.Find("SupportTicketPanel");
        supportTicketConversation = supportTicketPanel.Find("ConversationPanel").Find("Conversation");
        supportTicketCustomerMsg = supportTicketPanel.Find("CustomerMessage");
        supportTicketStaffMsg = supportTicketPanel.Find("StaffMessage");
        supportTicketOverlay = supportTicketPanel.Find("SupportTicketOverlay");
        supportTicketMessageBox = supportTicketOverlay.Find("InputField");
        supportTicketSendBtn = supportTicketOverlay.Find("SendButton");
        supportTicketNewQuestionBtn = supportTicketOverlay.Find("NewQuestion");
        ticketDefaultMessage = Translation.GetText("enter-text");

        supportTicketSendBtn.GetComponent<Button>().onClick.AddListener(() => {
            this.SendReply();
        });

        supportTicketNewQuestionBtn.GetComponentInChildren<Text>().text = Translation.GetText("support-canwehelp");

        // Switching to the form keeps ticketData as it is; it is replaced only when the form is
        // actually sent.
        supportTicketNewQuestionBtn.GetComponent<Button>().onClick.AddListener(() => {
            this.SwitchScreen(HELP_SCREEN_SUPPORT_FORM);
        });

        // These children are templates: AddSupportTicketMessage clones them into the conversation
        // and activates each clone, so the originals stay hidden.
        this.supportTicketCustomerMsg.gameObject.SetActive(false);
        this.supportTicketStaffMsg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides every panel and both top bar buttons first, so only the requested screen ends up
    /// visible. A value other than the three ids leaves everything hidden and the title unchanged.
    /// </summary>
    public void SwitchScreen (int screen) {
        this.convoBtn.gameObject.SetActive(false);
        this.sendBtn.gameObject.SetActive(false);
        this.supportFormPanel.gameObject.SetActive(false);
        this.supportTicketPanel.gameObject.SetActive(false);
        this.supportTicketOverlay.gameObject.SetActive(false);

        currentScreen = screen;
        if (screen == HELP_SCREEN_LOADING) {
            this.title.GetComponent<Text>().text = Translation.GetText("support-help");
        }
        else if (screen == HELP_SCREEN_SUPPORT_FORM) {
            this.DrawSupportForm();
        }
        else if (screen == HELP_SCREEN_SUPPORT_TICKET) {
            this.DrawSupportTicket();
        }
    }

    public void DrawSupportForm () {
        this.title.GetComponent<Text>().text = Translation.GetText("support-help");

        this.sendBtn.gameObject.SetActive(true);

        this.supportFormMessageBox.Find("Placeholder").GetComponent<Text>().text = defaultMessage;
        // Each visit clears the message but refills the name box with the club name, replacing any
        // name typed earlier.
        this.supportFormMessageBox.GetComponent<InputField>().text = string.Empty;
        this.supportFormName.Find("Placeholder").GetComponent<Text>().text = customerName;
        this.supportFormName.GetComponent<InputField>().text = customerName;

        this.supportFormPanel.gameObject.SetActive(true);
    }

    public void DrawSupportTicket () {
        this.title.GetComponent<Text>().text = Translation.GetText("support-help");

        this.supportTicketMessageBox.Find("Placeholder").GetComponent<Text>().text = ticketDefaultMessage;
        this.supportTicketMessageBox.GetComponent<InputField>().text = string.Empty;

        this.RedrawSupportTicket();

        if (ticketData.status == SUPPORT_TICKET_STATUS_CLOSED) {
            this.supportTicketMessageBox.gameObject.SetActive(false);
            this.supportTicketNewQuestionBtn.gameObject.SetActive(true);
        }
        else {
            this.supportTicketMessageBox.gameObject.SetActive(true);
            this.supportTicketNewQuestionBtn.gameObject.SetActive(false);
        }
        // The send button starts hidden here and the flag is reset with it, so Update shows it
        // again once the reply reaches the minimum length.
        this.supportTicketSendBtn.gameObject.SetActive(false);
        showTicketSendBtn = false;

        this.supportTicketPanel.gameObject.SetActive(true);
        this.supportTicketOverlay.gameObject.SetActive(true);
    }

    public bool IsTicketOpen() {
        return ticketData.ticketID > 0;
    }

    public void SendMessage () {

        string message = this.supportFormMessageBox.GetComponent<InputField>().text;
        string name = this.supportFormName.GetComponent<InputField>().text;

        // A message under 25 characters only shows the tooltip; nothing is posted and the text
        // stays in the box.
        if (message.Length < SUPPORT_FORM_MIN_CHARS) {
            ToolTipController.Instance().ShowToolTip(this.messageToolTip, supportFormMessageBox);
        }
        else {
            // An empty name falls back to the placeholder, which DrawSupportForm set to the club
            // name.
            if (name.Length == 0) {
                name = this.supportFormName.Find("Placeholder").GetComponent<Text>().text;
            }

            this.supportFormMessageBox.GetComponent<InputField>().text = string.Empty;
            ticketData = new TicketData();

            AjaxRequest ajaxRequest = this.GetComponent<AjaxRequest>();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("postaction", "sendSupportMessage");
            parameters.Add("supportname", name);
            parameters.Add("supportmessage", message);
            ajaxRequest.Post(
                parameters,
                new AjaxRequestWWWCallback(SendMessageCallback)
            );
        }
    }

    /// <summary>
    /// Unlike the form, replies carry no name field. Text below 4 characters is ignored without
    /// feedback, which matches the hidden send button.
    /// </summary>
    public void SendReply () {

        string message = this.supportTicketMessageBox.GetComponent<InputField>().text;

        if (message.Length >= SUPPORT_TICKET_REPLY_MIN_CHARS) {
            this.supportTicketMessageBox.GetComponent<InputField>().text = string.Empty;

            AjaxRequest ajaxRequest = this.GetComponent<AjaxRequest>();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("postaction", "sendSupportMessage");
            parameters.Add("supportmessage", message);
            ajaxRequest.Post(
                parameters,
                new AjaxRequestWWWCallback(SendMessageCallback)
            );
        }
    }

    /// <summary>
    /// Reads only the first message of the response and copies the ticket id and last message time
    /// into the current ticketData. SwitchScreen then reaches RedrawSupportTicket through
    /// DrawSupportTicket, which rebuilds the conversation from ticketData.messages, including the
    /// message appended here.
    /// </summary>
    public void SendMessageCallback (WWW response) {
        string results = response.text;
        InitialSupportData data = JsonUtility.FromJson<InitialSupportData>(results);
        TicketData newTicketData = data.ticketData;
        ticketData.ticketID = newTicketData.ticketID;
        ticketData.lastMessageTime = newTicketData.lastMessageTime;
        ticketData.messages.Add(newTicketData.messages[0]);
        this.AddSupportTicketMessage(newTicketData.messages[0]);
        this.SwitchScreen(HELP_SCREEN_SUPPORT_TICKET);
    }

    public void RedrawSupportTicket () {
        // Destroy takes effect at the end of the frame, so the children stay in place while this
        // loop walks over them.
        foreach (Transform child in this.supportTicketConversation) {
            GameObject.Destroy(child.gameObject);
        }

        if (ticketData.ticketID > 0) {
            for (int i = 0; i < ticketData.messages.Count; i += 1) {
                this.AddSupportTicketMessage(ticketData.messages[i]);
            }
        }
    }

    /// <summary>
    /// Customer messages use the customer template with the club name as the sender label; staff
    /// messages use the staff template with an empty label.
    /// </summary>
    public void AddSupportTicketMessage (SupportMessage supportMessage) {

        GameObject supportTicketChat = null;
        string messageName;
        if (supportMessage.isCust) {
            supportTicketChat = Instantiate(this.supportTicketCustomerMsg.gameObject, this.supportTicketConversation, false);
            messageName = customerName;
        }
        else {
            supportTicketChat = Instantiate(this.supportTicketStaffMsg.gameObject, this.supportTicketConversation, false);
            messageName = string.Empty;
        }
        supportTicketChat.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        var messageBubble = supportTicketChat.transform.Find("MessageBubble");
        var messageInfo = supportTicketChat.transform.Find("MessageInfo");

        // The stored preference value is mapped to a culture code, so month names in the timestamp
        // follow that culture.
        var language = PlayerPrefs.GetString("ASDFLKJASFD2321-O3000zk");
        var cultureIsoCode = Translation.GetLanguageISOCultureCode(language);

        System.DateTime timestamp = Util.UnixTimeStampToDateTime(supportMessage.timestamp);

        messageBubble.GetComponentInChildren<Text>().text = supportMessage.message;
        messageInfo.Find("Name").GetComponent<Text>().text = messageName;
        // The pattern gives the day without a leading zero, the abbreviated month name, a
        // four-digit year and 24-hour time.
        messageInfo.Find("DateTime").GetComponent<Text>().text = timestamp.ToString("d-MMM-yyyy HH:mm", CultureInfo.CreateSpecificCulture(cultureIsoCode));

        supportTicketChat.SetActive(true);
    }

}
