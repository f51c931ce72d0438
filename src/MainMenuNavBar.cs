/*
 * Animates a bottom navigation bar of up to five tabs, where the selected tab is twice as wide as
 * the others and a highlight panel slides under it. The first Update lays out the tabs and picks
 * the starting tab from whether the match data is a challenge. Toggling a tab calls SelectTab,
 * which starts a transition and moves the screen scroller. UpdateTabPositions then eases the tabs
 * with t1, and UpdateBackgroundSlider eases the highlight with t2.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuNavBar : MonoBehaviour {

	private Canvas navBarCanvas;
	private Toggle[] navBarToggles;
	/// <summary>
	/// Filled in Start from the first five children of NavImageLayer and indexed by toggle
	/// position, so the bar works with at most five toggles.
	/// </summary>
	private RectTransform[] navBarImages;
	private bool transitionRequired;
	/// <summary>
	/// selectedTab is the position currently drawn wide, newTab is the position being moved to, and
	/// the two match once a transition ends.
	/// </summary>
	private int selectedTab;
	private int newTab;
	private float targetWidth;
	private float elementWidth;
	private bool runOnlyOnce=true;
	private bool setupInitTab=true;
	private float animateTime=0.2f;
	/// <summary>
	/// t1 drives the tab resize and t2 the highlight panel; each grows by deltaTime/animateTime per
	/// frame, so it goes from 0 to 1 in 0.2 seconds.
	/// </summary>
	private float t1 = 0.0f;
	private float t2 = 0.0f;
	private RectTransform bluePanel;
	private float bluePanelSnapToPos;
	private float bluePanelCurrentPos;
	private bool bluePanelOverride;

	void Start () {
		navBarCanvas = this.GetComponent<Canvas>();
		navBarToggles = this.GetComponentsInChildren<Toggle> ();
		navBarImages = new RectTransform[5];
		Transform navBarImageHolder = this.transform.FindChild ("NavImageLayer");
		for (int i = 0; i < 5; i++) {
			navBarImages[i]=navBarImageHolder.GetChild(i).GetComponent<RectTransform>();
		}
	}

	void Update () {

		if (runOnlyOnce) {

			//This deals with hard setting where the tab will start. If coming from a challenge match
			//then we need to set the tab to the correct challenge tab (arary position 4, tab is 2).

			int initTabPosition=2;
			int initTab=0;

			GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
			
			// A challenge match starts on array position 4, which the listeners map to screen 2;
			// otherwise the bar starts on position 2, which maps to screen 0.
			if(gameManager.gameData.mpData.isChallenge){
				initTab=2;
				initTabPosition=4;
			}

			this.SetupTabs(initTabPosition,initTab);
			runOnlyOnce = false;
		}else{
			if(transitionRequired){
				UpdateTabPositions();
			}
			UpdateBackgroundSlider();
		}
	}

	private void SetupTabs(int arrayPos, int tab){

		//Load in the tabs
		int numElements = navBarToggles.Length;

		//width and height are ratios of the canvas dimensions
		float width = navBarCanvas.GetComponent<RectTransform> ().rect.width;
		// The selected tab takes two units, so n tabs share n+1 units of the canvas width; e.g.
		// 600 wide with 5 tabs gives 100 per unit and 200 for the selected tab.
		elementWidth = width / (numElements+1);

		RectTransform navElement;
		RectTransform navImageElement;
		int navBarOffset = -2;

		for (int arrPos = 0; arrPos<numElements; arrPos++){
			navElement = navBarToggles[arrPos].GetComponent<RectTransform>();
			navImageElement = navBarImages[arrPos];

			//Setup listener
			var tempValX = arrPos;
			var tempValY = navBarOffset;
			navBarToggles[arrPos].onValueChanged.AddListener (delegate(bool value) 
			                                                  {  if(value == true && !transitionRequired)
				this.SelectTab(tempValX,tempValY,true); });

			//Setup the text elements
			switch (arrPos) {
				case 0:
					navImageElement.Find("TitleText").GetComponent<Text>().text = Translation.GetText ("string-shop").ToUpper();
					break;
				case 1:
					navImageElement.Find("TitleText").GetComponent<Text>().text = Translation.GetText ("string-squad").ToUpper();
					break;
				case 2:
					navImageElement.Find("TitleText").GetComponent<Text>().text = Translation.GetText("string-play-match").ToUpper();
					break;
				case 3:
					navImageElement.Find("TitleText").GetComponent<Text>().text = Translation.GetText ("social").ToUpper();
					break;
				case 4:
					navImageElement.Find("TitleText").GetComponent<Text>().text = Translation.GetText ("challenges").ToUpper();
					break;
			}

			//If this is our selected tab, the width is different
			if (arrayPos == arrPos) {
				navElement.sizeDelta = new Vector2(elementWidth*2, navElement.rect.height);
				navImageElement.sizeDelta = new Vector2(elementWidth*2, navImageElement.rect.height);
			}else{
				float height = navBarCanvas.GetComponent<RectTransform> ().rect.height;
				navElement.sizeDelta = new Vector2(elementWidth, height);
				navImageElement.sizeDelta = new Vector2(elementWidth, height);
			}

			//elements to right of tab
			if(arrayPos<arrPos){
				navElement.anchoredPosition = new Vector2(elementWidth*arrPos+elementWidth, 0.0f);
				navImageElement.anchoredPosition = new Vector2(elementWidth*arrPos+elementWidth, 0.0f);
			}else{
				//elements to the left of tab
				navElement.anchoredPosition = new Vector2(elementWidth*arrPos, 0.0f);
				navImageElement.anchoredPosition = new Vector2(elementWidth*arrPos, 0.0f);
			}

			navBarOffset+=1;
		}

		//Highlighted nav bar panel is the "BluePanel"
		bluePanel = this.transform.FindChild ("HighlightedState").GetComponent<RectTransform> ();
		bluePanel.sizeDelta = new Vector2 (elementWidth * 2, bluePanel.rect.height);
		// The highlight sits at (position+1) units, e.g. 300 for position 2 at 100 per unit, which
		// is the same formula UpdateBackgroundSlider uses.
		bluePanel.anchoredPosition = new Vector2 ((arrayPos+1)*elementWidth, 0.0f);

		this.selectedTab = arrayPos;

		// Both indices are equal here, so the transition SelectTab starts resizes no tab and ends
		// on the first UpdateTabPositions; only the screen scroller and the highlight are set.
		this.newTab = arrayPos;
		SelectTab (arrayPos, tab, true);

	}

	public void SelectTab(int arrayPos, int tab, bool fullSetup){
		newTab = arrayPos;
		if (this.newTab == tab)
			return;
		this.transitionRequired = true;
		t1 = 0.0f;
		t2 = 0.0f;

		navBarToggles = this.GetComponentsInChildren<Toggle> ();
		this.targetWidth = navBarToggles[selectedTab].GetComponent<RectTransform>().rect.width;
		if (fullSetup) {
			ScreenController screenScroller = GameObject.Find ("ScreenScroller").GetComponentInChildren<ScreenController> ();
			screenScroller.RepositionAdjacentScreens ();
			screenScroller.screenVerticalVelocity = 0.0f;
			screenScroller.MoveToScreen (tab);
		}
		this.bluePanelCurrentPos = (this.selectedTab + 1) * this.elementWidth;

		// Screen 1 also refreshes the nav badge, which is shown with "1" when the club overlay and
		// its donate button are both active and hidden with "0" otherwise.
		if (tab == 1) {
			GameObject navBar = GameObject.Find ("NavigationBarSlide");
			GameObject notificationBox = navBar.transform.FindChild ("NavImageLayer").transform.FindChild("ClubImage").transform.FindChild("MsgNotificationImage").gameObject;
			GameObject clubOverlay = GameObject.Find ("OverlayCanvas").transform.FindChild ("ClubOverlay").gameObject;
			GameObject topBar = clubOverlay.transform.FindChild ("Club-MessageBar").gameObject;
			if (clubOverlay.activeSelf && topBar.transform.FindChild ("Club-DonateButton").gameObject.activeSelf) {
				notificationBox.GetComponentInChildren<Text> (true).text = "1";
				notificationBox.SetActive (true);
			} else {
				notificationBox.GetComponentInChildren<Text> (true).text = "0";
				notificationBox.SetActive (false);
			}
		}
	}

	private void UpdateTabPositions(){
		RectTransform navElement;
		RectTransform imagePanel;
		int numElements = navBarToggles.Length;

		float width = navBarCanvas.GetComponent<RectTransform> ().rect.width;
		float height = navBarCanvas.GetComponent<RectTransform> ().rect.height;
		float heightChange = 5.0f;
		elementWidth = width / (numElements+1);

		for (int arrayPos = 0; arrayPos<numElements; arrayPos++){
			navElement = navBarToggles[arrayPos].GetComponent<RectTransform>();
			imagePanel = navBarImages[arrayPos];

			//Shifting tabs to accomodate extended tab. Applies only while changing position.
			if (this.newTab<this.selectedTab && arrayPos>this.newTab && arrayPos<=this.selectedTab){
				navElement.anchoredPosition = new Vector2(elementWidth*arrayPos+Mathf.Lerp(0.0f,elementWidth,t1), 0.0f);
				imagePanel.anchoredPosition = new Vector2(elementWidth*arrayPos+Mathf.Lerp(0.0f,elementWidth,t1), 0.0f);
			}
			if (this.newTab>this.selectedTab && arrayPos>this.selectedTab && arrayPos<=this.newTab){
				navElement.anchoredPosition = new Vector2(elementWidth*arrayPos+Mathf.Lerp(elementWidth,0.0f,t1), 0.0f);
				imagePanel.anchoredPosition = new Vector2(elementWidth*arrayPos+Mathf.Lerp(elementWidth,0.0f,t1), 0.0f);
			}

			//Sizing tabs (width doubles, text animates)
			if (this.newTab!=this.selectedTab) {
				//Conditionals for when shrinking and expanding tabs respectively.
				if(arrayPos==this.selectedTab){
					// The old tab shrinks from targetWidth to one unit, its image drops from 1.5
					// times the height and 12 units up back to rest, and its text is hidden at
					// once; the new tab does the reverse.
					navElement.sizeDelta = new Vector2(Mathf.Lerp(targetWidth,elementWidth ,t1), height);
					imagePanel.sizeDelta = new Vector2(Mathf.Lerp(targetWidth-(heightChange*2),elementWidth, t1), Mathf.Lerp(height+height/2,height, t1));
					imagePanel.anchoredPosition = new Vector2(Mathf.Lerp(navElement.anchoredPosition.x+heightChange,navElement.anchoredPosition.x,t1),
					                                          Mathf.Lerp (12.0f,0.0f,t1));
					imagePanel.Find("TitleText").GetComponent<CanvasGroup>().alpha = 0.0f;
					if(imagePanel.Find("ArrowLeftImage")!=null)
						imagePanel.Find("ArrowLeftImage").GetComponent<CanvasGroup>().alpha = 0.0f;
					if(imagePanel.Find("ArrowRightImage")!=null)
						imagePanel.Find("ArrowRightImage").GetComponent<CanvasGroup>().alpha = 0.0f;
				}
				if(arrayPos==this.newTab){
					navElement.sizeDelta = new Vector2(Mathf.Lerp(elementWidth,targetWidth, t1), height);
					imagePanel.sizeDelta = new Vector2(Mathf.Lerp(elementWidth,targetWidth-(heightChange*2), t1), Mathf.Lerp(height, height + height/2, t1));
					imagePanel.anchoredPosition = new Vector2(Mathf.Lerp(navElement.anchoredPosition.x,navElement.anchoredPosition.x+heightChange,t1), Mathf.Lerp(0.0f,12.0f,t1));
					imagePanel.Find("TitleText").GetComponent<CanvasGroup>().alpha = 1.0f;
					if(imagePanel.Find("ArrowLeftImage")!=null)
						imagePanel.Find("ArrowLeftImage").GetComponent<CanvasGroup>().alpha = 1.0f;
					if(imagePanel.Find("ArrowRightImage")!=null)
						imagePanel.Find("ArrowRightImage").GetComponent<CanvasGroup>().alpha = 1.0f;
				}
			}
		}

		if (t1 < 1.0f) {
			t1 += Time.deltaTime/animateTime;
		}

		// The transition ends, and the new tab becomes the selected one, only when its width
		// equals targetWidth exactly.
		if (navBarToggles [this.newTab].GetComponent<RectTransform> ().rect.width == this.targetWidth) {
			this.transitionRequired = false;
			this.selectedTab = this.newTab;
		}
	}

	//This function is used with test event trigger swipes
	public void MoveSliderManually(float newXPercent){
		this.bluePanelOverride = true;
		t2 = 1.0f;
		// Places the panel at the selected tab's slot plus a percentage of one unit, e.g. position
		// 2, 100 per unit and 50 percent give 350. The stored percentage is not read while the
		// override is on.
		bluePanel.anchoredPosition = new Vector2 ((this.selectedTab+1)*elementWidth+this.elementWidth*(newXPercent/100.0f), 0.0f);
		this.bluePanelCurrentPos = newXPercent;
	}

	public void StopMovingSliderManually(){
		this.bluePanelOverride = false;
		// Resetting t2 makes the panel glide from where it was left to the newTab slot over
		// animateTime.
		this.bluePanelCurrentPos = bluePanel.anchoredPosition.x;
		t2 = 0.0f;
	}

	private void UpdateBackgroundSlider(){
		if (!this.bluePanelOverride) {
			// Eases from bluePanelCurrentPos to the newTab slot; Mathf.Lerp clamps t2, so the
			// panel rests on the slot once t2 passes 1.
			float targetPos = (this.newTab+1) * this.elementWidth;
			bluePanel.anchoredPosition = new Vector2 (Mathf.Lerp (this.bluePanelCurrentPos, targetPos, t2), 0.0f);
		}
		if (t2 < 1.0f) {
			t2 += Time.deltaTime/animateTime;
		}
	}

}
