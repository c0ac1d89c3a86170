/*
 * Gathers per-frame flight and button input from the touch, HID, Xbox and keyboard handlers into
 * one shared PlayerControlState that other code reads through the static inputhandler instance.
 * Each Update clears the state, folds in every enabled source by taking the larger axis value and
 * OR-ing buttons, squares both pitch axes, and then lets an active tutorial AI manoeuvre override
 * the result. After that it tracks how long the controls have been idle and, if enabled, turns
 * confirm and back presses into single-frame navigation events for tutorial pages.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour
{

    /// <summary>
    /// Static instance set in Awake; if more than one InputHandler exists, the last one to run
    /// Awake is the one stored here.
    /// </summary>
    public static InputHandler inputhandler;
    /// <summary>
    /// Seconds of unscaled time with every control at rest while the control GUI is shown, capped
    /// at 3; any input sets it back to 0.
    /// </summary>
    public float controlIdle = 0f;
    /// <summary>
    /// Screen density read once in Start, from the "input.dpi" preference or else from the device.
    /// </summary>
    public static float dpi;

    [System.Serializable]   // mark structs as serializable
    public struct PlayerControlState        // struct tend to be safer than class
    {
        public float leftAileron;
        public float leftAileron_;      //alternative control, usually for keyboard or additional input
        public float rightAileron;
        public float rightAileron_;
        public float leftAirbrake;
        public float leftAirbrake2;       //alternative control, usually for keyboard or additional input
        public float rightAirbrake;
        public float rightAirbrake2;     //alternative control, usually for keyboard or additional input
        public float pitch;
        public float pitch_;        //alternative control, for X6
        public float yaw;
        public float yaw_;          //alternative control, for X6
        public float roll;
        public float roll_;         //alternative control, for X6
        public float brake;
        public float tuckLeft;
        public float tuckRight;
        public bool start;
        public bool back;
        public bool north;        // FireButton1 on Joystick
        public bool south;        // FireButton2 on Joystick
        public bool east;        // FireButton3 on Joystick
        public bool west;        // FireButton4 on Joystick
        public bool confirm;
        public bool cancel;     //cancel (aka back)

        /// <summary>
        /// ValueType.Equals compares the struct field by field, so two states are equal only when
        /// every axis and button matches.
        /// </summary>
        public static bool operator ==(InputHandler.PlayerControlState pcs1, InputHandler.PlayerControlState pcs2)
        {
            return (pcs1.Equals(pcs2));
        }
        public static bool operator !=(InputHandler.PlayerControlState pcs1, InputHandler.PlayerControlState pcs2)
        {
            return (!pcs1.Equals(pcs2));
        }
    }

    /// <summary>
    /// The merged result that Update rebuilds each frame.
    /// </summary>
    public PlayerControlState playercontrolstate;

    /// <summary>
    /// _START and _END sit at both ends as bounds around the real parameters and have no matching
    /// field.
    /// </summary>
    public enum PlayerControlParameter  // bleh - should've used an indexed array! Or a dictionary!
    {
        _START,
        leftAileron,
        leftAileron_,
        rightAileron,
        rightAileron_, 
        leftAirbrake,
        rightAirbrake,
        leftAirbrake2,
        rightAirbrake2,
        pitch,
        pitch_,
        yaw,
        yaw_,
        roll,
        roll_,
        brake,
        tuckLeft,
        tuckRight,
        start,
        back,
        north,
        south,
        east,
        west,
        confirm,
        cancel,
        _END,
    }
    public PlayerControlParameter playerControlParameter;

    /// <summary>
    /// Bool buttons come back as 1 when pressed and 0 when not; _START, _END and any other value
    /// fall through to the final else and return 0.
    /// </summary>
    public float getPlayerControlValue(PlayerControlParameter pcp)
    {
        if(pcp == PlayerControlParameter.leftAileron) { return playercontrolstate.leftAileron; }
        else if(pcp == PlayerControlParameter.leftAileron_) { return playercontrolstate.leftAileron_; }
        else if(pcp == PlayerControlParameter.leftAirbrake) { return playercontrolstate.leftAirbrake; }
        else if(pcp == PlayerControlParameter.leftAirbrake2) { return playercontrolstate.leftAirbrake2; }
        else if(pcp == PlayerControlParameter.rightAileron) { return playercontrolstate.rightAileron; }
        else if(pcp == PlayerControlParameter.rightAileron_) { return playercontrolstate.rightAileron_; }
        else if(pcp == PlayerControlParameter.rightAirbrake) { return playercontrolstate.rightAirbrake; }
        else if(pcp == PlayerControlParameter.rightAirbrake2) { return playercontrolstate.rightAirbrake2; }
        else if(pcp == PlayerControlParameter.pitch) { return playercontrolstate.pitch; }
        else if(pcp == PlayerControlParameter.pitch_) { return playercontrolstate.pitch_; }
        else if(pcp == PlayerControlParameter.yaw) { return playercontrolstate.yaw; }
        else if(pcp == PlayerControlParameter.yaw_) { return playercontrolstate.yaw_; }
        else if(pcp == PlayerControlParameter.roll) { return playercontrolstate.roll; }
        else if(pcp == PlayerControlParameter.roll_) { return playercontrolstate.roll_; }
        else if(pcp == PlayerControlParameter.brake) { return playercontrolstate.brake; }
        else if(pcp == PlayerControlParameter.tuckLeft) { return playercontrolstate.tuckLeft; }
        else if(pcp == PlayerControlParameter.tuckRight) { return playercontrolstate.tuckRight; }
        else if(pcp == PlayerControlParameter.start) { return (playercontrolstate.start == true) ? 1.0f : 0.0f; }
        else if(pcp == PlayerControlParameter.back) { return (playercontrolstate.back == true) ? 1.0f : 0.0f; }
        else if(pcp == PlayerControlParameter.cancel) { return (playercontrolstate.cancel == true) ? 1.0f : 0.0f; }
        else if(pcp == PlayerControlParameter.confirm) { return (playercontrolstate.confirm == true) ? 1.0f : 0.0f; }
        else if(pcp == PlayerControlParameter.east) { return (playercontrolstate.east == true) ? 1.0f : 0.0f; }
        else if(pcp == PlayerControlParameter.south) { return (playercontrolstate.south == true) ? 1.0f : 0.0f; }
        else if(pcp == PlayerControlParameter.west) { return (playercontrolstate.west == true) ? 1.0f : 0.0f; }
        else if(pcp == PlayerControlParameter.north) { return (playercontrolstate.north == true) ? 1.0f : 0.0f; }
        else { return 0f; }
    }

    /// <summary>
    /// Set only in Start, so a gamepad connected later does not change it.
    /// </summary>
    public bool gamepadEnabled;
    /// <summary>
    /// Static, and reset to 1 each time Start runs.
    /// </summary>
    public static float vibrationMultiplier;

    public enum Controller { keyboard, xbox, hid, touch }
    public Controller controller;
    public bool useStandardControls = false;
    /// <summary>
    /// No code here reads this flag.
    /// </summary>
    public bool aiControlled;       // if true, then don't allow control parameters to be overwritten by inputs from human players
    public bool tutorialNavigation;
    /// <summary>
    /// Held and edge-detected tutorial navigation flags; the Down variants are true only on the
    /// first frame of a press.
    /// </summary>
    public bool _navFwd;
    public bool _navFwdDown;
    public bool _navRev;
    public bool _navRevDown;

    void Awake()
    {
        // Set in Awake so the instance exists before any other script's Start can read it.
        inputhandler = this;
    }

    // Use this for initialization
    void Start()
    {
        //accessing cross-platform device global variables
        dpi = PlayerPrefs.GetFloat("input.dpi", Screen.dpi>0 ? Screen.dpi : 100f);

        //check if an gamepad is connected (does not accept hot-plugging!)
        gamepadEnabled = (Input.GetJoystickNames().Length > 0);
        // The density falls back to 100 when Screen.dpi reports 0 or less, as it can on devices
        // that do not know their own density.
        vibrationMultiplier = 1.0f;
    }

    /// <summary>
    /// Every field must be assigned before pcs2 is returned, so a field added to PlayerControlState
    /// without a line here stops the code from compiling.
    /// </summary>
    public static PlayerControlState deepCopyPlayerControlState(PlayerControlState pcs1) {
        //returns copy of the object parameter
        //WARNING: out of simple convenience this method works only for floats and bools

        PlayerControlState pcs2;
        pcs2.leftAileron = pcs1.leftAileron;
        pcs2.leftAileron_ = pcs1.leftAileron_;
        pcs2.leftAirbrake = pcs1.leftAirbrake;
        pcs2.leftAirbrake2 = pcs1.leftAirbrake2;
        pcs2.rightAileron = pcs1.rightAileron;
        pcs2.rightAileron_ = pcs1.rightAileron_;
        pcs2.rightAirbrake = pcs1.rightAirbrake;
        pcs2.rightAirbrake2 = pcs1.rightAirbrake2;
        pcs2.pitch = pcs1.pitch;
        pcs2.pitch_ = pcs1.pitch_;
        pcs2.yaw = pcs1.yaw;
        pcs2.yaw_ = pcs1.yaw_;
        pcs2.roll = pcs1.roll;
        pcs2.roll_ = pcs1.roll_;
        pcs2.brake = pcs1.brake;
        pcs2.tuckLeft = pcs1.tuckLeft;
        pcs2.tuckRight = pcs1.tuckRight;
        pcs2.back = pcs1.back;
        pcs2.cancel = pcs1.cancel;
        pcs2.confirm = pcs1.confirm;
        pcs2.east = pcs1.east;
        pcs2.north = pcs1.north;
        pcs2.south = pcs1.south;
        pcs2.start = pcs1.start;
        pcs2.west = pcs1.west;

        return pcs2;
    }

    /// <summary>
    /// Both inputs are copies, so neither source handler's state is changed. Axes keep the larger
    /// value and buttons are true if either side is pressed, so the order of merging does not
    /// change the result.
    /// </summary>
    PlayerControlState mergePlayerControlState(PlayerControlState pcs1, PlayerControlState pcs2)
    {
        //returns a merged version of the two objects
        PlayerControlState pcs;

        // Example: 0.3 from touch and 0.7 from the keyboard give 0.7.
        pcs.leftAileron = Mathf.Max(pcs1.leftAileron, pcs2.leftAileron);
        pcs.leftAileron_ = Mathf.Max(pcs1.leftAileron_, pcs2.leftAileron_);
        pcs.leftAirbrake = Mathf.Max(pcs1.leftAirbrake, pcs2.leftAirbrake);
        pcs.leftAirbrake2 = Mathf.Max(pcs1.leftAirbrake2, pcs2.leftAirbrake2);
        pcs.rightAileron = Mathf.Max(pcs1.rightAileron, pcs2.rightAileron);
        pcs.rightAileron_ = Mathf.Max(pcs1.rightAileron_, pcs2.rightAileron_);
        pcs.rightAirbrake = Mathf.Max(pcs1.rightAirbrake, pcs2.rightAirbrake);
        pcs.rightAirbrake2 = Mathf.Max(pcs1.rightAirbrake2, pcs2.rightAirbrake2);
        pcs.pitch = Mathf.Max(pcs1.pitch, pcs2.pitch);
        pcs.pitch_ = Mathf.Max(pcs1.pitch_, pcs2.pitch_);
        pcs.yaw = Mathf.Max(pcs1.yaw, pcs2.yaw);
        pcs.yaw_ = Mathf.Max(pcs1.yaw_, pcs2.yaw_);
        pcs.roll = Mathf.Max(pcs1.roll, pcs2.roll);
        pcs.roll_ = Mathf.Max(pcs1.roll_, pcs2.roll_);
        pcs.brake = Mathf.Max(pcs1.brake, pcs2.brake);
        pcs.tuckLeft = Mathf.Max(pcs1.tuckLeft, pcs2.tuckLeft);
        pcs.tuckRight = Mathf.Max(pcs1.tuckRight, pcs2.tuckRight);
        // OR keeps a press from any source, so a button released on one device still counts while
        // another device holds it.
        pcs.back = pcs1.back || pcs2.back;        //any of these inputs will be active during runtime
        pcs.cancel = pcs1.cancel || pcs2.cancel;
        pcs.confirm = pcs1.confirm || pcs2.confirm;
        pcs.east = pcs1.east || pcs2.east;
        pcs.north = pcs1.north || pcs2.north;
        pcs.south = pcs1.south || pcs2.south;
        pcs.start = pcs1.start || pcs2.start;
        pcs.west = pcs1.west || pcs2.west;

        return pcs;
    }

    // Update is called once per frame
    void Update()
    {
        //COMBINE the control events from all the specific input sources

        //ACHTUNG!! all events must give a 0f or false at this point, else the wrong input with the highest priority will override all the others

        playercontrolstate.leftAileron = 0f;
        // Without this reset the previous frame's values would take part in the max and OR below,
        // and a released control would never return to zero.
        playercontrolstate.leftAileron_ = 0f;
        playercontrolstate.rightAileron = 0f;
        playercontrolstate.rightAileron_ = 0f;
        playercontrolstate.leftAirbrake = 0f;
        playercontrolstate.leftAirbrake2 = 0f;
        playercontrolstate.rightAirbrake = 0f;
        playercontrolstate.rightAirbrake2 = 0f;
        playercontrolstate.pitch = 0f;
        playercontrolstate.pitch_ = 0f;
        playercontrolstate.yaw = 0f;
        playercontrolstate.yaw_ = 0f;
        playercontrolstate.roll = 0f;
        playercontrolstate.roll_ = 0f;
        playercontrolstate.brake = 0f;
        playercontrolstate.tuckLeft = 0f;
        playercontrolstate.tuckRight = 0f;
        playercontrolstate.start = false;
        playercontrolstate.back = false;
        playercontrolstate.confirm = false;
        playercontrolstate.cancel = false;
        playercontrolstate.east = false;
        playercontrolstate.south = false;
        playercontrolstate.west = false;
        playercontrolstate.north = false;

        // Touch is the only source skipped while the game is paused; the other three still merge
        // while paused.
        if (!EventManager.paused && TouchInputHandler.touchinputhandler.controllerEnabled)
        {
            playercontrolstate = mergePlayerControlState(playercontrolstate, TouchInputHandler.touchinputhandler.playercontrolstate);
        }

        // Each handler must already exist, because its static instance is read without a null
        // check.
        if (HIDInputHandler.hidinputhandler.controllerEnabled)
        {
            playercontrolstate = mergePlayerControlState(playercontrolstate, HIDInputHandler.hidinputhandler.playercontrolstate);
        }

        if (XboxInputHandler.xboxinputhandler.controllerEnabled)
        {
            playercontrolstate = mergePlayerControlState(playercontrolstate, XboxInputHandler.xboxinputhandler.playercontrolstate);
        }

        if (KeyInputHandler.keyinputhandler.controllerEnabled)
        {
            playercontrolstate = mergePlayerControlState(playercontrolstate, KeyInputHandler.keyinputhandler.playercontrolstate);
        }

        // controller merging done
        playercontrolstate.pitch = Mathf.Pow(playercontrolstate.pitch, 2);
        // Squaring is applied after merging, so it acts on the combined value: 0.5 becomes 0.25
        // and 1 stays 1.
        playercontrolstate.pitch_ = Mathf.Pow(playercontrolstate.pitch_, 2);

        // A null AI player or a neutral manoeuvre leaves the merged human input in place.
        if (!EventManager.paused && AITutorialPlayer.aiTutorialPlayer!=null && AITutorialPlayer.aiTutorialPlayer.ai_manoeuvre != AITutorialPlayer.AI_Manoeuvre.neutral)
        {
            // Runs after the squaring step, so values supplied by the AI are not squared.
            playercontrolstate = AITutorialPlayer.AIOverrideControlState(playercontrolstate, AITutorialPlayer.aiTutorialPlayer.playerControlState);
        }
        // ai override done

        // OPTIONAL STUFF

        controlIdle = (OptionControl.showControlGUI && 
            !OptionControl.controlCapture &&
            (playercontrolstate.pitch == 0f) &&
            (playercontrolstate.pitch_ == 0f) &&
            (playercontrolstate.yaw == 0f) &&
            (playercontrolstate.yaw_ == 0f) &&
            (playercontrolstate.roll == 0f) &&
            (playercontrolstate.roll_ == 0f) &&
            (playercontrolstate.brake == 0f) &&
            (playercontrolstate.tuckLeft == 0f) &&
            (playercontrolstate.tuckRight == 0f) &&
            (playercontrolstate.leftAileron == 0f) &&
            (playercontrolstate.leftAileron_ == 0f) &&
            (playercontrolstate.leftAirbrake == 0f) &&
            (playercontrolstate.leftAirbrake2 == 0f) &&
            (playercontrolstate.rightAileron == 0f) &&
            (playercontrolstate.rightAileron_ == 0f) &&
            (playercontrolstate.rightAirbrake == 0f) &&
            (playercontrolstate.rightAirbrake2 == 0f) &&
            (!playercontrolstate.back) &&
            (!playercontrolstate.start) &&
            (!playercontrolstate.cancel) &&
            (!playercontrolstate.confirm) &&
            (!playercontrolstate.east) &&
            (!playercontrolstate.west) &&
            (!playercontrolstate.north) &&
            (!playercontrolstate.south)) ?
            Mathf.Min(3f, controlIdle + Time.unscaledDeltaTime) : 0f;

        // Needed because the Down flags depend on the held flags from the last frame.
        if(tutorialNavigation)
        {
            //calculates the navigation axis for tutorial pages

            if (EventManager.paused)
            {
                // Clearing the held flags while paused means a button still held on resume counts
                // as a new press on the first unpaused frame.
                _navFwdDown = false;
                _navFwd = false;
                _navRevDown = false;
                _navRev = false;
            }
            else
            {
                // next panel (edge detected)
                _navFwdDown = (!_navFwd && playercontrolstate.confirm);
                // Example: confirm is false, true, true over three frames, so _navFwdDown is
                // false, true, false.
                _navFwd = (playercontrolstate.confirm);

                // previous panel (edge detected)
                bool navRev_ = (KeyInputHandler.keyinputhandler.playercontrolstate.back || XboxInputHandler.xboxinputhandler.playercontrolstate.cancel);
                // The reverse signal reads the raw keyboard back and Xbox cancel states, so it
                // does not depend on those handlers' controllerEnabled flags or on the AI
                // override.
                _navRevDown = (!_navRev && navRev_);
                _navRev = navRev_;
            }
        }
    }
}
