/*
 * Holds one player's input state, three button counters and two stick vectors, and advances it
 * once per frame in UpdateData from gamepad axes and buttons read through GameEngineInput and,
 * when a Joypad is attached as joypadVisuals, from on-screen touch sticks. Joypad keeps five of
 * these, calls UpdateData each frame on the first and the last, and forwards its button queries to
 * the entry at currentJoypad. Each button counter is 0 when idle, 1 on the update a press starts,
 * then 2, 3 and up while held; a release sets -1, and the following updates step it to -2, -3, -4
 * and then 0. The query methods only read these counters, so a query made before UpdateData in a
 * frame sees the previous frame's values.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;

public class JoypadData
{
    public int button1 = 0;
    public int button2 = 0;
    public int button3 = 0;
    public Vector2 joyL;
    public Vector2 joyR;
    public float buttonPressTime = 0f;
    /// <summary>
    /// Passed as the player argument to every GetAxis and GetButton call; at -1 UpdateData returns
    /// before any of them, so only the button counters keep ageing.
    /// </summary>
    public int indexPlayer; //-1 invalidated, otherwise rewired player

    /// <summary>
    /// Shared by all three buttons: a gamepad press of any of them sets it true and a touch in the
    /// right half sets it false, and this decides whether a gamepad release may end button3.
    /// </summary>
    public bool pushStartWithJoypad = false;
    /// <summary>
    /// These stay true while the matching stick read nonzero on the last update, so its block in
    /// UpdateData runs one more time after the axes fall to rest, zeroing the vector and recentring
    /// the knob.
    /// </summary>
    public bool runWithJoypad = false;
    public bool trickWithJoypad = false;
	public Joypad joypadVisuals = null;

    /// <summary>
    /// Written only on the update a counter equals PUSH_END exactly: which button ended (1 to 3),
    /// how long it was held, and the time since, which resets to 0 there.
    /// </summary>
    public int lastButtonPushed = 0;
    public float lastButtonPressTime = 0;
    public float timeSinceLastButtonPushed = 0;

    /// <summary>
    /// The finger holding each stick, -1 while none does.
    /// </summary>
    int fingerIdLeft = -1;
    int fingerIdRight = -1;

    /// <summary>
    /// Leaves the finger ids, the run and trick flags and pushStartWithJoypad as they are, so a
    /// finger still on the screen keeps its stick.
    /// </summary>
    public void Reset()
    {
        button1 = button2 = button3 = 0;
        joyL.Set(0f, 0f);
        joyR.Set(0f, 0f);
        buttonPressTime = 0f;

        lastButtonPushed = 0;
        lastButtonPressTime = 0f;
        timeSinceLastButtonPushed = 0f;
    }

    public void UpdateData()
    {
        GameEngineInput gameEngineInput = GameEngineSingleton<GameEngineInput>.Instance;

        // The left stick is shown only for touch with no controller connected; joyBackR needs
        // showButton3 false and joyBackRButton3 needs it true, so the two are never active
        // together.
        if (joypadVisuals != null)
        {
            joypadVisuals.joyBack.SetActive(joypadVisuals.showControls && joypadVisuals.hasTouch && !GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected());

            joypadVisuals.joyBackR.SetActive(joypadVisuals.showControls && !joypadVisuals.showButton3 && joypadVisuals.showControlsRight);
            joypadVisuals.joyBackRButton3.SetActive(joypadVisuals.showControls && joypadVisuals.showButton3 && joypadVisuals.showControlsRight && joypadVisuals.hasTouch && !GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected());

            // Returning here also skips the counter ageing below, so every button keeps its value
            // while ignoreInput is set, including one at PUSH_END.
            if (joypadVisuals.ignoreInput)
            {
                return;
            }
        }

		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;

        // Ended buttons age first, -1 to -2, -3, -4 and then 0, so ButtonPushEnd sees a release
        // over four updates before the counter is back at 0 and a new press can start.
        if (button1 <= Joypad.PUSH_END)
        {
            ButtonResetInternal(1);
        }

        if (button2 <= Joypad.PUSH_END)
        {
            ButtonResetInternal(2);
        }

        if (button3 <= Joypad.PUSH_END)
        {
            ButtonResetInternal(3);
        }

        // Held counters count up, so the value 1 lasts only until the next update; buttonPressTime
        // gains one deltaTime per held button, so two buttons held together add it twice.
        if (button1 >= Joypad.PUSH_START)
        {
            button1 += 1;
            buttonPressTime += Game.deltaTime;
        }

        if (button2 >= Joypad.PUSH_START)
        {
            button2 += 1;
            buttonPressTime += Game.deltaTime;
        }

        if (button3 >= Joypad.PUSH_START)
        {
            button3 += 1;
            buttonPressTime += Game.deltaTime;
        }

        // Beyond this point only input is read, so the CPU entry's counters age and count up but
        // are never started or ended here.
        if (indexPlayer == -1) //CPU player doesn't get any input from controls
        {
            return;
        }

        // Touch is read only for the entry that has joypadVisuals, which Joypad.Awake sets on
        // entry 0.
        if (joypadVisuals != null)
        {
			bool mouseEnabled = false;
            bool touchEnabled = false;

			touchEnabled = true;

            if (mouseEnabled)
            {
                if (gameEngineInput.GetMouseButtonDown(0) || gameEngineInput.GetMouseButtonUp(0) || gameEngineInput.GetMouseButton(0))
                {
                    TouchPhase touchPhase = TouchPhase.Moved;
                    if (gameEngineInput.GetMouseButtonDown(0))
                    {
                        touchPhase = TouchPhase.Began;
                    }
                    
                    if (gameEngineInput.GetMouseButtonUp(0))
                    {
                        touchPhase = TouchPhase.Ended;
                    }

                    HandleTouchInput(gameEngineInput.mousePosition, touchPhase, -1);
                }
            }

            if (touchEnabled)
            {
                foreach (Touch touch in gameEngineInput.touches)
                {
                    HandleTouchInput(touch.position, touch.phase, touch.fingerId);
                }
            }
        }

        // The stick is read when either axis passes 0.01 or it was active on the last update; each
        // axis under 0.2 is then zeroed on its own, e.g. (0.15, 0.8) becomes (0, 0.8). When the
        // block is skipped joyL keeps whatever the touch stick wrote.
        if (Mathf.Abs(gameEngineInput.GetAxis("Move Horizontal", indexPlayer)) > 0.01f || Mathf.Abs(gameEngineInput.GetAxis("Move Vertical", indexPlayer)) > 0.01f || runWithJoypad)
        {
            joyL.x = gameEngineInput.GetAxis("Move Horizontal", indexPlayer);
            joyL.y = gameEngineInput.GetAxis("Move Vertical", indexPlayer);


            if (Mathf.Abs(joyL.x) < 0.2)
            {
                joyL.x = 0;
            }

            if (Mathf.Abs(joyL.y) < 0.2)
            {
                joyL.y = 0;
            }


            if (Global.global.game.ignoreControls)
            {
                joyL = Vector2.zero;
            }

            runWithJoypad = joyL.x != 0f || !(joyL.y == 0f);

            if (joypadVisuals != null)
            {
                RectTransform rk = joypadVisuals.joyBack.GetComponent<RectTransform>();
                // r is half the back's width scaled to screen pixels, and dividing by scaleFactor
                // again puts the knob at 90% of the half-width in canvas units: width 200 and
                // scale 2 give r 200, and a full-right stick puts the knob at x 90.
                float r = rk.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
                joypadVisuals.joyFront.GetComponent<RectTransform>().localPosition = new Vector3(joyL.x * r * 0.9f / joypadVisuals.canvas.scaleFactor, joyL.y * r * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
            }
        }

        // Same reading, dead zone and knob placement as the left stick, from the trick axes into
        // joyR and joyFrontR.
        if (Mathf.Abs(gameEngineInput.GetAxis("Trick Horizontal", indexPlayer)) > 0.01f || Mathf.Abs(gameEngineInput.GetAxis("Trick Vertical", indexPlayer)) > 0.01f || trickWithJoypad)
        {
            joyR.x = gameEngineInput.GetAxis("Trick Horizontal", indexPlayer);
            joyR.y = gameEngineInput.GetAxis("Trick Vertical", indexPlayer);
            
            if (Mathf.Abs(joyR.x) < 0.2)
            {
                joyR.x = 0;
            }

            if (Mathf.Abs(joyR.y) < 0.2)
            {
                joyR.y = 0;
            }

            if (Global.global.game.ignoreControls)
            {
                joyR = Vector2.zero;
            }

            trickWithJoypad = joyR.x != 0f || !(joyR.y == 0f);

            if (joypadVisuals != null)
            {
                RectTransform rk = joypadVisuals.joyBackR.GetComponent<RectTransform>();
                float r = rk.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
                joypadVisuals.joyFrontR.GetComponent<RectTransform>().localPosition = new Vector3(joyR.x * r * 0.9f / joypadVisuals.canvas.scaleFactor, joyR.y * r * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
            }
        }

        // GetButton gives the held state and GetButtonDown only the first frame of a press; a
        // start needs the counter at 0, so a press whose first frame falls in the -1 to -4 tail is
        // not counted even if held.
        bool button1Push = gameEngineInput.GetButton("Pass", indexPlayer);
        bool button1PushStart = gameEngineInput.GetButtonDown("Pass", indexPlayer);

        // Buttons 1 and 2 are pressed only on the gamepad, so its release ends them. A release
        // ends button3 only if its press began on the gamepad: a touch-started button3 sets
        // pushStartWithJoypad false, so the gamepad cannot end it.
        if (!button1Push && button1 > 0)
        {
            button1 = Joypad.PUSH_END;
        }
        else if (button1PushStart && button1 == 0)
        {
            button1 = Joypad.PUSH_START;
            pushStartWithJoypad = true;
        }


        bool button2Push = gameEngineInput.GetButton("Shoot", indexPlayer);
        bool button2PushStart = gameEngineInput.GetButtonDown("Shoot", indexPlayer);

        if (!button2Push && button2 > 0)
        {
            button2 = Joypad.PUSH_END;
        }
        else if (button2PushStart && button2 == 0)
        {
            button2 = Joypad.PUSH_START;
            pushStartWithJoypad = true;
        }

        bool button3Push = false;
        bool button3PushStart = false;
        // Button 3 comes from pushing the trick stick down past -0.1; push and start share one
        // value, so holding the stick down starts button3 again as soon as its counter returns to
        // 0.
        bool trickJoypadRequestsForce = gameEngineInput.GetAxis("Trick Vertical", indexPlayer) < -0.1f;

        button3Push = trickJoypadRequestsForce;
        button3PushStart = trickJoypadRequestsForce;


        if (!button3Push && button3 > 0 && pushStartWithJoypad)
        {
            button3 = Joypad.PUSH_END;
        }
        else if (button3PushStart && button3 == 0)
        {
            button3 = Joypad.PUSH_START;
            pushStartWithJoypad = true;
        }

        // Clearing button3 after the release checks drops any start or end from this update, so no
        // button-3 release is recorded while controls are ignored.
        if (Global.global.game.ignoreControls)
        {
            button3 = 0;
        }

        // Hold time restarts whenever any button starts, so it measures from the newest press.
        if (button1 == Joypad.PUSH_START || button2 == Joypad.PUSH_START || button3 == Joypad.PUSH_START)
            buttonPressTime = 0f;

        timeSinceLastButtonPushed += Game.deltaTime;

        // Only the exact PUSH_END value records a release, so each release is logged once; if
        // several buttons end on the same update, button1 wins over 2 and 2 over 3.
        if (button1 == Joypad.PUSH_END)
        {
            lastButtonPushed = 1;
            lastButtonPressTime = buttonPressTime;
            timeSinceLastButtonPushed = 0;
        }
        else if (button2 == Joypad.PUSH_END)
        {
            lastButtonPushed = 2;
            lastButtonPressTime = buttonPressTime;
            timeSinceLastButtonPushed = 0;
        }
        else if (button3 == Joypad.PUSH_END)
        {
            lastButtonPushed = 3;
            lastButtonPressTime = buttonPressTime;
            timeSinceLastButtonPushed = 0;
        }
    }

    /// <summary>
    /// Builds a Rect from the element's bottom-left (corner 0) and top-right (corner 2) world
    /// corners, giving their position and size.
    /// </summary>
    public Rect GetScreenCoordinates(RectTransform uiElement)
    {
        var worldCorners = new Vector3[4];
        uiElement.GetWorldCorners(worldCorners);
        var result = new Rect(
                      worldCorners[0].x,
                      worldCorners[0].y,
                      worldCorners[2].x - worldCorners[0].x,
                      worldCorners[2].y - worldCorners[0].y);
        return result;
    }

    /// <summary>
    /// Routes one touch to the left or right stick by screen half and finger id, writes joyL or
    /// joyR with length at most 1 and moves the knob; a right-half touch also starts and ends
    /// button3. A fingerId of -1 is never stored, so such input holds no stick by id.
    /// </summary>
    private void HandleTouchInput(Vector2 touchPos, TouchPhase touchPhase, int fingerId)
    {
        // A finger that only one stick holds stays that stick's when it slides into the other half
        // (a touch that begins is a new finger).
        bool held = fingerId != -1 && touchPhase != TouchPhase.Began;
        bool leftOnlyFinger = held && fingerId == fingerIdLeft && fingerId != fingerIdRight;
        bool rightOnlyFinger = held && fingerId == fingerIdRight && fingerId != fingerIdLeft;

        // The left area is the left half of the screen up to 85% of its height, e.g. x 0 to 960
        // and y 0 to 918 on 1920 by 1080. The block also runs when the left stick's own finger
        // lifts anywhere, and any touch ending inside the area recentres the stick, even another
        // finger's.
        if ((GameEngineMath.DoesLeftBottomRectContainPoint(new Rect(0f, 0f, Screen.width * 0.5f, Screen.height * 0.85f), touchPos) && !rightOnlyFinger) || ((touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled) && fingerId != -1 && fingerId == fingerIdLeft))
        {
            RectTransform rk = joypadVisuals.joyBack.GetComponent<RectTransform>();
            float r = rk.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
            if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled)
            {
                joyL.Set(0f, 0f);
                fingerIdLeft = -1;
            }
            else
            {
                // The offset from the back's centre becomes the stick value: under 10 times
                // scaleFactor it is zero, inside r it scales linearly, beyond r it is normalised
                // to length 1. With r 200, a touch 100 to the right gives (0.5, 0) and one 300 to
                // the right gives (1, 0).
                Vector3 center = rk.TransformPoint(0f, 0f, 0f);

                joyL = touchPos - (Vector2)center;

                float mag = joyL.magnitude;

                if (mag < 10f * joypadVisuals.canvas.scaleFactor)
                {
                    joyL.Set(0f, 0f);
                }
                else if (mag < r)
                {
                    joyL.Set(joyL.x / r, joyL.y / r);
                }
                else
                {
                    joyL.Set(joyL.x / mag, joyL.y / mag);
                }

                // Storing the finger is what lets it keep steering this stick after sliding across
                // the middle.
                if (fingerId != -1)
                {
                    fingerIdLeft = fingerId;
                }
            }

            if (Global.global.game.ignoreControls)
            {
                joyL = Vector2.zero;
            }

            joypadVisuals.joyFront.GetComponent<RectTransform>().localPosition = new Vector3(joyL.x * r * 0.9f / joypadVisuals.canvas.scaleFactor, joyL.y * r * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
        }

        // Mirror of the left branch for the right half, driving joyR and joyFrontR.
        if ((GameEngineMath.DoesLeftBottomRectContainPoint(new Rect(Screen.width * 0.5f, 0f, Screen.width * 0.5f, Screen.height * 0.85f), touchPos) && !leftOnlyFinger) || ((touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled) && fingerId != -1 && fingerId == fingerIdRight))
        {   
            RectTransform rk = joypadVisuals.joyBackR.GetComponent<RectTransform>();
            float r = rk.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
            if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled)
            {
                joyR.Set(0f, 0f);
                fingerIdRight = -1;
            }
            else
            {
                Vector3 center = rk.TransformPoint(0f, 0f, 0f);

                joyR = touchPos - (Vector2)center;

                float mag = joyR.magnitude;

                if (mag < 10f * joypadVisuals.canvas.scaleFactor)
                {
                    joyR.Set(0f, 0f);
                }
                else if (mag < r)
                {
                    joyR.Set(joyR.x / r, joyR.y / r);
                }
                else
                {
                    joyR.Set(joyR.x / mag, joyR.y / mag);
                }

                if (fingerId != -1)
                {
                    fingerIdRight = fingerId;
                }
            }

            if (Global.global.game.ignoreControls)
            {
                joyR = Vector2.zero;
            }

            joypadVisuals.joyFrontR.GetComponent<RectTransform>().localPosition = new Vector3(joyR.x * r * 0.9f / joypadVisuals.canvas.scaleFactor, joyR.y * r * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);

            // A new touch here starts button3 even while its counter is held or in its tail,
            // overwriting it; the lift sets PUSH_END directly, with no hold check.
            if (touchPhase == TouchPhase.Began)
            {
                button3 = Joypad.PUSH_START;
                pushStartWithJoypad = false;
            }
            else if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled)
            {
                button3 = Joypad.PUSH_END;
            }

            if (Global.global.game.ignoreControls)
            {
                button3 = 0;
            }
        }
    }

    /// <summary>
    /// Steps an ended counter one further below PUSH_END and returns it to 0 once it is under -3;
    /// UpdateData calls it only for counters at or below -1.
    /// </summary>
    private void ButtonResetInternal(int button)
    {
        if (button == 1)
        {
            button1 = (button1 < - 3)? 0: button1 - 1;
        }
        else if (button == 2)
        {
            button2 = (button2 < -3) ? 0 : button2 - 1;
        }
        else if (button == 3)
        {
            button3 = (button3 < -3) ? 0 : button3 - 1;
        }
    }

    /// <summary>
    /// Button 0 clears all three counters; any value clears the release record, so ButtonPushEnd
    /// returns false until a later release with a nonzero hold time.
    /// </summary>
    public void ButtonReset(int button)
    {
        if ((button == 1) || button == 0)
        {
            button1 = 0;
        }

        if ((button == 2) || button == 0)
        {
            button2 = 0;
        }

        if ((button == 3) || button == 0)
        {
            button3 = 0;
        }

        lastButtonPushed = 0;
        lastButtonPressTime = 0f;
        timeSinceLastButtonPushed = 0f;
    }

    /// <summary>
    /// A button value other than 1 to 3 asks about all three at once; ButtonPushAfterStart,
    /// ButtonPushStart and ButtonPushEnd follow the same rule.
    /// </summary>
    public bool ButtonPush(int button)
    {
        if (button == 1)
        {
            return (button1 >= Joypad.PUSH_START) ? true : false;
        }
        else if (button == 2)
        {
            return (button2 >= Joypad.PUSH_START) ? true : false;
        }
        else if (button == 3)
        {
            return (button3 >= Joypad.PUSH_START) ? true : false;
        }
        else
        {
            return (button1 >= Joypad.PUSH_START || button2 >= Joypad.PUSH_START || button3 >= Joypad.PUSH_START) ? true : false;
        }
    }

    /// <summary>
    /// Strictly above PUSH_START, so this is true from the second update of a hold onward and never
    /// on the update the press starts.
    /// </summary>
    public bool ButtonPushAfterStart(int button)
    {
        if (button == 1)
        {
            return (button1 > Joypad.PUSH_START) ? true : false;
        }
        else if (button == 2)
        {
            return (button2 > Joypad.PUSH_START) ? true : false;
        }
        else if (button == 3)
        {
            return (button3 > Joypad.PUSH_START) ? true : false;
        }
        else
        {
            return (button1 > Joypad.PUSH_START || button2 > Joypad.PUSH_START || button3 > Joypad.PUSH_START) ? true : false;
        }
    }

    /// <summary>
    /// True only while the counter equals 1, from the update that starts the press until the next
    /// one.
    /// </summary>
    public bool ButtonPushStart(int button)
    {
        if (button == 1)
        {
            return (button1 == Joypad.PUSH_START) ? true : false;
        }
        else if (button == 2)
        {
            return (button2 == Joypad.PUSH_START) ? true : false;
        }
        else if (button == 3)
        {
            return (button3 == Joypad.PUSH_START) ? true : false;
        }
        else
        {
            return (button1 == Joypad.PUSH_START || button2 == Joypad.PUSH_START || button3 == Joypad.PUSH_START) ? true : false;
        }
    }

    public bool ButtonPushEnd(int button)
    {
        // The guard reads lastButtonPressTime, which belongs to the latest release of any button,
        // not necessarily the one asked about; after ButtonReset it is 0 and every end reads
        // false.
        if (lastButtonPressTime == 0)
        {
            return false;
        }

        if (button == 1)
        {
            return (button1 <= Joypad.PUSH_END) ? true : false;
        }
        else if (button == 2)
        {
            return (button2 <= Joypad.PUSH_END) ? true : false;
        }
        else if (button == 3)
        {
            return (button3 <= Joypad.PUSH_END) ? true : false;
        }
        else
        {
            return (button1 <= Joypad.PUSH_END || button2 <= Joypad.PUSH_END || button3 <= Joypad.PUSH_END) ? true : false;
        }
    }
}
