/*
 * Runs a match tutorial's on-screen steps from integer action codes passed to PerformUIAction.
 * Those codes show or hide a text prompt, trigger bottom-bar and ball-control animations, and
 * toggle the shoot and pass buttons. They also restrict pitch input, toggle player labels and
 * ability glow, and show or hide the match timer. Start finds every UI object by name and builds
 * the ordered prompt list, which ShowTutorialText and Update index through textIndexShown. Update
 * handles taps while closableText is set: it either advances to the next prompt and sends
 * SendTutorialContinueMessage through mp, or stops accepting taps. SetStage moves the index so the
 * next advance starts later in the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUI : MonoBehaviour {

    /// <summary>
    /// Action codes for PerformUIAction; a code with no case label there does nothing.
    /// </summary>
    public const int   TUTORIAL_SHOW_PLAYER_CARD            = 0;
    public const int   TUTORIAL_SHOW_PLAYER_ABILITY         = 1;
    public const int   TUTORIAL_SHOW_PITCH_CIRCLE           = 2;
    public const int   TUTORIAL_HIDE_PITCH_CIRCLE           = 3;
    public const int   TUTORIAL_SHOW_MATCH_CONTROLS         = 4;
    public const int   TUTORIAL_HIDE_MATCH_CONTROLS         = 5;
    public const int   TUTORIAL_HIDE_TEXT_PROMPT            = 6;
    public const int   TUTORIAL_SHOW_WELCOME_MESSAGE        = 7;
    public const int   TUTORIAL_DISABLE_PITCH_INPUT         = 8;
    public const int   TUTORIAL_ONLY_ALLOW_PLAYER_SELECTION = 9;
    public const int   TUTORIAL_ONLY_ALLOW_PLAYER_DRAG      = 10;
    public const int   TUTORIAL_ALLOW_FULL_SELECTION        = 11;
    public const int   TUTORIAL_SHOW_SHOOT_BUTTON           = 12;
    public const int   TUTORIAL_SHOW_PASS_BUTTON            = 13;
    public const int   TUTORIAL_SHOW_BOTH_BUTTONS           = 14;
    public const int   TUTORIAL_HIDE_BOTH_BUTTONS           = 15;
    public const int   TUTORIAL_HIDE_PLAYER_INFO            = 16;
    public const int   TUTORIAL_SHOW_PLAYER_NAME            = 17;
    public const int   TUTORIAL_SHOW_PLAYER_LEVEL           = 18;
    public const int   TUTORIAL_HIDE_MATCH_TIMER            = 19;
    public const int   TUTORIAL_SHOW_MATCH_TIMER            = 20;
    public const int   TUTORIAL_SHOW_ABILITIES_MESSAGE      = 21;
    public const int   TUTORIAL_SHOW_PLAYER_ICONS           = 22;
    public const int   TUTORIAL_SHOW_NEXT_TEXT              = 23;
    public const int   TUTORIAL_HIDE_ABILITY_GLOW           = 24;
    public const int   TUTORIAL_SHOW_ABILITY_GLOW           = 25;
    public const int   TUTORIAL_ALLOW_SHOW_ALL_BUTTONS      = 26;
    public const int   TUTORIAL_ONLY_SHOW_SHOOT_AND_PASS    = 27;

    /// <summary>
    /// Animator on BallControls, driven by the "SlideButtonsIn" and "HideInitially" triggers.
    /// </summary>
    private Animator buttonAnimator;
    /// <summary>
    /// Animator on HomeMatchSlots, driven by the player card and ability triggers.
    /// </summary>
    private Animator bottomBarAnimator;
    /// <summary>
    /// Shoot and pass visibility is controlled through these canvas groups together with the Button
    /// components below.
    /// </summary>
    private CanvasGroup shootCG;
    private CanvasGroup passCG;
    private Button shootBtn;
    private Button passBtn;
    private CanvasGroup matchTimerCG;

    /// <summary>
    /// Pitch target marker; it is reparented under PitchHolder when shown.
    /// </summary>
    private GameObject circleInstance;
    /// <summary>
    /// The prompt panel whose two text children and position are rewritten for each step.
    /// </summary>
    private GameObject promptInstance;
    /// <summary>
    /// Scratch array, overwritten on every pass of the player-label loops in PerformUIAction.
    /// </summary>
    private PlayerDetailsCircleController[] controllers;
    /// <summary>
    /// While true, the next release of mouse button 0 is handled in Update; set by the welcome and
    /// abilities actions.
    /// </summary>
    public  bool closableText;

    private PlayerIOMultiplayer mp;
    private PitchInputHandler pitchInput;

    /// <summary>
    /// One prompt step: anchored position of the panel, main text, subtext, and whether a tap
    /// advances to the next step.
    /// </summary>
    private class TutorialText {
        public Vector2 position;
        public string text;
        public string subText;
        public bool moveToNextOnPress;

        /// <summary>
        /// Defaults give no subtext and no tap-to-advance.
        /// </summary>
        public TutorialText (Vector2 pos, string txt, string subtxt = "", bool moveToNext = false) {
            position = pos;
            text = txt;
            subText = subtxt;
            moveToNextOnPress = moveToNext;
        }
    }

    /// <summary>
    /// Index into tutorialText of the prompt shown most recently; it starts at 0.
    /// </summary>
    private int textIndexShown;

    /// <summary>
    /// Order of entries is the step order; indices are used directly by ShowTutorialText and
    /// SetStage.
    /// </summary>
    private System.Collections.Generic.List<TutorialText> tutorialText = new System.Collections.Generic.List<TutorialText>();

    /// <summary>
    /// Stage 1 jumps to index 14 so the next prompt shown is the shooting-4 text. That skips the
    /// welcome, dribbling, passing, early shooting and abilities prompts.
    /// </summary>
    public void SetStage(int stage) {
        // Stages other than 1 leave the index unchanged.
        switch(stage) {
            case 1:
                // The index is built from a constant's value, 15 - 1 = 14, so changing
                // TUTORIAL_HIDE_BOTH_BUTTONS moves this jump.
                textIndexShown = TUTORIAL_HIDE_BOTH_BUTTONS - 1;
                break;
        }
    }

	// Use this for initialization
	void Start () {
        // Each lookup follows a fixed name path under MatchCanvas; renaming any object on the path
        // breaks it.
        buttonAnimator = GameObject.Find ("MatchCanvas").transform.FindChild("HomeMatchSlots").FindChild("BallControls").GetComponent<Animator>();
        bottomBarAnimator = GameObject.Find ("MatchCanvas").transform.FindChild("HomeMatchSlots").GetComponent<Animator>();

        circleInstance = GameObject.Find("TutorialTargetZone").gameObject;
        // Both the marker and the prompt start hidden until an action shows them.
        circleInstance.SetActive(false);

        promptInstance = GameObject.Find ("MatchCanvas").transform.FindChild ("HomeMatchSlots").FindChild ("TutorialPrompt").gameObject;
        promptInstance.SetActive(false);

        // Multiplayer component that receives tutorial continue messages.
        mp = GameObject.Find ("Multiplayer").GetComponent<PlayerIOMultiplayer> ();

        pitchInput = GameObject.Find ("PitchInput").GetComponent<PitchInputHandler> (); 

        // The Button components are taken from the same objects as the canvas groups, so each
        // toggle can change visibility, hit-testing and the button together.
        shootCG = GameObject.Find ("MatchCanvas").transform.FindChild("HomeMatchSlots").FindChild ("BallControls").FindChild ("OnBallButtons").FindChild ("ShootButton").GetComponent<CanvasGroup> ();
        passCG = GameObject.Find ("MatchCanvas").transform.FindChild ("HomeMatchSlots").FindChild ("BallControls").FindChild ("OnBallButtons").FindChild ("PassButton").GetComponent<CanvasGroup> ();
        shootBtn = shootCG.gameObject.GetComponent<Button> ();
        passBtn = passCG.gameObject.GetComponent<Button> ();

        // Only this canvas group's alpha is changed to show or hide the timer.
        matchTimerCG = GameObject.Find ("MatchCanvas").transform.FindChild ("MatchHeader").FindChild ("TimePanel").FindChild ("Time").GetComponent<CanvasGroup> ();


        // Index 0 is the welcome prompt at the panel's origin; like several early entries, a tap
        // advances it.
        tutorialText.Add (new TutorialText (new Vector2(0, 0),            Translation.GetText("tutorial-welcome-1"), Translation.GetText("tutorial-touch-continue"), true));
        tutorialText.Add (new TutorialText (new Vector2(-64.5f, 515.2f),  Translation.GetText("tutorial-welcome-2"), Translation.GetText("tutorial-touch-continue"), true));
        tutorialText.Add (new TutorialText (new Vector2(-21.15f, 288.3f), Translation.GetText("tutorial-dribbling-1"), string.Empty, true));
        // Index 3 has no tap-to-advance, so a tap here clears closableText and the game must drive
        // the next step.
        tutorialText.Add (new TutorialText (new Vector2(-64.1f, 443.5f),  Translation.GetText("tutorial-dribbling-2")));
        tutorialText.Add (new TutorialText (new Vector2(-70.5f, 104.9f),  Translation.GetText("tutorial-passing-1")));
        tutorialText.Add (new TutorialText (new Vector2(-70.5f, 104.9f),  Translation.GetText("tutorial-passing-2")));
        tutorialText.Add (new TutorialText (new Vector2(-70.5f, 104.9f),  Translation.GetText("tutorial-passing-3"), Translation.GetText("tutorial-passing-3-sub")));
        tutorialText.Add (new TutorialText (new Vector2(-80, 461), Translation.GetText("tutorial-shooting-1")));
        tutorialText.Add (new TutorialText (new Vector2(-80, 461), Translation.GetText("tutorial-shooting-2")));
        tutorialText.Add (new TutorialText (new Vector2(79.55f, 117.2f),  Translation.GetText("tutorial-shooting-3"), Translation.GetText("tutorial-shooting-3-sub")));
        // Indices 10 to 13 are the tap-through abilities prompts, all at one position.
        tutorialText.Add (new TutorialText (new Vector2(-57.75f, 121.44f),Translation.GetText("tutorial-abilities-1"), Translation.GetText("tutorial-touch-continue"), true));
        tutorialText.Add (new TutorialText (new Vector2(-57.75f, 121.44f),Translation.GetText("tutorial-abilities-2"), Translation.GetText("tutorial-touch-continue"), true));
        tutorialText.Add (new TutorialText (new Vector2(-57.75f, 121.44f),Translation.GetText("tutorial-abilities-3"), Translation.GetText("tutorial-touch-continue"), true));
        tutorialText.Add (new TutorialText (new Vector2(-57.75f, 121.44f),Translation.GetText("tutorial-abilities-4"), Translation.GetText("tutorial-touch-continue"), true));
        // Index 14 has empty text and is placed at (0, -500); SetStage(1) lands here, so the next
        // advance shows index 15.
        tutorialText.Add (new TutorialText (new Vector2(0f, -500f), string.Empty, string.Empty)); 
        // Index 15, shooting-4.
        tutorialText.Add (new TutorialText (new Vector2(-81.8F, 84F), Translation.GetText("tutorial-shooting-4")));
        // Indices 16 to 18 are tap-through tackling prompts.
        tutorialText.Add (new TutorialText (new Vector2(66.3F, 115.8F), Translation.GetText("tutorial-tackling-1"), Translation.GetText("tutorial-touch-continue"), true));
        tutorialText.Add (new TutorialText (new Vector2(66.3F, 115.8F), Translation.GetText("tutorial-tackling-2"), Translation.GetText("tutorial-touch-continue"), true));
        tutorialText.Add (new TutorialText (new Vector2(66.3F, 115.8F), Translation.GetText("tutorial-tackling-3"), Translation.GetText("tutorial-touch-continue"), true));
        // Index 19 is the last entry, again blank and at (0, -500).
        tutorialText.Add (new TutorialText (new Vector2(0f, -500f), string.Empty, string.Empty)); 
    }

    void Update () {
        // Trace from the welcome action: index 0 advances to 1, then to 2, then to 3; a tap on
        // index 3 then clears closableText because that entry does not advance.
        if (closableText && Input.GetMouseButtonUp(0)) {
            // Advancing keeps closableText true, so the following tap is handled too; mp is told
            // about each tap-driven advance.
            if (tutorialText[textIndexShown].moveToNextOnPress) {
                closableText = true;
                ShowNextTutorialText();
                mp.SendTutorialContinueMessage();
            } else {
                // Further taps are ignored until an action sets closableText again.
                closableText = false;
            }
        }
    }

    public void PerformUIAction(int action) {

        // Looked up on every call, before the switch, even for codes that do not use it.
        SeController seController = GameObject.Find ("PitchHolder").GetComponent<SeController>();

        switch (action) {
            case TUTORIAL_SHOW_NEXT_TEXT:
                ShowNextTutorialText();
                break;
            case TUTORIAL_SHOW_PLAYER_CARD:
                ShowMatchPlayerCard();
                break;
            case TUTORIAL_SHOW_PLAYER_ABILITY:
                ShowMatchPlayerAbility();
                break;
            // The animator slides the controls in, but shoot and pass are hidden and disabled at
            // once, so they appear only with actions 12, 13 or 14.
            case TUTORIAL_SHOW_MATCH_CONTROLS:
                ShowMatchControlButtons();
                shootCG.alpha = 0;
                shootCG.interactable = false;
                shootCG.blocksRaycasts = false;
                shootBtn.enabled = false;
                passCG.alpha = 0;
                passCG.interactable = false;
                passCG.blocksRaycasts = false;
                passBtn.enabled = false;
                break;
            case TUTORIAL_HIDE_PITCH_CIRCLE:
                HidePitchTargetArea();
                break;
            case TUTORIAL_HIDE_TEXT_PROMPT:
                HideTutorialText();
                break;
            case TUTORIAL_SHOW_WELCOME_MESSAGE:
                // Always restarts the prompts at index 0, whatever was shown before.
                ShowTutorialText(0);
                closableText = true;
                break;
            case TUTORIAL_SHOW_ABILITIES_MESSAGE:
                // Advances from the current index, so the index must already sit just before the
                // abilities prompt.
                ShowNextTutorialText();
                closableText = true;
                break;
            case TUTORIAL_DISABLE_PITCH_INPUT:
                // Each input mode sets all three flags, then calls ResetInputPhase. This mode
                // turns everything off.
                pitchInput.onlyPlayersSelectable = false;
                pitchInput.onlyPlayersDraggable = false;
                pitchInput.inputEnabled = false;
                pitchInput.ResetInputPhase();
                break;
            case TUTORIAL_ONLY_ALLOW_PLAYER_SELECTION:
                // Selection-only mode: players can be selected but not dragged, and general input
                // stays off.
                pitchInput.onlyPlayersSelectable = true;
                pitchInput.onlyPlayersDraggable = false;
                pitchInput.inputEnabled = false;
                pitchInput.ResetInputPhase();
                break;
            case TUTORIAL_ONLY_ALLOW_PLAYER_DRAG:
                // Drag-only mode: players can be dragged but not merely selected, and general
                // input stays off.
                pitchInput.onlyPlayersSelectable = false;
                pitchInput.onlyPlayersDraggable = true;
                pitchInput.inputEnabled = false;
                pitchInput.ResetInputPhase();
                break;
            case TUTORIAL_ALLOW_FULL_SELECTION:
                // Full input: general input on, with both player-only restrictions cleared.
                pitchInput.onlyPlayersSelectable = false;
                pitchInput.onlyPlayersDraggable = false;
                pitchInput.inputEnabled = true;
                pitchInput.ResetInputPhase();
                break;
            case TUTORIAL_SHOW_BOTH_BUTTONS:
                // All four properties change together so a hidden button is neither drawn,
                // hit-tested nor clickable.
                shootCG.alpha = 1;
                shootCG.interactable = true;
                shootCG.blocksRaycasts = true;
                shootBtn.enabled = true;
                passCG.alpha = 1;
                passCG.interactable = true;
                passCG.blocksRaycasts = true;
                passBtn.enabled = true;
                break;
            case TUTORIAL_SHOW_SHOOT_BUTTON:
                shootCG.alpha = 1;
                shootCG.interactable = true;
                shootCG.blocksRaycasts = true;
                shootBtn.enabled = true;
                passCG.alpha = 0;
                passCG.interactable = false;
                passCG.blocksRaycasts = false;
                passBtn.enabled = false;
                break;
            case TUTORIAL_SHOW_PASS_BUTTON:
                shootCG.alpha = 0;
                shootCG.interactable = false;
                shootCG.blocksRaycasts = false;
                shootBtn.enabled = false;
                passCG.alpha = 1;
                passCG.interactable = true;
                passCG.blocksRaycasts = true;
                passBtn.enabled = true;
                break;
            case TUTORIAL_HIDE_BOTH_BUTTONS:
                shootCG.alpha = 0;
                shootCG.interactable = false;
                shootCG.blocksRaycasts = false;
                shootBtn.enabled = false;
                passCG.alpha = 0;
                passCG.interactable = false;
                passCG.blocksRaycasts = false;
                passBtn.enabled = false;
                break;
            case TUTORIAL_HIDE_PLAYER_INFO:

                // Indices 0 and 1 are each passed to GetDetailsControllers; null slots in the
                // returned array are skipped.
                for (int i=0; i<2; i++) {
                    controllers = seController.GetDetailsControllers(i);

                    for (int j = 0; j < controllers.Length; j++) {
                        if (controllers[j] != null) {
                            controllers[j].HideNameAndLevel();
                        }
                    }
                }
               
                break;
            case TUTORIAL_SHOW_PLAYER_NAME:

                // Same two-index loop as above, showing names instead of hiding info.
                for (int i=0; i<2; i++) {
                    controllers = seController.GetDetailsControllers(i);

                    for (int j = 0; j < controllers.Length; j++) {
                        if (controllers[j] != null) {
                            controllers[j].ShowPlayerName();
                        }
                    }
                }
                
                break;
            case TUTORIAL_SHOW_PLAYER_LEVEL:


                // Same two-index loop, showing levels.
                for (int i=0; i<2; i++) {
                    controllers = seController.GetDetailsControllers(i);

                    for (int j = 0; j < controllers.Length; j++) {
                        if (controllers[j] != null) {
                            controllers[j].ShowPlayerLevel();
                        }
                    }
                }
                
                break;
            case TUTORIAL_SHOW_PLAYER_ICONS:


                // Same two-index loop, showing each player's ability icon.
                for (int i=0; i<2; i++) {
                    controllers = seController.GetDetailsControllers(i);

                    for (int j = 0; j < controllers.Length; j++) {
                        if (controllers[j] != null) {
                            controllers[j].ShowPlayerAbility();
                        }
                    }
                }
                break;
            case TUTORIAL_HIDE_MATCH_TIMER:
                HideMatchTimer();
                break;
            case TUTORIAL_SHOW_MATCH_TIMER:
                ShowMatchTimer();
                break;
            case TUTORIAL_HIDE_ABILITY_GLOW:
                // The glow itself is drawn by pitchInput; only its flag changes here.
                pitchInput.showAbilityGlow = false;
                break;
            case TUTORIAL_SHOW_ABILITY_GLOW:
                pitchInput.showAbilityGlow = true;
                break;
            case TUTORIAL_ONLY_SHOW_SHOOT_AND_PASS:
                // The flag lives on SeController, which decides which on-ball buttons appear.
                seController.tutorialTackleButtonsHidden = true;
                break;
            case TUTORIAL_ALLOW_SHOW_ALL_BUTTONS:
                seController.tutorialTackleButtonsHidden = false;
                break;
        }
    }

    private void ShowMatchPlayerCard() {
        bottomBarAnimator.SetTrigger("ShowPlayerCard");
    }

    public void HideMatchPlayerCard() {
        // Hiding the card uses the animator's "Tutorial" trigger rather than a dedicated hide
        // trigger.
        bottomBarAnimator.SetTrigger("Tutorial");
    }

    private void ShowMatchPlayerAbility() {
        bottomBarAnimator.SetTrigger("ShowPlayerAbility");
    }

    private void ShowMatchControlButtons() {
        buttonAnimator.SetTrigger("SlideButtonsIn");
    }

    public void HideMatchControlButtons() {
        buttonAnimator.SetTrigger("HideInitially");
    }

    public void InformThatPlayerSelected() {
        // Sends the same continue message as a tap in Update, for steps that finish by selecting a
        // player.
        mp.SendTutorialContinueMessage();
    }

    public void ShowNextTutorialText() {
        // Next is always current + 1, e.g. after SetStage(1) this shows index 15.
        ShowTutorialText(textIndexShown + 1);
    }

    // Shows the tutorial text for the given step.
    private void ShowTutorialText(int step) {

        // The index is stored before the lookup, so Update checks this step's moveToNextOnPress on
        // the next tap.
        textIndexShown = step;

        TutorialText tt = tutorialText[step];

        // The child text objects are found by name on every call.
        promptInstance.transform.FindChild ("TutorialPromptText").GetComponent<Text>().text = tt.text;
        promptInstance.transform.FindChild ("TutorialPromptSubText").GetComponent<Text>().text = tt.subText;

        // Blank entries at (0, -500) move the panel down as well as emptying its text.
        promptInstance.GetComponent<RectTransform>().anchoredPosition = tt.position;

        promptInstance.SetActive(true);
    }

    public void HideTutorialText() {
        promptInstance.SetActive(false);
    }

    public void ShowPitchTargetArea(Vector2 pitchLocation, float radius = 20) {
        // PitchHolder is looked up twice, once for its SeController and once for its transform.
        SeController tmpCon = GameObject.Find ("PitchHolder").GetComponent<SeController>();
        Transform tmpPitch = GameObject.Find ("PitchHolder").transform;
        // The 2D pitch location becomes a v3d with z = 0 for pitchToWorld.
        v3d tmpVect = new v3d(pitchLocation.x, pitchLocation.y, 0);

        // The marker is reparented first, so the localPosition below is relative to the pitch.
        circleInstance.transform.SetParent(tmpPitch);
        circleInstance.transform.localPosition = tmpCon.pitchToWorld(tmpVect, 0.93f);
        circleInstance.SetActive(true);

    }

    private void HidePitchTargetArea() {
        circleInstance.SetActive(false);
    }

    private void HideMatchTimer() {
        // The timer is hidden by alpha alone; nothing else on it changes.
        matchTimerCG.alpha = 0;
    }

    private void ShowMatchTimer() {
        matchTimerCG.alpha = 1;
    }

} // END CLASS TutorialUI
