/*
 * Handles a shoot, pass, standing tackle or sliding tackle button pressed by pointer or by the z,
 * x, c and v keys, charging a power fill while held. Press and release only set flags; Update
 * turns them into a fill that grows over maxHoldTime, a shot direction from the drag, and a call
 * to the matching PitchInputHandler method on release. A tap followed by another press within the
 * waiting window is passed on as an ability use. pitchInput.buttonElementBeingDragged is set for
 * the length of a press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PitchHoldableButton : MonoBehaviour , IPointerUpHandler, IPointerDownHandler
{
    /// <summary>
    /// buttonType takes one of these values and selects the key, the arrow and the
    /// PitchInputHandler call.
    /// </summary>
    private const int BUTTON_SHOOT = 0;
    private const int BUTTON_PASS = 1;
    private const int BUTTON_STANDING_TACKLE = 2;
    private const int BUTTON_SLIDING_TACKLE = 3;

    private Image powerGauge;
    private Transform directionArrow;
    private PitchInputHandler pitchInput;
    private SeController seController;
    private PlayerDetailsCircleController playerCircle;
    private float holdDeadzone = 0.2f;
    /// <summary>
    /// Compared with the mouse distance in screen pixels, a drag at or below this leaves the shot
    /// straight.
    /// </summary>
    private float dragDeadzone = 5f;
    private float maxHoldTime = 1f;
    private float timeSinceHoldDetected;
    private float shootMaxAngle = 45f;
    private float timeDelay;
    private float waitTime;
    /// <summary>
    /// A release before this much hold time counts as a tap that may become a double tap.
    /// </summary>
    private float holdDelay = 0.01f;
    /*Quick tap wait time*/
    private float doubleTapDelay = 0.01f;
    private bool pressed;    
    private bool waiting;
    private bool wasWaiting;
    private bool held;
    private bool released;
    private Vector2 startMousePos;
    private Vector2 endMousePos;
    private float percentageFilled;
    private float angle;
    private float powerCircleOnPlayer;
    private int direction;
    public bool chargable = true;
    public int buttonType;    

    private void Start()
    {
        pitchInput = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
        if (chargable)
        {
            // The gauge is looked up only for chargable buttons, and ButtonReleased writes to it
            // only in that case.
            powerGauge = transform.FindChild("ForegroundGauge").GetComponent<Image>();
        }

        if(buttonType == BUTTON_SHOOT)
        {
            // Only the shoot button has an arrow, and only it runs ShotAngleLogic.
            directionArrow = transform.FindChild("Arrow");
        }
    }

    private void Update()
    {
        // Looked up every frame until PitchHolder exists, after which the stored reference is
        // reused.
        if(seController == null && GameObject.Find("PitchHolder") != null)
        {
            seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        }

        if(Input.GetKeyDown("z") && buttonType == BUTTON_PASS)
        {
            StartHoldingButton();
        }

        if(Input.GetKeyDown("x") && buttonType == BUTTON_SHOOT)
        {
            StartHoldingButton();
        }

        if (Input.GetKeyDown("c") && buttonType == BUTTON_STANDING_TACKLE)
        {
            StartHoldingButton();
        }

        if (Input.GetKeyDown("v") && buttonType == BUTTON_SLIDING_TACKLE)
        {
            StartHoldingButton();
        }

        if (Input.GetKeyUp("z") && buttonType == BUTTON_PASS)
        {
            StopHoldingButton();
        }

        if(Input.GetKeyUp("x") && buttonType == BUTTON_SHOOT)
        {
            StopHoldingButton();
        }

        if (Input.GetKeyUp("c") && buttonType == BUTTON_STANDING_TACKLE)
        {
            StopHoldingButton();
        }

        if (Input.GetKeyUp("v") && buttonType == BUTTON_SLIDING_TACKLE)
        {
            StopHoldingButton();
        }



        // Once the hold passes holdDelay, the fill charges, but while a double tap is pending it
        // charges only on chargable buttons. A pending tap is released at once so it fires as an
        // ability; otherwise the button releases itself after maxHoldTime.
        if (pressed)
        {
            waitTime += Time.deltaTime;

            if(waitTime >= holdDelay)
            {

                timeSinceHoldDetected += Time.deltaTime;

                if(!waiting || chargable)
                {
                    ButtonHeld();
                }

                if(buttonType == BUTTON_SHOOT)
                {
                    ShotAngleLogic();
                }

                if (waiting)
                {
                    StopHoldingButton();
                    waiting = false;
                }
                else if (timeSinceHoldDetected > maxHoldTime)
                {
                    StopHoldingButton();
                }
            }
        }

        // released stays true across frames until ButtonReleased clears it, so a short tap keeps
        // adding to timeDelay each frame and fires as a normal release once doubleTapDelay is
        // exceeded, unless a second press arrives first.
        if (released)
        {
            /*To avoid jumping we need to use wasWaiting otherwise waiting will be false since it's already been released*/
            if (wasWaiting)
            {
                ButtonReleased(true);
                waiting = false;
                wasWaiting = false;
            }
            else if (waitTime < holdDelay)
            {
                timeDelay += Time.deltaTime;
                waiting = true;
                if (timeDelay > doubleTapDelay)
                {
                    ButtonReleased(false);
                    waiting = false;
                }
            }
            else
            {
                ButtonReleased(false);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        StartHoldingButton();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopHoldingButton();
    }

    /// <summary>
    /// Resets all timers and the fill; a press arriving while a tap is still waiting sets
    /// wasWaiting, so the next release counts as an ability use.
    /// </summary>
    public void StartHoldingButton()
    {
        pressed = true;
        released = false;
        if (waiting)
        {
            wasWaiting = true;
        }
        percentageFilled = 0;
        timeDelay = 0;
        timeSinceHoldDetected = 0;
        waitTime = 0;
        pitchInput.buttonElementBeingDragged = true;
        startMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    /// <summary>
    /// Returns early when not pressed, so a key-up and a pointer-up for the same press release only
    /// once.
    /// </summary>
    public void StopHoldingButton()
    {
        if (!pressed)
        {
            return;
        }
        pressed = false;
        released = true;

        if (pitchInput.buttonElementBeingDragged)
        {
            pitchInput.buttonElementBeingDragged = false;
            endMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
    }

    /// <summary>
    /// Fill is the held time over maxHoldTime, capped at 1, e.g. 0.5 s of a 1 s maximum gives 0.5.
    /// Team ID is 0 at home and 1 away, and the player circle is fetched only when the player on
    /// the ball is above 0.
    /// </summary>
    public void ButtonHeld()
    {
        percentageFilled = (timeSinceHoldDetected / maxHoldTime);

        if (percentageFilled > 1)
        {
            percentageFilled = 1;
        }

        if (powerGauge != null)
        {
            powerGauge.fillAmount = percentageFilled;
        }

        if (seController != null)
        {
            int teamID = 0;
            if (!seController.IsHome)
            {
                teamID = 1;
            }

            int playerOnBall = seController.GetPlayerOnBall();
            if (playerOnBall > 0)
            {
                playerCircle = seController.GetDetailsController(playerOnBall, teamID);
 
            }
        }
    }

    /// <summary>
    /// Angle is atan2 of start minus current position, plus 90°, then snapped to ±45°. A 10 px drag
    /// left gives 0° + 90° = 90°, so +45°; a drag up and to the right gives a value at or below 0,
    /// so -45°.
    /// </summary>
    public void ShotAngleLogic()
    {
        Vector2 currentMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        float mouseDelta = Vector2.Distance(startMousePos, currentMousePos);
        if (mouseDelta > dragDeadzone)
        {
            angle = Mathf.Atan2(startMousePos.y - currentMousePos.y, startMousePos.x - currentMousePos.x);
            angle *= Mathf.Rad2Deg;
            angle += 90;
            if (angle > 0)
            {
                angle = shootMaxAngle;
            }
            else
            {
                angle = -shootMaxAngle;
            }
            Vector3 directionEuler = directionArrow.localEulerAngles;
            directionEuler.z = angle;
            directionArrow.localEulerAngles = directionEuler;
        }
        else
        {
            angle = 0;
        }
    }

    /// <summary>
    /// Direction 0 is straight, 1 a positive angle and 2 a negative one; ability is 1 only for a
    /// double tap.
    /// </summary>
    public void ButtonReleased(bool useAbility)
    {
        int ability = 0;
        if (useAbility)
        {
            ability = 1;
        }
        switch (buttonType)
        {
            case BUTTON_SHOOT:
                if (angle == 0)
                {
                    direction = 0;
                }
                if (angle > 0)
                {
                    direction = 1;
                }
                if (angle < 0)
                {
                    direction = 2;
                }
                pitchInput.ShootButtonLogic(percentageFilled, direction, ability);
                break;

            case BUTTON_PASS:
                pitchInput.PassButtonLogic(percentageFilled, ability);
                break;
            case BUTTON_STANDING_TACKLE:
                pitchInput.StandingTackleButtonLogic(ability);
                break;
            case BUTTON_SLIDING_TACKLE:
                pitchInput.TackleButtonLogic(ability);
                break;
        }
        // percentageFilled is reset before SetPowerBarFill, so the player's power bar is set to 0.
        if (chargable)
        {
            percentageFilled = 0;
            powerGauge.fillAmount = 0;

            if (seController != null)
            {
                int teamID = 0;
                if (!seController.IsHome)
                {
                    teamID = 1;
                }

                int playerOnBall = seController.GetPlayerOnBall();
                if (playerOnBall > 0)
                {
                    playerCircle = seController.GetDetailsController(playerOnBall, teamID);
                    playerCircle.SetPowerBarFill(percentageFilled);
                }
            }
        }

        // Clearing this stops Update from running the release branch again.
        released = false;

    }
}
