/*
 * Shows one shared modal message box found under GeneralCanvas, setting its title, text and up to
 * two buttons, and closes it with an integer action code. Show finds the component and calls
 * ShowMessage, which rebinds the buttons and the backdrop image on every call. Close hides the box
 * and then runs the action, such as reloading the scene, quitting, opening the store on Android or
 * rejoining a match; CloseIfOpen does a plain close only when the box is showing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InfoBox : MonoBehaviour
{
    public static void Show(string title, string message, InfoBoxButton[] buttons = null, bool closeableOnOutsideTouch = true)
    {
        // The box is looked up by its path on every call, so the loaded scene must contain a
        // GeneralCanvas object with an InfoBox child that carries this component.
        InfoBox infoBox = (InfoBox)GameObject.Find("GeneralCanvas").transform.transform.FindChild("InfoBox").gameObject.GetComponent(typeof(InfoBox));
        infoBox.ShowMessage(title, message, buttons, closeableOnOutsideTouch);
    }

    private void ShowMessage(string title, string message, InfoBoxButton[] buttons, bool closeableOnOutsideTouch)
    {
        GameObject infoBox = GameObject.Find("GeneralCanvas").transform.transform.FindChild("InfoBox").gameObject;
        GameObject container = infoBox.transform.transform.FindChild("Container").gameObject;

        container.transform.transform.FindChild("Title").gameObject.GetComponent<Text>().text = title;
        container.transform.transform.FindChild("Info").gameObject.GetComponent<Text>().text = message;

        // The first button goes to the left slot and the second to the right, and further entries
        // are not used. An empty array leaves the left button's earlier text and listener in
        // place.
        if (buttons != null)
        {
            if (buttons.Length > 0)
            {
                InfoBoxButton buttonInfo = buttons[0];
                GameObject leftButton = container.transform.transform.FindChild("ButtonLeft").gameObject;
                leftButton.transform.transform.FindChild("ButtonLeftText").gameObject.GetComponent<Text>().text = buttonInfo.Text;
                // Listeners are cleared before adding, because the same buttons are reused for
                // every message and would otherwise also fire earlier actions.
                leftButton.GetComponent<Button>().onClick.RemoveAllListeners();
                leftButton.GetComponent<Button>().onClick.AddListener(() => Close(buttonInfo.Action));
            }

            if (buttons.Length > 1)
            {
                InfoBoxButton button = buttons[1];
                GameObject rightButton = container.transform.transform.FindChild("ButtonRight").gameObject;
                rightButton.transform.transform.FindChild("ButtonRightText").gameObject.GetComponent<Text>().text = button.Text;
                rightButton.GetComponent<Button>().onClick.RemoveAllListeners();
                rightButton.GetComponent<Button>().onClick.AddListener(() =>  Close(button.Action));
            }
        }
        else
        {
            GameObject leftButton = container.transform.transform.FindChild("ButtonLeft").gameObject;
            leftButton.transform.transform.FindChild("ButtonLeftText").gameObject.GetComponent<Text>().text = Translation.GetText("string-close");
            leftButton.GetComponent<Button>().onClick.RemoveAllListeners();
            leftButton.GetComponent<Button>().onClick.AddListener(() => Close(InfoBoxButton.ACTION_CLOSE));
        }

        container.transform.transform.FindChild("ButtonCloseX").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        // With exactly one button, the X runs that button's action, so dismissing counts as
        // pressing it; in every other case the X only closes.
        if (buttons != null && buttons.Length == 1)
            container.transform.transform.FindChild("ButtonCloseX").gameObject.GetComponent<Button>().onClick.AddListener(() => Close(buttons[0].Action));
        else
            container.transform.transform.FindChild("ButtonCloseX").gameObject.GetComponent<Button>().onClick.AddListener(() => Close(InfoBoxButton.ACTION_CLOSE));
        
        container.transform.transform.FindChild("ButtonRight").gameObject.SetActive(buttons != null && buttons.Length == 2);
        infoBox.SetActive(true);

        GameObject imageObject = infoBox.transform.transform.FindChild("Image").gameObject;
        // Any backdrop click handler from an earlier message is removed, and a new one is added
        // only when outside taps may close the box.
        Destroy(imageObject.GetComponent<EventTrigger>());
        if (closeableOnOutsideTouch)
        {
            EventTrigger eventTrigger = imageObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerClickEntry = new EventTrigger.Entry {eventID = EventTriggerType.PointerClick};
            pointerClickEntry.callback.AddListener(eventData => Close(InfoBoxButton.ACTION_CLOSE));
            eventTrigger.triggers.Add(pointerClickEntry);
        }
    }

    public static bool CloseIfOpen()
    {
        bool result = false;
        if (GameObject.Find("GeneralCanvas").transform.transform.FindChild("InfoBox").gameObject.activeSelf)
        {
            Close(InfoBoxButton.ACTION_CLOSE);
            result = true;
        }
        return result;
    }

    public static void Close(int closeAction)
    {
        // The box is hidden for every code; a code that matches no case just closes it.
        GameObject.Find("GeneralCanvas").transform.transform.FindChild("InfoBox").gameObject.SetActive(false);
        switch (closeAction)
        {
            case InfoBoxButton.ACTION_CLOSE:
                Debug.Log("###InfoBox.Close - no action");
                break;
            case InfoBoxButton.ACTION_RELOAD_SCENE:
                Debug.Log("###InfoBox.Close - reload scene.");
                // The object named GameManager is destroyed before the active scene is reloaded by
                // name, so the current one does not carry into the reload.
                Destroy(GameObject.Find("GameManager"));
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                break;
            case InfoBoxButton.ACTION_EXIT_GAME:
                Debug.Log("###InfoBox.Close - exit game.");
                Application.Quit();
                break;
            case InfoBoxButton.ACTION_SHOW_APP_STORE:
                Debug.Log("###InfoBox.Close - show app store.");
                // Only Android opens the store page and quits; on other platforms this action only
                // hides the box.
                if(Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL("market://details?id=com.dorneren.arena");
                    Application.Quit();
                }
                break;
            case InfoBoxButton.ACTION_RECONNECT_MATCH:
                Debug.Log("###InfoBox.Close - reconnectmatch.");
                var gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
                gameManager.RejoinMatch();
                break;
        }
    }
}
