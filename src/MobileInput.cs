/*
 * Turns a one-finger touch or a left-mouse drag into screen scrolling. Each Update calls Swipe
 * while swiping is allowed. Swipe records the press point in canvas units, waits until the drag
 * passes the deadzone, then locks the gesture to one axis and feeds per-frame deltas to the
 * ScreenController. Past the deadzone it may switch off the EventSystem and the selected Button so
 * the drag does not trigger UI. On release it tells the controller to settle and flags the UI for
 * restoring, which Update does only after vertical velocity nearly stops for several frames.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class MobileInput : MonoBehaviour {
  /***** SWIPE RELATED  ******/
  private const int CONST_NO_LOCK = 0;

  private const int CONST_LOCK_VERTICAL = 1;
  private const int CONST_LOCK_HORIZONTAL = 2;
  /// <summary>
  /// Screen pixels per canvas unit, set on the first Update; dividing input by these keeps
  /// positions and touchDeadzone in canvas units. Example: a 1080-pixel screen over a 540-unit
  /// canvas gives 2, so a touch at x=300 maps to 150.
  /// </summary>
  private float screenWidthScale;
  private float screenHeightScale;
  private ScreenController screenController;
  private Touch touch;
  public Vector2 firstPressPosMouse;
  private Vector2 firstPressCoords;
  public Vector2 thisFramePos;
  private Vector2 lastFramePos;
  private Vector2 tempPressPosMouse;
  private Vector2 tempSwipeMouse;
  /// <summary>
  /// Canvas-unit distance from the press point that must be exceeded before an axis is chosen or UI
  /// is disabled.
  /// </summary>
  public float touchDeadzone = 15f; //15
  public float pressDistance;
  public int lockDirection;
  /// <summary>
  /// Set from a press until its release; while set, the press point is kept and each frame measures
  /// the drag.
  /// </summary>
  private bool inputDetected;
  public bool attemptTouch;
  public bool useTouch;
  private bool buttonNeedsReenabling = false;
  private bool uiNeedsReenabling = false;

  private bool runOnce = true;
  private bool canSwipe = true;
  private bool horizontalSwipeEnabled = true;
  private GameObject uiElementClicked;
  private bool uiDisabled = false;
  /// <summary>
  /// Counts calm frames before UI is restored; UI is only disabled while this is zero, so a drag
  /// during a count-down leaves UI alone.
  /// </summary>
  private int guiBuffer = 0;

  private EventSystem eventsController;

  bool disableEventSystem = true;

  /// <summary>
  /// Handles slide gestures
  /// </summary>
  public void Swipe () {
    /***************************************************
    / ANDROID DEVICE SWIPE CALCULATSIONS
    /***************************************************/
    if (attemptTouch) {
      // A touch gesture starts only on a Began phase; until then touch 0 is read each frame but no
      // gesture is tracked.
      if (!inputDetected) {
        useTouch = true;
        touch = Input.GetTouch (0);
        if (touch.phase == TouchPhase.Began) {
                    
          firstPressCoords = new Vector2 ((touch.position.x / screenWidthScale), (touch.position.y / screenHeightScale));
          inputDetected = true;
          lockDirection = CONST_NO_LOCK;
        }
      } else if (useTouch) {
        // Mid-gesture, touch 0 is re-read so its position and phase are current for the code
        // below.
        touch = Input.GetTouch (0);
      }
      /***************************************************
      / COMPUTER/WINDOWS SWIPE CALCULATSIONS
      /***************************************************/
    } else {
      // A mouse gesture starts only on the frame the left button goes down.
      if (Input.GetMouseButtonDown (0)) {
        if (!inputDetected) {
          useTouch = false;
          firstPressCoords = new Vector2 ((Input.mousePosition.x / screenWidthScale), (Input.mousePosition.y / screenHeightScale));
          inputDetected = true;
          lockDirection = CONST_NO_LOCK;
        }
      }
    }
    if (inputDetected) {
      if (useTouch) {
        thisFramePos = new Vector2 ((touch.position.x / screenWidthScale), (touch.position.y / screenHeightScale));
      } else {
        thisFramePos = new Vector2 ((Input.mousePosition.x / screenWidthScale), (Input.mousePosition.y / screenHeightScale));
      }
      pressDistance = Vector2.Distance (firstPressCoords, thisFramePos);
      if (lockDirection == CONST_NO_LOCK) {
        if (pressDistance > touchDeadzone) {
          /***********************************************
          Turns off button detection so you don't kill a poor little button from the pure motion does all to itself
          *************************************************/

          disableEventSystem = true;

          // On screen 1 the event system stays on unless the player is in a clan and on the
          // message screen.
          if (screenController.currentScreen == 1) {
            if (!Clan.inAClan) {
              disableEventSystem = false;
            } else if (!Clan.onMessageScreen) {
              disableEventSystem = false;
            }
          }

          if (disableEventSystem && guiBuffer == 0) {
            // The EventSystem and selected object are captured only the first time; later drags
            // reuse both cached values.
            if (eventsController == null) {
              eventsController = EventSystem.current;

              uiElementClicked = EventSystem.current.currentSelectedGameObject;

              if (uiElementClicked != null && uiElementClicked.GetComponent<Button> () != null) {
                uiElementClicked.GetComponent<Button> ().enabled = false;
              }
            }



            // Clearing the selection and disabling the EventSystem keeps the drag from reaching
            // UI; uiDisabled lets release schedule the restore.
            eventsController.SetSelectedGameObject (null);
            eventsController.enabled = false;








            uiDisabled = true;
          }

          if (useTouch) {
            tempPressPosMouse = new Vector2 ((touch.position.x / screenWidthScale), (touch.position.y / screenHeightScale));
          } else {
            tempPressPosMouse = new Vector2 ((Input.mousePosition.x / screenWidthScale), (Input.mousePosition.y / screenHeightScale));
          }
          tempSwipeMouse = new Vector2 (tempPressPosMouse.x - firstPressCoords.x, tempPressPosMouse.y - firstPressCoords.y);
          //Normalizes the swiped distances so that they are between zero and one.
          tempSwipeMouse.Normalize ();
          // After normalizing, an axis is chosen only when the other component is under 0.5,
          // within 30 degrees of that axis. Example: a drag of (10, 30) becomes about (0.32, 0.95)
          // and locks vertical; (20, 20) gives about (0.71, 0.71), locks neither, and the test
          // repeats next frame.
          if (tempSwipeMouse.y > 0f || tempSwipeMouse.y < 0f) {
            if (tempSwipeMouse.x > -0.5 && tempSwipeMouse.x < 0.5f) {
              lockDirection = CONST_LOCK_VERTICAL;
            }
          }
          if (tempSwipeMouse.x > 0f || tempSwipeMouse.x < 0f) {
            if (tempSwipeMouse.y > -0.5 && tempSwipeMouse.y < 0.5f) {
              /***********************************************
              Locks the screen in place so that it is able to move in the X direction
              *************************************************/
              lockDirection = CONST_LOCK_HORIZONTAL;
              // A horizontal lock zeroes vertical velocity and repositions neighbouring screens
              // before horizontal sliding begins.
              screenController.screenVerticalVelocity = 0;
              screenController.RepositionAdjacentScreens ();
            }
          }
        }
      } else {
        /***********************************************
        Sends the distance to move on the screen to the script that controls the screen
        *************************************************/
        if (lockDirection == CONST_LOCK_HORIZONTAL && horizontalSwipeEnabled) {
          screenController.beingMoved = true;
          // The delta is last minus current position, so dragging right passes a negative value;
          // with horizontal swiping off the lock holds but nothing slides.
          screenController.SlideScreenHorizontally (lastFramePos.x - thisFramePos.x);
        }
        if (lockDirection == CONST_LOCK_VERTICAL) {
          screenController.beingMoved = true;
          screenController.SlideScreenVertically (lastFramePos.y - thisFramePos.y);
        }
      }
      lastFramePos = thisFramePos;
      /***********************************************
      Once the player stops touching the screen this call occurs
      *************************************************/
    }
    // Release is detected by the current gesture's input type: touch phase Ended, or the left
    // mouse button going up.
    if (useTouch) {
      tempPressPosMouse = new Vector2 (touch.position.x, touch.position.y);
      if (touch.phase == TouchPhase.Ended) {
        // Clearing inputDetected lets the next press start a new gesture; the flags hand UI
        // restoring to Update.
        inputDetected = false;
        if (uiElementClicked) {
          buttonNeedsReenabling = true;
        }

        if (uiDisabled) {
          uiNeedsReenabling = true;
        }
        if (lockDirection == CONST_LOCK_VERTICAL) {
          screenController.ScreenReleasedVertical ();
        }
        if (lockDirection == CONST_LOCK_HORIZONTAL) {
          screenController.ScreenReleased ();
        }
      }
    } else {
      if (Input.GetMouseButtonUp (0)) {
        inputDetected = false;
        if (lockDirection == CONST_LOCK_VERTICAL) {
          screenController.ScreenReleasedVertical ();
        }
        if (lockDirection == CONST_LOCK_HORIZONTAL) {
          screenController.ScreenReleased ();
        }
        if (uiElementClicked) {
          buttonNeedsReenabling = true;
        }

        if (uiDisabled) {
          uiNeedsReenabling = true;
        }
      }
    }
  }

  void Update () {
    // The first Update caches the controller and canvas scale that Swipe depends on.
    if (runOnce) {
      screenController = GameObject.Find ("ScreenScroller").GetComponent<ScreenController> ();
      Rect myRect = GameObject.Find ("GameCanvas").GetComponent<RectTransform> ().rect;
      screenWidthScale = (Screen.width / myRect.width);
      screenHeightScale = (Screen.height / myRect.height);
      runOnce = false;
    }

    if (uiNeedsReenabling) {
      // Re-enabling waits for vertical speed under 0.05, then counts guiBuffer from 0 to 4 and
      // restores input on the fifth qualifying frame.
      if (Mathf.Abs(screenController.screenVerticalVelocity) < 0.05f) {
        if (guiBuffer > 3) {
          if (uiElementClicked != null) {
            // The Button is re-enabled only when a release flagged it.
            if (buttonNeedsReenabling)
                    {uiElementClicked.GetComponent<Button>().enabled = true;
                buttonNeedsReenabling = false;}

          }
          // eventsController is set here, since uiNeedsReenabling follows only a drag that
          // disabled UI after capturing it.
          eventsController.enabled = true;
          uiDisabled = false;
          uiNeedsReenabling = false;
          guiBuffer = 0;
        } else {
          guiBuffer++;
        }
      }
    }

    // While swiping is off, Swipe is skipped, so any gesture state stays as it was.
    if (canSwipe) {
      Swipe ();
    }
  }

  public void SetSwipeState (bool swipable) {
    canSwipe = swipable;
  }
  public void SetHorizontalSwipeState (bool swipable) {
    horizontalSwipeEnabled = swipable;
  }
}
