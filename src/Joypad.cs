using UnityEngine;
using Rewired;
using UnityEngine.UI;

/// <summary>
/// Holds the five input slots and forwards the single-button properties to whichever slot
/// currentJoypad selects. Slot 0 drives the on-screen visuals, and the last slot is the CPU.
/// </summary>
public class Joypad : MonoBehaviour
{
    /// <summary>
    /// Every entry is filled in Awake, so none is null after that. The last index is reserved for
    /// the CPU slot.
    /// </summary>
    public JoypadData[] data = new JoypadData[5]; 

	public const int PUSH_START = 1;
	public const int PUSH_END = -1;

	public Canvas canvas; //reference to the canvas the joypad images are drawn in
	public GameObject joyBack; //joystick back
	public GameObject joyFront; //joystick front
	public GameObject button1go;
	public GameObject button2go;
    public GameObject joyBackR;
    public GameObject joyBackRButton3;
    public GameObject joyFrontR;
	public bool hasTouch;
	public bool showControls; //controls if the joypad is shown
	public bool showControlsRight; //controls if the joypad right (left not controllable), between other things
	public bool showButton3; //controls if the 3rd button for jump back while in trick is shown
	public bool ignoreInput = false; //used if you don't want to process the inputs
	public Image imageUp; //for tutorial
	public Image imageUpRight;
	public Image imageRight;
	public Image imageDownRight;
	public Image imageDown;
	public Image imageDownLeft;
	public Image imageLeft;
	public Image imageUpLeft;

    public void UpdateControls()
    {
        if(Game.playbackModeActive)
        {
            showControls = false;
        }
        else
        {
            // When playback is off, this writes hasTouch from the stored "ShowControls" setting
            // rather than showControls, falling back to the engine's touch flag.
            hasTouch = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ShowControls", GameEngineSingleton<GameEngineInput>.Instance.hasTouch);
        }
        
        showControlsRight = true;
    }

    /// <summary>
    /// This indexes data, so it must stay between 0 and data.Length - 1, or every property below
    /// will throw.
    /// </summary>
    public int currentJoypad = 0;

    public int button1
    {
        get
        {
            return data[currentJoypad].button1;
        }
        set
        {
            data[currentJoypad].button1 = value;
        }
    }

    public int button2
    {
        get
        {
            return data[currentJoypad].button2;
        }
        set
        {
            data[currentJoypad].button2 = value;
        }
    }

    public int button3
    {
        get
        {
            return data[currentJoypad].button3;
        }
        set
        {
            data[currentJoypad].button3 = value;
        }
    }

    public Vector2 joyL
    {
        get
        {
            return data[currentJoypad].joyL;
        }
        set
        {
            data[currentJoypad].joyL = value;
        }
    }

    public Vector2 joyR
    {
        get
        {
            return data[currentJoypad].joyR;
        }
        set
        {
            data[currentJoypad].joyR = value;
        }
    }

    public float buttonPressTime
    {
        get
        {
            return data[currentJoypad].buttonPressTime;
        }
        set
        {
            data[currentJoypad].buttonPressTime = value;
        }
    }

    public int lastButtonPushed
    {
        get
        {
            return data[currentJoypad].lastButtonPushed;
        }
    }

    public float lastButtonPressTime
    {
        get
        {
            return data[currentJoypad].lastButtonPressTime;
        }
    }

    public float timeSinceLastButtonPushed
    {
        get
        {
            return data[currentJoypad].timeSinceLastButtonPushed;
        }
    }

    public bool trickWithJoypad
    {
        get
        {
            return data[currentJoypad].trickWithJoypad;
        }
    }

	void Awake()
    {
		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		for (int index = 0; index < data.Length; index++)
        {
            data[index] = new JoypadData();
            // The slot index doubles as the Rewired player id, so slot n reads player n's axes and
            // buttons.
            data[index].indexPlayer = index;
            data[index].Reset();
        }

        // Only slot 0 owns the UI, so only it moves the on-screen stick images and reads touches.
        data[0].joypadVisuals = this;

        // This must run after the loop, because the loop assigns the index and would overwrite it.
        // With -1, UpdateData skips all device reads for this slot.
        data[data.Length - 1].indexPlayer = -1; //CPU player doesn't get any input from rewired system

		Reset();

        UpdateControls();
	}
		
	void Update()
    {
    	// Only slot 0 and the CPU slot are advanced each frame. The middle slots keep whatever
    	// values were last written into them.
    	data[0].UpdateData();
    	data[data.Length - 1].UpdateData();
    }

	public void Reset()
    {
        data[currentJoypad].Reset();
        ignoreInput = false;
	}

	public void ButtonReset(int button, bool allJoypads = false)
    {
        if (!allJoypads)
        {
            data[currentJoypad].ButtonReset(button);
        }
        else
        {
            // Despite the name, this clears only slot 0, not every slot.
            data[0].ButtonReset(button);
        }
	}

	public bool ButtonPush(int button, bool anyJoypad = false) //called every update to verify the button on a specific frame, 1 up 2 down -1
	{
		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
        
        if (!anyJoypad)
        {
            return data[currentJoypad].ButtonPush(button);
        }
        else
        {
            // With anyJoypad set, this checks only slot 0.
            if (data[0].ButtonPush(button))
            {
                return true;
            }
        }
		
		return false;
	}

	public bool ButtonPushAfterStart(int button)
    {
        return data[currentJoypad].ButtonPushAfterStart(button);
	}

	public bool ButtonPushStart(int button)//called every update to verify the button on a specific frame, 1 up 2 down -1
	{
        return data[currentJoypad].ButtonPushStart(button);
	}

	public bool ButtonPushEnd(int button)//called every update to verify the button on a specific frame, 1 up 2 down -1
	{
        return data[currentJoypad].ButtonPushEnd(button);
	}
}
