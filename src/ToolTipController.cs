using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds, shows, places and hides context tooltips, one at a time, from a TextToolTip template
/// child.
/// </summary>
public class ToolTipController : MonoBehaviour {

    /// <summary>
    /// Retrieve a reference to a tooltip UI element from an object that has triggered it
    /// Call an appropriate show function to set the tooltip visible and set its tooltip text
    /// Call the Hide function when the tooltip should no longer be visible
    /// </summary>
    static ToolTipController toolTip;

    GameObject currentToolTip;
    float lastHide = 0.0f;
    bool isVisible = false;

	void Awake () {
    }
    // This will return the one active ToolTip object in the scene
    public static ToolTipController Instance()
    {
        // The lookup is cached; a missing controller is logged and null is returned, so callers
        // must handle null.
        if (!toolTip)
        {
            toolTip = FindObjectOfType(typeof(ToolTipController)) as ToolTipController;
            if (!toolTip)
            {
                Debug.LogError("There needs to be one active ToolTip script on a GameObject in your scene.");
            }
        }
        return toolTip;
    }

    void Update() {
        // Any click while a tooltip is shown hides it and notes the time, which ShowToolTip uses.
        if (isVisible && Input.GetMouseButtonDown(0))
        {
            // The same click that closes a tooltip often lands on its button; the 0.25 s window in
            // ShowToolTip stops it reopening.
            lastHide = Time.time;
            Hide();
        }
    }

    public GameObject CreateToolTip(string text, Transform parent)
    {
        // This local hides the field, so creating a tooltip never changes the one being shown.
        GameObject currentToolTip = (GameObject)Instantiate(transform.Find("TextToolTip").gameObject, parent, false);
        currentToolTip.SetActive(false);
        currentToolTip.name = "NewToolTip";
        currentToolTip.transform.Find("TTPanel").GetComponentInChildren<Text>().text = text;

        return currentToolTip;
    }

    /// <summary>
    /// Width-set variant whose text child is removed, so the caller must add its own content.
    /// </summary>
    public GameObject CreateToolTip(Transform parent, int width)
    {
        GameObject currentToolTip = (GameObject)Instantiate(transform.Find("TextToolTip").gameObject, parent, false);
        currentToolTip.SetActive(false);
        currentToolTip.name = "NewToolTip";
        RectTransform panelSize = currentToolTip.GetComponent<RectTransform>();
        RectTransform textPanelSize = currentToolTip.transform.Find("TTPanel").GetComponent<RectTransform>();
        panelSize.sizeDelta = new Vector2(width, panelSize.rect.height);
        textPanelSize.sizeDelta = new Vector2(width, textPanelSize.rect.height);
        // destroy existing child text, the calling function needs to create a new one
        Destroy(currentToolTip.transform.Find("TTPanel").GetComponentInChildren<Text>().gameObject);

        return currentToolTip;
    }

    public void ShowToolTip(GameObject toolTip, Transform buttonTrans)
    {
        bool below = true;
        ShowToolTip(toolTip, buttonTrans, below);
    }
    public void ShowToolTip(GameObject toolTip, Transform buttonTrans, bool below)
    {
        float timeSinceHide = Time.time - lastHide;
        if (timeSinceHide < 0.25f)
        {
            return;
        }

        // placed into this calling object as child
        if (this.currentToolTip != null)
        {
            Destroy(this.currentToolTip);
        }
        this.currentToolTip = (GameObject)Instantiate(toolTip, this.transform, false);

        // update position of Tooltip
        currentToolTip.gameObject.SetActive(true);
        
        CanvasGroup cGroup = currentToolTip.GetComponent<CanvasGroup>();
        cGroup.alpha = 1.0f; // don't allow the set tooltip to be transparent
        isVisible = true;
        PositionToolTip(buttonTrans, below);
    }

    public void Hide()
    {
        
        Destroy(this.currentToolTip);
        isVisible = false;
    }

    // method to set the ttRect position to that of the Transform
    // and then set the offset so that the tooltip appears next to it like a context menu
    private void PositionToolTip(Transform buttonTrans, bool below)
    {
        // Get Button dims
        Rect buttonRect = buttonTrans.GetComponent<RectTransform>().rect;
        float buttonH = buttonRect.height;
        // button position
        Vector3 buttonPos = buttonTrans.position;

        RectTransform ttRect = this.currentToolTip.GetComponent<RectTransform>();
        
        // The root is placed on the button and given its height, so it covers only the button and
        // not the background.
        ttRect.position = buttonPos; // this is the root panel's position
        ttRect.sizeDelta = new Vector2(ttRect.sizeDelta.x, buttonH); // defines the size of he root panel so it only covers the size of the button menu, we dont wnat to blcok out the background

        
        Debug.Log("lower left: offsetMin.x = " + ttRect.offsetMin.x + " offsetMin.y = " + ttRect.offsetMin.y);
        Debug.Log("upper right: offsetMax.x = " + ttRect.offsetMax.x + " offsetMax.y = " + ttRect.offsetMax.y);

        // keep the tooltip within the screen bounds
        RectTransform overlayScreen = GetComponentInParent<RectTransform>();
        Rect screenRect = overlayScreen.rect;
        // Half the overlay width, taken as the distance from centre to edge.
        float screenWidth = screenRect.width * 0.5f;
        Debug.Log("overlayScreen screenWidth = " + screenWidth);
        // How far the left edge runs past the screen half-width; a positive value shifts the
        // tooltip right by that much.
        float leftPos = Mathf.Abs(ttRect.offsetMin.x) - screenWidth;
        if (leftPos > 0.0f)
        {
            Debug.Log("Taking " + leftPos + " from the leftPos");
            ttRect.localPosition = new Vector3(ttRect.localPosition.x + leftPos, ttRect.localPosition.y, ttRect.localPosition.z);
        }
        // Same check for the right edge, shifting left; very wide tooltips can be moved both ways.
        float rightPos = Mathf.Abs(ttRect.offsetMax.x) - screenWidth;
        if (rightPos > 0.0f)
        {
            Debug.Log("Taking " + rightPos + " from the rightPos");
            ttRect.localPosition = new Vector3(ttRect.localPosition.x - rightPos, ttRect.localPosition.y, ttRect.localPosition.z);
        }


        if (below)
        {
            // move to defined position snap below button
            RectTransform ttPanel = currentToolTip.transform.Find("TTPanel").GetComponent<RectTransform>();
            // The panel is placed under the button plus a 3-unit gap; a 40-high button gives y =
            // -43.
            Vector2 spawnTTPos = new Vector2(0, -(buttonH + 3));
            ttPanel.anchoredPosition = spawnTTPos;
            
            
        }
        else
        {
            // move to defined position, snap to above button
            RectTransform ttPanel = currentToolTip.transform.Find("TTPanel").GetComponent<RectTransform>();
            VerticalLayoutGroup layout = ttPanel.GetComponent<VerticalLayoutGroup>();
            // Height is worked out by hand from padding, the gaps between children and each
            // child's preferredHeight, because the layout may not have run yet.
            float height = layout.padding.top + layout.padding.bottom;
            height += (ttPanel.childCount - 1) * layout.spacing;
            foreach (Transform button in currentToolTip.transform.Find("TTPanel"))
            {
                // Each child must have a LayoutElement here.
                height += button.GetComponent<LayoutElement>().preferredHeight;
            }
            // Three children of 30 with spacing 5 and padding 10+10 give 20+10+90 = 120, so y =
            // +123.
            Vector2 spawnTTPos = new Vector2(0, +(height + 3));
            ttPanel.anchoredPosition = spawnTTPos;
        }

    }

        
}
