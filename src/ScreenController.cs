/*
 * Runs a five-screen menu by moving the main camera's parent, with screens -2 to 2 placed one
 * screen width apart horizontally. The public slide methods move the camera during drags, and the
 * release methods decide the outcome. When no drag is active, Update eases the camera toward
 * snapToX with the progress value t1. On scrollable screens it also applies vertical momentum and
 * pulls the camera back inside the screen's y bounds. MoveToScreen sets the target, records the
 * alphas that the overlay fades start from, switches raycasters and updates the nav bar. The top
 * bar, club overlay and challenge overlay are faded and made clickable according to currentScreen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScreenController : MonoBehaviour
{
    /// <summary>
    /// Screens are spaced horizontally by the slider's height divided by this 4:3 value. A
    /// 1080-pixel-high slider puts screens 810 pixels apart.
    /// </summary>
    float aspectRatio = 1.33333334f;
    /// <summary>
    /// Index of the screen being shown or snapped to: -2 shop, -1 squad, 0 main, 1 club, 2
    /// challenge, matching the objects OptimiseRaycastTargets looks up.
    /// </summary>
    public int currentScreen;

    private RectTransform sliderRect;
    private RectTransform screenRect;
    /// <summary>
    /// Seconds taken by the horizontal snap and by the vertical pull-back. t1 and t2 grow by
    /// deltaTime divided by these until they reach 1.
    /// </summary>
    float snapTimeX = 0.2f;
    float snapTimeY = 0.3f;
    float t1, t2;
    /// <summary>
    /// Converts pixel amounts to the camera rig's local units; for example, 810 pixels becomes
    /// 12.15.
    /// </summary>
    float worldToPixelRatio = 0.015f;
    /// <summary>
    /// Target and start of the horizontal snap, both in pixels. They are multiplied by
    /// worldToPixelRatio only when the camera is placed.
    /// </summary>
    float snapToX;
    float currentX;
    /// <summary>
    /// These are already in camera units. snapToYMin is the top bound (0) and snapToYMax the bottom
    /// one (negative), so "min" holds the larger number.
    /// </summary>
    float snapToY, snapToYMin, snapToYMax;
    float currentY;
    /// <summary>
    /// Lowest and highest screen indices that ScreenReleased will move to.
    /// </summary>
    int minScreen = -2; 
    int maxScreen = 2; 
    int ScreenToReset;

    /// <summary>
    /// Update does no snapping or vertical momentum while either flag is true. ScreenReleased and
    /// ScreenReleasedVertical clear beingMoved.
    /// </summary>
    public bool doNotUpdate;
    public bool beingMoved;
    /// <summary>
    /// screenVelocity holds the last horizontal drag step in pixels. screenVerticalVelocity is a
    /// smoothed vertical step in pixels that UpdateScreenPosition carries on as momentum.
    /// </summary>
    public Vector2 screenVelocity;
    public float screenVerticalVelocity;
    public float verticalFriction;
    bool verticallyInBounds = true;

    /// <summary>
    /// Scroll depth of each screen in pixels. SlideScreenVertically turns each into a negative
    /// bottom bound; for example, 500 becomes -7.5.
    /// </summary>
    public float squadMaxY = 500;
    public float shopMaxY = 800;
    public float clubMaxY = 700;
    public float challengeMaxY = 700;
    /// <summary>
    /// Signed drag offset from the current screen's position, as a percentage of one screen width.
    /// Past ±50, a release changes screen; FadeOverlays also reads it during the drag.
    /// </summary>
    public float percentageToNextScreen;
    float friction = 0.8f;
    float verticalVelocityLimit = 5;
    /// <summary>
    /// A release whose last horizontal step is larger than this many pixels changes screen, even if
    /// the drag covered less than half a screen.
    /// </summary>
    float swipeThreshold = 0.7f;

    bool runOnce = true;


    MainMenuNavBar navBar;
    Transform cameraPos;

    /// <summary>
    /// screensNeedResetting makes UpdateScreenPosition run ResetScreenPositons once the snap ends.
    /// shopLinkClicked suppresses that request for one MoveToScreen call.
    /// </summary>
    bool screensNeedResetting;
    bool shopLinkClicked = false;

    GameObject topBar;
    GameObject clubOverlay;
    GameObject challengeOverlay;

    /// <summary>
    /// Overlay alphas captured when a move starts or a drag is released. The fades in
    /// UpdateScreenPosition run from these values to 0 or 1 as t1 goes from 0 to 1.
    /// </summary>
    float currentAlphaTop;
    float currentAlphaScreen;
    float currentAlphaChallenge;

    /// <summary>
    /// Handle to the pending sorting-layer restore, kept so that a new request can stop the
    /// previous one.
    /// </summary>
    System.Collections.IEnumerator changeTopBarSortingOrderForDurationCoroutine;

    // Use this for initialization
    void Start()
    {
       // The references cached here are all fetched again on every MoveToScreen call.
       sliderRect = GetComponent<RectTransform>();
        navBar = GameObject.FindObjectOfType<MainMenuNavBar>();
        cameraPos = Camera.main.transform.parent;

        topBar = GameObject.Find("TopBar2(Clone)");
        clubOverlay = GameObject.Find("OverlayCanvas").transform.Find("ClubOverlay").gameObject;
        challengeOverlay = GameObject.Find("OverlayCanvas").transform.Find("ChallengeTopPanel(Clone)").gameObject;

    }
    void Update()
    {

        // During a drag, the slide methods move the camera directly. The eased snap and the
        // momentum run only when neither flag is set.
        if (!beingMoved && !doNotUpdate)
        {
            UpdateScreenPosition();

        }
    }
    void UpdateScreenPosition ()
    {
        // Both endpoints keep the camera's current y and z, so only x is eased. Vector3.Lerp
        // clamps t1 to 1, so the camera rests exactly on snapToX once the snap time has passed.
        cameraPos.localPosition = Vector3.Lerp(new Vector3(currentX * worldToPixelRatio, cameraPos.localPosition.y, cameraPos.localPosition.z), new Vector3(snapToX * worldToPixelRatio, cameraPos.localPosition.y, cameraPos.localPosition.z), t1);



        // Club screen: the top bar fades out, the club overlay fades in and the challenge overlay
        // fades out. Raycast and interactable flags switch at once, while alpha follows t1.
        if (currentScreen == 1) //Club Screen
        {
            topBar.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaTop, 0, t1);
            if (topBar.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                topBar.GetComponent<CanvasGroup>().blocksRaycasts = false;
                topBar.GetComponent<CanvasGroup>().interactable = false;
            }

            clubOverlay.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaScreen, 1, t1);
            if (!clubOverlay.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                clubOverlay.GetComponent<CanvasGroup>().blocksRaycasts = true;
                clubOverlay.GetComponent<CanvasGroup>().interactable = true;
            }

            challengeOverlay.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaChallenge, 0, t1);
            if (challengeOverlay.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                challengeOverlay.GetComponent<CanvasGroup>().blocksRaycasts = false;
                challengeOverlay.GetComponent<CanvasGroup>().interactable = false;
            }
        }
        else if (currentScreen == 2) //Challenge Screen
        {
            // Challenge screen: the top bar and the challenge overlay are shown and the club
            // overlay is hidden.
            topBar.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaTop, 1, t1);
            if (!topBar.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                topBar.GetComponent<CanvasGroup>().blocksRaycasts = true;
                topBar.GetComponent<CanvasGroup>().interactable = true;
            }


            clubOverlay.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaScreen, 0, t1);
            if (clubOverlay.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                clubOverlay.GetComponent<CanvasGroup>().blocksRaycasts = false;
                clubOverlay.GetComponent<CanvasGroup>().interactable = false;
            }

            challengeOverlay.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaChallenge, 1, t1);
            if (!challengeOverlay.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                challengeOverlay.GetComponent<CanvasGroup>().blocksRaycasts = true;
                challengeOverlay.GetComponent<CanvasGroup>().interactable = true;
            }
        }
        else
        {
            // The shop, squad and main screens show the top bar and hide both overlays; this
            // branch checks each object for null first.
            if (topBar != null)
            {
                topBar.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaTop, 1, t1);
                if (!topBar.GetComponent<CanvasGroup>().blocksRaycasts)
                {
                    topBar.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    topBar.GetComponent<CanvasGroup>().interactable = true;
                }
            }

            if (clubOverlay != null)
            {
                clubOverlay.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaScreen, 0, t1);
                if (clubOverlay.GetComponent<CanvasGroup>().blocksRaycasts)
                {
                    clubOverlay.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    clubOverlay.GetComponent<CanvasGroup>().interactable = false;
                }
            }

            if (challengeOverlay != null)
            {
                challengeOverlay.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(currentAlphaChallenge, 0, t1);
                if (challengeOverlay.GetComponent<CanvasGroup>().blocksRaycasts)
                {
                    challengeOverlay.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    challengeOverlay.GetComponent<CanvasGroup>().interactable = false;
                }
            }

        }
         
        // Screen offsets are reset only after the horizontal snap reaches its target, and only
        // once per request.
        if (screensNeedResetting && t1 >= 1f)
        {
            ResetScreenPositons();
            screensNeedResetting = false;
        }

        if (t1 < 1)
        {
            // With snapTimeX at 0.2 and 60 frames a second, t1 gains about 0.083 per frame and
            // reaches 1 in about 12 frames.
            t1 += Time.deltaTime / snapTimeX;
        }
        else
        {
            if (ScreenToReset!=0)
            {
                ScreenToReset = 0;
            }
        }

        // screenRect stays null until SlideScreenVertically finds a scrollable screen, so no
        // vertical momentum runs before the first vertical drag.
        if (screenRect != null)
        {
            if (verticallyInBounds)
            {
                // Momentum stops being applied once the step falls to 0.025 pixels or less.
                if (Mathf.Abs(screenVerticalVelocity) > 0.025f)
                {
                    // Slower speeds are damped harder, because the base shrinks from
                    // verticalFriction to a twentieth of it. Raising the base to deltaTime makes
                    // the decay per second equal the base at any frame rate. With verticalFriction
                    // at 0.8 and 60 fps, a speed under 1 is scaled by about 0.948 per frame, and a
                    // speed of 6 or more by about 0.996.
                    if(Mathf.Abs(screenVerticalVelocity) < 1f)
                    {
                        screenVerticalVelocity *= Mathf.Pow(verticalFriction / 20f, Time.deltaTime); 
                    }
                    else if(Mathf.Abs(screenVerticalVelocity) < 3f)
                    {
                        screenVerticalVelocity *= Mathf.Pow(verticalFriction / 5f, Time.deltaTime); 
                    }
                    else if (Mathf.Abs(screenVerticalVelocity) < 6f)
                    {                        
                        screenVerticalVelocity *= Mathf.Pow(verticalFriction / 2f, Time.deltaTime); 
                    }
                    else
                    {
                        screenVerticalVelocity *= Mathf.Pow(verticalFriction, Time.deltaTime);
                    }

                    cameraPos.localPosition += new Vector3(0, screenVerticalVelocity * worldToPixelRatio, 0);
                }

                // World y of the camera's view centre, in the same units as the bounds set by
                // SlideScreenVertically.
                float camYPos = Camera.main.ViewportToWorldPoint( new Vector3(0.5f, 0.5f, Camera.main.nearClipPlane) ).y;


                // Above the top bound the target becomes the top; below the bottom bound it
                // becomes the bottom. With squadMaxY at 500, a camera at -8 is below -7.5 and is
                // pulled back to -7.5.
                if (camYPos > snapToYMin)
                {
                    snapToY = snapToYMin;
                }
                else if (camYPos < snapToYMax)
                {
                    snapToY = snapToYMax;
                }
                // Crossing a bound switches to the pull-back branch. The crossing point becomes
                // the Lerp start, t2 restarts, and the speed is clamped to ±verticalVelocityLimit
                // (5 pixels).
                if (camYPos > snapToYMin || camYPos < snapToYMax)
                {
                    currentY = camYPos ;
                    t2 = 0;
                    verticallyInBounds = false;
                    if(screenVerticalVelocity < -verticalVelocityLimit)
                    {
                        screenVerticalVelocity = -verticalVelocityLimit;
                    }
                    if (screenVerticalVelocity > verticalVelocityLimit)
                    {
                        screenVerticalVelocity = verticalVelocityLimit;
                    }
                }
            }
            else
            {   if (screenVerticalVelocity < -verticalVelocityLimit)
                {
                    screenVerticalVelocity = -verticalVelocityLimit;
                }
                if (screenVerticalVelocity > verticalVelocityLimit)
                {
                    screenVerticalVelocity = verticalVelocityLimit;
                }

                // Out of bounds, momentum keeps advancing currentY while the Lerp toward snapToY
                // grows with t2. At t2 = 1, reached after snapTimeY (0.3 s), the result is snapToY
                // itself. The camera y is only written while the speed is above 0.025.
                if (Mathf.Abs(screenVerticalVelocity) > 0.025f)
                    {
                    screenVerticalVelocity *= Mathf.Pow(verticalFriction, Time.deltaTime);
                    currentY = currentY + (screenVerticalVelocity * worldToPixelRatio);
                    float yPos = Mathf.Lerp(currentY, snapToY, t2);

                    cameraPos.localPosition = new Vector3(cameraPos.localPosition.x, yPos, cameraPos.localPosition.z);
                }

                if (t2 < 1)
                {
                    t2 += Time.deltaTime / snapTimeY;
                }
                
            }
        }
    }
    /// <summary>
    /// A new request cancels any pending restore, so only the latest call's timer puts the layer
    /// back.
    /// </summary>
    public void ChangeTopBarSortingOrderForDuration(string orderName, float secondsAtNewOrder)
    {
        if(changeTopBarSortingOrderForDurationCoroutine != null)
        {
            StopCoroutine(changeTopBarSortingOrderForDurationCoroutine);
        }

        changeTopBarSortingOrderForDurationCoroutine = ChangeTopBarSortingOrderForDurationCoroutine(orderName, secondsAtNewOrder);
        StartCoroutine(changeTopBarSortingOrderForDurationCoroutine);
    }

    IEnumerator ChangeTopBarSortingOrderForDurationCoroutine(string orderName, float secondsAtNewOrder)
    {
        // The layer restored after the wait is always "Main", whatever layer the top bar had
        // before the call.
        string originalSortingLayerName = "Main";

        float originalTopBarAlpha = topBar.GetComponent<CanvasGroup>().alpha;
        float originalClubOverlayAlpha = clubOverlay.GetComponent<CanvasGroup>().alpha;
        float originalChallengeAlpha = challengeOverlay.GetComponent<CanvasGroup>().alpha;

        ChangeTopBarSortingOrder(orderName);

        // A partly faded top bar is moved toward full opacity using the shared snap progress t1,
        // and is made clickable again.
        if (originalTopBarAlpha != 1)
        {
            topBar.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(originalTopBarAlpha, 1, t1);
            if (!topBar.GetComponent<CanvasGroup>().blocksRaycasts)
            {
                topBar.GetComponent<CanvasGroup>().blocksRaycasts = true;
                topBar.GetComponent<CanvasGroup>().interactable = true;
            }
        }

        yield return new WaitForSeconds(secondsAtNewOrder);

        ChangeTopBarSortingOrder(originalSortingLayerName);

    }

    /// <summary>
    /// Sets one sorting layer on the top bar's root canvas and on the canvases of its TopBarLayer1
    /// and TopBarLayer2 children. The top bar is looked up by name on every call.
    /// </summary>
    public void ChangeTopBarSortingOrder(string orderName)
    {
        Transform topBarAll = GameObject.Find("TopBar2(Clone)").transform;
        Transform topBarLayer1 = topBarAll.Find("TopBarLayer1");
        Transform topBarLayer2 = topBarAll.Find("TopBarLayer2");


        topBarAll.GetComponent<Canvas>().sortingLayerName = orderName;
        topBarLayer1.GetComponent<Canvas>().sortingLayerName = orderName;
        topBarLayer2.GetComponent<Canvas>().sortingLayerName = orderName;
    }

    /// <summary>
    /// MoveToScreen calls this before currentScreen changes, so it tidies the screen being left.
    /// Only the squad screen (-1) has anything to undo: a pending player swap and the player
    /// drop-down.
    /// </summary>
    public void cleanupScreen()
    {
        switch (currentScreen)
        {
            case -1:
                {
                    if(Tactics.swappingPlayerCard == true)
                    {
                        Tactics.cancelPlayerSwap();
                    }

                    GameObject.Find("MenuGlobals").GetComponent<PlayerDropDownController>().HideDropDown();
                    break;
                }
            default:
                break;
        }

    }

    public void MoveCameraToShopLink(string shopLocation)
    {
        // Setting this first stops MoveToScreen from scheduling ResetScreenPositons. That reset
        // would put the camera's y back to 0 after the snap and undo the jump made below.
        shopLinkClicked = true;

        MoveToScreen(-2);

        // The camera's y jumps straight to the target object's world y, while x still snaps over
        // the next frames.
        Vector3 pos = GameObject.Find(shopLocation).GetComponent<RectTransform>().position;
        cameraPos.localPosition = new Vector3(cameraPos.localPosition.x, pos.y, cameraPos.localPosition.z);
    }

    /// <summary>
    /// Every reference this method uses is looked up again here, so it works even if Start has not
    /// yet run.
    /// </summary>
    public void MoveToScreen(int screenVal)
    {
        cleanupScreen();

        navBar = GameObject.FindObjectOfType<MainMenuNavBar>();
        cameraPos = Camera.main.transform.parent;

        topBar = GameObject.Find("TopBar2(Clone)");
        clubOverlay = GameObject.Find("OverlayCanvas").transform.Find("ClubOverlay").gameObject;
        challengeOverlay = GameObject.Find("OverlayCanvas").transform.Find("ChallengeTopPanel(Clone)").gameObject;

        sliderRect = GetComponent<RectTransform>();
        // Target x in pixels is one screen width times the index; for the shop, 810 × -2 gives
        // -1620.
        snapToX = sliderRect.rect.height / aspectRatio * screenVal;

        // With t1 back at 0, the snap starts from the camera's present x, including a position
        // left by a drag or by an unfinished snap.
        currentX = cameraPos.localPosition.x / worldToPixelRatio;

        t1 = 0;

        if ((currentScreen == -1) || (currentScreen == -2) || (currentScreen == 1) || (currentScreen == 2))
        {
            ScreenToReset = currentScreen;
        }

            currentScreen = screenVal;

        // Fade start points come from the overlays' present alphas, so a fade cut short by another
        // move continues from where it stopped.
        currentAlphaTop = topBar.GetComponent<CanvasGroup>().alpha;
        currentAlphaScreen = clubOverlay.GetComponent<CanvasGroup>().alpha;
        currentAlphaChallenge = challengeOverlay.GetComponent<CanvasGroup>().alpha;

        // For indices -2 to 2, only the destination screen's UI receives pointer input from here
        // on.
        OptimiseRaycastTargets(screenVal);

        // The shop-link flag lasts for one call; every other move schedules ResetScreenPositons
        // for the end of the snap.
        if (shopLinkClicked)
        {
            shopLinkClicked = false;
        }
        else
        {
            screensNeedResetting = true;
        }


        // Shifts screen indices -2 to 2 onto tab indices 0 to 4.
        navBar.SelectTab(screenVal + 2, screenVal, false);

        // When dataPackChanged is not 1, entering the squad screen removes any existing
        // DatapackChangeCanvas(Clone) before showing the no-data-pack modal.
        if(screenVal == -1) //Squad Screen
        {
            if(GameManager.instance.gameData.dataPackChanged != 1) //Careful as the game manager may not be initialised yet!
			{
                GameObject datapackChange = GameObject.Find ("DatapackChangeCanvas(Clone)");
                if(datapackChange != null)
                {
                    Destroy(datapackChange);
                }

                ModalController.Instance().ShowDataPackNoDataPackModal();
            }
        }

        // The club screen keeps the top bar on the Main layer; every other screen puts it on
        // OverlayScreen.
        if (screenVal == 1) //Club Screen
        {
            ChangeTopBarSortingOrder("Main");
        }
        else
        {
            ChangeTopBarSortingOrder("OverlayScreen");
        }
    }

    public void SlideScreenHorizontally(float movedX)
    {

            // Moves the camera's x by movedX pixels and updates the state that ScreenReleased
            // reads.
            cameraPos.localPosition += new Vector3(movedX * worldToPixelRatio, 0, 0);
            screenVelocity = new Vector2(movedX, 0);
            // The stored step is scaled by friction raised to deltaTime, which is about 0.996 at
            // 60 fps.
            screenVelocity *= Mathf.Pow(friction, Time.deltaTime);

            currentX = cameraPos.localPosition.x / worldToPixelRatio;

            // Zeroing t1 with currentX at the camera's new x means Update eases back from here
            // toward snapToX once the drag ends, unless ScreenReleased picks another screen.
            t1 = 0;

            float distanceBetweenScreens = sliderRect.rect.height / aspectRatio;
            float distanceToNextScreen = snapToX - currentX;

            // With screens 810 pixels apart and the camera 500 pixels right of its target, snapToX
            // - currentX is -500 and the percentage is about -61.7. That is past the -50 at which
            // ScreenReleased moves to the next screen.
            percentageToNextScreen = (distanceToNextScreen / distanceBetweenScreens) * 100f;

            FadeOverlays();

            navBar.MoveSliderManually(-percentageToNextScreen);
    }

    /// <summary>
    /// Chooses the scroll bounds for the current screen and applies the drag. The main screen does
    /// not scroll, and the club screen scrolls only when CheckForScrollableClanScreen passes.
    /// </summary>
    public void SlideScreenVertically (float movedY)
    {
        bool verticalScreenActive = false;
        if (currentScreen == -1)
        {
            screenRect = GameObject.Find("SquadScreen").GetComponent<RectTransform>();
            snapToYMax = -squadMaxY * worldToPixelRatio;
            snapToYMin = (float)(0) * worldToPixelRatio;

            verticalScreenActive = true;
        }
        if (currentScreen == -2)
        {
            screenRect = GameObject.Find("ShopScreenScroll").GetComponent<RectTransform>();
            snapToYMax = -shopMaxY * worldToPixelRatio;
            snapToYMin = (float)(0) * worldToPixelRatio;

            verticalScreenActive = true;
        }
        if (currentScreen == 1 && CheckForScrollableClanScreen())
        {
            screenRect = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").transform.Find("ScrollView").transform.Find("Viewport").transform.Find("Content").GetComponent<RectTransform>();
            snapToYMax = -clubMaxY * worldToPixelRatio;
            snapToYMin = (float)(0) * worldToPixelRatio;

            verticalScreenActive = true;
        }
        if (currentScreen == 2)
        {
            screenRect = GameObject.Find("ShopScreenScroll").GetComponent<RectTransform>();
            snapToYMax = -challengeMaxY * worldToPixelRatio;
            snapToYMin = (float)(0) * worldToPixelRatio;


            verticalScreenActive = true;

        }



        if (verticalScreenActive)
        {
            // Averaging the new step with the previous speed smooths the drag: a speed of 10 and a
            // step of 4 give 7. That value also becomes the momentum used after release.
            screenVerticalVelocity = (movedY + screenVerticalVelocity) / 2;
            cameraPos.localPosition += new Vector3(0, screenVerticalVelocity * worldToPixelRatio, 0);
        }
    }

    /// <summary>
    /// Picks the destination from the last horizontal step or the drag percentage. At either end of
    /// the -2 to 2 range no move happens, and Update eases the camera back to the current screen.
    /// </summary>
    public void ScreenReleased()
    {

        beingMoved = false;
        if (screenVelocity.x < -swipeThreshold || percentageToNextScreen > 50)
        {
            if (currentScreen - 1 >= minScreen) { MoveToScreen(currentScreen - 1); }
        }
        if (screenVelocity.x > swipeThreshold || percentageToNextScreen < -50)
        {
            if (currentScreen + 1 <= maxScreen) { MoveToScreen(currentScreen + 1); }
        }
        // Drag state is cleared and the overlay alphas are re-read, so the next fade starts from
        // what FadeOverlays set during the drag.
        percentageToNextScreen = 0;

        screenVelocity = Vector2.zero;

        currentAlphaTop = topBar.GetComponent<CanvasGroup>().alpha;
        currentAlphaScreen = clubOverlay.GetComponent<CanvasGroup>().alpha;
        currentAlphaChallenge = challengeOverlay.GetComponent<CanvasGroup>().alpha;

        navBar.StopMovingSliderManually();

        transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    /// <summary>
    /// Ends a vertical drag. Setting verticallyInBounds lets UpdateScreenPosition check the bounds
    /// again and damp momentum in the in-bounds branch.
    /// </summary>
    public void ScreenReleasedVertical()
    {
        beingMoved = false;
        verticallyInBounds = true;

        transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    /// <summary>
    /// Puts every screen's anchored y back to 0, undoing RepositionAdjacentScreens, and then sets
    /// the camera's y.
    /// </summary>
    public void ResetScreenPositons()
    {

        string[] screenName = { "ShopScreenScroll", "SquadScreen", "MainScreen", "ClubsScreen", "ChallengeScreen" };
        for (int i = 0; i < screenName.Length; i++)
        {
            RectTransform screenRect;

            {
                screenRect = GameObject.Find(screenName[i]).GetComponent<RectTransform>();
                if (screenRect.anchoredPosition.y != 0)
                {
                    screenRect.anchoredPosition = new Vector2(screenRect.anchoredPosition.x, 0);
                }
            }
        }
        Transform camPos = Camera.main.transform.parent;
        // On the club screen, with a clan and its ScrollView active, the camera goes to the bottom
        // bound; for example, a clubMaxY of 700 gives -10.5. Otherwise its y returns to 0.
        if (currentScreen == 1 && Clan.inAClan && GameObject.Find("Club-InClubScreen").transform.Find("ScrollView").gameObject.activeSelf)
            {
            camPos.localPosition = new Vector3(camPos.localPosition.x, -clubMaxY * worldToPixelRatio, camPos.localPosition.z);
        }
            else
            {
                if (camPos.localPosition.y != 0 || (currentScreen == 1 && !Clan.inAClan))
                {
                    camPos.localPosition = new Vector3(camPos.localPosition.x, 0, camPos.localPosition.z);
                }
            }

    }

    public float getAspectRatio()
    {
        return aspectRatio;
    }

    /// <summary>
    /// Disables every GraphicRaycaster under GameCanvas and then enables those under the chosen
    /// screen. The order matters, because that screen's raycasters are also in the first list.
    /// </summary>
    private void OptimiseRaycastTargets(int screen)
    {
        GraphicRaycaster[] raycasters = GameObject.Find("GameCanvas").GetComponentsInChildren<GraphicRaycaster>();
        GraphicRaycaster[] raycastersToActivate;
        switch (screen)
        {
            case -2:
                raycastersToActivate = GameObject.Find("ShopScreenScroll").GetComponentsInChildren<GraphicRaycaster>();
                break;
            case -1:
                raycastersToActivate = GameObject.Find("SquadScreen").GetComponentsInChildren<GraphicRaycaster>();
                break;
            case 0:
                raycastersToActivate = GameObject.Find("MainScreen").GetComponentsInChildren<GraphicRaycaster>();
                break;
            case 1:
                raycastersToActivate = GameObject.Find("ClubsScreen").GetComponentsInChildren<GraphicRaycaster>();
                break;
            case 2:
                raycastersToActivate = GameObject.Find("ChallengeScreen").GetComponentsInChildren<GraphicRaycaster>();
                break;
            default:
                // For an index outside -2 to 2, nothing is disabled and every raycaster under
                // GameCanvas is enabled.
                raycasters = new GraphicRaycaster[0];
                raycastersToActivate = GameObject.Find("GameCanvas").GetComponentsInChildren<GraphicRaycaster>();
                break;
        }


        for (int i = 0; i < raycasters.Length; i++)
        {
            raycasters[i].enabled = false;
        }
        for (int i = 0; i < raycastersToActivate.Length; i++)
        {
            raycastersToActivate[i].enabled = true;
        }

    }

    /// <summary>
    /// Moves the screens next to the current one to the camera's vertical offset, so they sit level
    /// with the scrolled view.
    /// </summary>
    public void RepositionAdjacentScreens()
    {
        // The camera centre's y is converted back to pixels to compare with anchored positions.
        float camYPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, Camera.main.nearClipPlane)).y / worldToPixelRatio;
        if (currentScreen == -1)
        {
            RectTransform screenRectA = GameObject.Find("ShopScreenScroll").GetComponent<RectTransform>();
            RectTransform screenRectB = GameObject.Find("MainScreen").GetComponent<RectTransform>();
            if (camYPos != screenRectA.anchoredPosition.y)
            {
                screenRectA.anchoredPosition = new Vector2(screenRectA.anchoredPosition.x, camYPos );
                screenRectB.anchoredPosition = new Vector2(screenRectB.anchoredPosition.x, camYPos);
            }
        }
        if (currentScreen == -2)
        {
            RectTransform screenRect = GameObject.Find("SquadScreen").GetComponent<RectTransform>();
            if (camYPos != screenRect.anchoredPosition.y)
            {
                screenRect.anchoredPosition = new Vector2(screenRect.anchoredPosition.x, camYPos);
            }
        }
        if (currentScreen == 1)
        {
            RectTransform screenRectA = GameObject.Find("ChallengeScreen").GetComponent<RectTransform>();
            RectTransform screenRectB = GameObject.Find("MainScreen").GetComponent<RectTransform>();
            if (camYPos != screenRectA.anchoredPosition.y)
            {
                screenRectA.anchoredPosition = new Vector2(screenRectA.anchoredPosition.x, camYPos);
                screenRectB.anchoredPosition = new Vector2(screenRectB.anchoredPosition.x, camYPos);
            }
        }
        if (currentScreen == 2)
        {
            RectTransform screenRect = GameObject.Find("ClubsScreen").GetComponent<RectTransform>();
            // When the club scroll view is active, the club screen is placed clubMaxY higher, the
            // same amount ResetScreenPositons lowers the camera by in that case. A camYPos of 0
            // gives 700.
            if (Clan.inAClan && GameObject.Find("Club-InClubScreen").transform.Find("ScrollView").gameObject.activeSelf)
            {
                screenRect.anchoredPosition = new Vector3(screenRect.anchoredPosition.x, clubMaxY + camYPos);
            }
            else
            {
                screenRect.anchoredPosition = new Vector2(screenRect.anchoredPosition.x, camYPos);
            }
        }
        // From the main screen, the club screen gets the fixed offset clubMaxY. The Vector3
        // converts implicitly to the Vector2 anchoredPosition, dropping z.
        if (currentScreen == 0 && Clan.inAClan && GameObject.Find("Club-InClubScreen").transform.Find("ScrollView").gameObject.activeSelf)
            {
                RectTransform screenRect = GameObject.Find("ClubsScreen").GetComponent<RectTransform>();
                screenRect.anchoredPosition = new Vector3(screenRect.anchoredPosition.x, clubMaxY);
            }
    }

    /// <summary>
    /// Fades the club overlay during a drag: out when leaving the club screen, and in when
    /// approaching it from the main screen.
    /// </summary>
    private void FadeOverlays ()
    {
        if(currentScreen == 1)
        {
            float transitionTime = 0;
            // Fading starts past 50% and completes 25 points later. At 60%, transitionTime is 0.4
            // and alpha is 0.6; at 75% or more, alpha is 0.
            if (percentageToNextScreen > 50)
            {
                transitionTime = (Mathf.Abs((percentageToNextScreen - 50)) * 4) / 100;
            }

            if (transitionTime > 1)
            {
                transitionTime = 1;
            }

            clubOverlay.GetComponent<CanvasGroup>().alpha = (1 - transitionTime);
        }

        // Dragging from the main screen toward the club screen gives negative percentages. Past
        // -50 the overlay fades in: -60 gives alpha 0.4, and -75 or beyond gives 1.
        if (currentScreen == 0 && percentageToNextScreen < 0)
        {
            float transitionTime = 0;
            if (percentageToNextScreen < -50)
            {
                transitionTime = (Mathf.Abs((percentageToNextScreen + 50)) * 4) / 100;
            }

            if (transitionTime > 1)
            {
                transitionTime = 1;
            }

            clubOverlay.GetComponent<CanvasGroup>().alpha = (transitionTime);
        }
    }

    /// <summary>
    /// Returns true only when the search panel, the not-in-club screen and the social panel are all
    /// inactive.
    /// </summary>
    bool CheckForScrollableClanScreen()
    {
        GameObject searchScreen = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").transform.Find("SearchPanel").gameObject;
        GameObject createScreen = GameObject.Find("ClubsScreen").transform.Find("Club-NotInClubScreen").gameObject;
        GameObject socialScreen = GameObject.Find("ClubsScreen").transform.Find("Club-InClubScreen").transform.Find("SocialPanel").gameObject;
        if (!searchScreen.activeSelf && !createScreen.activeSelf && !socialScreen.activeSelf)
        {
            return true;
        }
        return false;
    }
}
