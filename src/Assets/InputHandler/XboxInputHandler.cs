/*
 * Polls one XInput gamepad from a coroutine and turns its buttons, triggers and sticks into 0 to 1
 * values. It writes them into playercontrolstate through BindingMap, which maps each control to a
 * pad input and is saved in PlayerPrefs. Setting controllerEnabled from false to true starts the
 * coroutine, which runs once per frame until the flag is false again and then stops the motors.
 * Awake must run before the coroutine reads BindingMap, and it restores the saved enabled flag
 * last. While scanControls is set, each poll also records the first pressed input in controlMoved
 * and nothingPressed, for rebinding.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;
public class XboxInputHandler : MonoBehaviour {
    /// <summary>
    /// Backing field for controllerEnabled; write it through the property so the coroutine is
    /// started on a false-to-true change.
    /// </summary>
    private bool _controllerEnabled;
    public bool controllerEnabled {
        get {
            return _controllerEnabled;
        }
        // Assigning the current value does nothing, so setting true again does not start a second
        // polling coroutine. Setting false only ends the loop when the coroutine next checks the
        // flag, after at most one more poll.
        set {
            if (_controllerEnabled != value) {
                _controllerEnabled = value;
                if (_controllerEnabled) {
                    StartCoroutine(XInput());
                }
            }
        }
    }
    /// <summary>
    /// The integer values count: ScanControls loops over them from 0, and LoadMapping and
    /// SaveMapping store bindings as these ints, so reordering or inserting members changes saved
    /// bindings. none is last (24) and always reads as 0.
    /// </summary>
    public enum XInput_Index {
        x,
        y,
        a,
        b,
        back,
        start,
        padEast,
        padSouth,
        padWest,
        padNorth,
        rightTrigger,
        leftTrigger,
        rightShoulder,
        leftShoulder,
        rightJoyClick,
        rightThumbEast,
        rightThumbSouth,
        rightThumbWest,
        rightThumbNorth,
        leftJoyClick,
        leftThumbEast,
        leftThumbSouth,
        leftThumbWest,
        leftThumbNorth,
        none
    }
    /// <summary>
    /// Reads the static input state from the last poll. Triggers come through raw. Each stick
    /// half-axis is clamped to 0..1 by InverseLerp, so the opposite direction reads 0. Buttons and
    /// d-pad read 0 when released and 1 otherwise. none, or any int outside the handled cases,
    /// returns 0. Needs InputHandler.inputhandler to exist when a stick is read.
    /// </summary>
    public float XInput_GetValue(XboxInputHandler.XInput_Index index) {
        if (index == XInput_Index.rightTrigger) { return input.Triggers.Right; }
        // Standard controls need full deflection for 1. Otherwise 0.66 already gives 1: X = 0.33
        // gives 0.5 here but 0.33 with standard controls, and X = -0.5 gives 0.
        if (index == XInput_Index.rightThumbEast) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? 1f : 0.66f, input.ThumbSticks.Right.X); }
        // Lerping toward a negative end makes downward deflection positive: Y = -0.4 gives 0.4
        // with standard controls, or about 0.61 otherwise.
        if (index == XInput_Index.rightThumbSouth) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? -1f : -0.66f, input.ThumbSticks.Right.Y); }
        if (index == XInput_Index.rightThumbWest) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? -1f : -0.66f, input.ThumbSticks.Right.X); }
        if (index == XInput_Index.rightThumbNorth) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? 1f : 0.66f, input.ThumbSticks.Right.Y); }
        if (index == XInput_Index.leftTrigger) { return input.Triggers.Left; }
        if (index == XInput_Index.leftThumbEast) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? 1f : 0.66f, input.ThumbSticks.Left.X); }
        if (index == XInput_Index.leftThumbSouth) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? -1f : -0.66f, input.ThumbSticks.Left.Y); }
        if (index == XInput_Index.leftThumbWest) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? -1f : -0.66f, input.ThumbSticks.Left.X); }
        if (index == XInput_Index.leftThumbNorth) { return Mathf.InverseLerp(0f, (InputHandler.inputhandler.useStandardControls) ? 1f : 0.66f, input.ThumbSticks.Left.Y); }
        if (index == XInput_Index.a) { return (input.Buttons.A == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.b) { return (input.Buttons.B == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.x) { return (input.Buttons.X == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.y) { return (input.Buttons.Y == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.back) { return (input.Buttons.Back == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.start) { return (input.Buttons.Start == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.leftShoulder) { return (input.Buttons.LeftShoulder == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.rightShoulder) { return (input.Buttons.RightShoulder == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.leftJoyClick) { return (input.Buttons.LeftStick == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.rightJoyClick) { return (input.Buttons.RightStick == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.padEast) { return (input.DPad.Right == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.padSouth) { return (input.DPad.Down == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.padWest) { return (input.DPad.Left == ButtonState.Released) ? 0 : 1; }
        if (index == XInput_Index.padNorth) { return (input.DPad.Up == ButtonState.Released) ? 0 : 1; }
        return 0;
    }
    /// <summary>
    /// A full binding set with defaults in its constructor parameters. A bare new XInput_Mapping()
    /// calls the struct's implicit zero initializer instead, leaving every field as x (0). Its
    /// defaults are not the ones LoadMapping uses; for example, leftAileron here defaults to
    /// leftThumbNorth.
    /// </summary>
    public struct XInput_Mapping {
        public XInput_Index leftAileron, _leftAileron;
        public XInput_Index rightAileron, _rightAileron;
        public XInput_Index leftAirbrake;
        public XInput_Index leftAirbrake2;
        public XInput_Index rightAirbrake;
        public XInput_Index rightAirbrake2;
        public XInput_Index pitch, pitch_, yaw, yaw_, roll, roll_, brake;
        public XInput_Index back, start;
        public XInput_Index nav_east, nav_south, nav_west, nav_north;
        public XInput_Index confirm, cancel;
        /// <summary>
        /// Each parameter is copied into the field of the same name; leaving a parameter out keeps
        /// the default shown.
        /// </summary>
        public XInput_Mapping(
            XInput_Index leftAileron = XboxInputHandler.XInput_Index.leftThumbNorth,
            XInput_Index _leftAileron = XboxInputHandler.XInput_Index.leftThumbSouth,
            XInput_Index rightAileron = XboxInputHandler.XInput_Index.rightThumbNorth,
            XInput_Index _rightAileron = XboxInputHandler.XInput_Index.rightThumbSouth,
            XInput_Index leftAirbrake = XboxInputHandler.XInput_Index.leftTrigger,
            XInput_Index rightAirbrake = XboxInputHandler.XInput_Index.rightTrigger,
            XInput_Index leftAirbrake2 = XboxInputHandler.XInput_Index.leftShoulder,
            XInput_Index rightAirbrake2 = XboxInputHandler.XInput_Index.rightShoulder,
            XInput_Index pitch = XboxInputHandler.XInput_Index.rightThumbSouth,
            XInput_Index pitch_ = XboxInputHandler.XInput_Index.rightThumbNorth,
            XInput_Index yaw = XboxInputHandler.XInput_Index.leftThumbWest,
            XInput_Index yaw_ = XboxInputHandler.XInput_Index.leftThumbEast,
            XInput_Index roll = XboxInputHandler.XInput_Index.rightThumbWest,
            XInput_Index roll_ = XboxInputHandler.XInput_Index. rightThumbEast,
            XInput_Index brake =XboxInputHandler.XInput_Index.leftTrigger,
            XInput_Index back = XboxInputHandler.XInput_Index.back,
            XInput_Index start = XboxInputHandler.XInput_Index.start,
            XInput_Index nav_east = XInput_Index.padEast,
            XInput_Index nav_south = XInput_Index.padSouth,
            XInput_Index nav_west = XInput_Index.padWest,
            XInput_Index nav_north=XInput_Index.padNorth,
            XInput_Index confirm = XInput_Index.a,
            XInput_Index cancel = XInput_Index.b
        ) {
            this.leftAileron = leftAileron;
            this._leftAileron = _leftAileron;
            this.rightAileron = rightAileron;
            this._rightAileron = _rightAileron;
            this.leftAirbrake = leftAirbrake;
            this.rightAirbrake = rightAirbrake;
            this.leftAirbrake2 = leftAirbrake2;
            this.rightAirbrake2 = rightAirbrake2;
            this.pitch = pitch;
            this.pitch_ = pitch_;
            this.yaw = yaw;
            this.yaw_ = yaw_;
            this.roll = roll;
            this.roll_ = roll_;
            this.brake = brake;
            this.back = back;
            this.start = start;
            this.nav_east = nav_east;
            this.nav_south = nav_south;
            this.nav_west = nav_west;
            this.nav_north = nav_north;
            this.confirm = confirm;
            this.cancel = cancel;
        }
    }
    /// <summary>
    /// Written on each poll. Only the axis fields for the current control scheme are refreshed, so
    /// fields of the other scheme keep their last values.
    /// </summary>
    public InputHandler.PlayerControlState playercontrolstate;
    /// <summary>
    /// False until ControllerInit finds a connected pad; until then playerIndex is meaningless and
    /// the vibration calls are skipped.
    /// </summary>
    private bool playerIndexSet = false;
    private PlayerIndex playerIndex;
    /// <summary>
    /// Static, so every instance shares the state read on the latest poll. input_ holds the poll
    /// before it.
    /// </summary>
    public static GamePadState input;
    private static GamePadState input_;
    /// <summary>
    /// Zeroes both motors so they do not keep running after the component or game stops updating
    /// vibration.
    /// </summary>
    void OnDisable() {
        if (playerIndexSet){GamePad.SetVibration(playerIndex,0,0);}
    }

    void OnApplicationPause() {
        if (playerIndexSet){GamePad.SetVibration(playerIndex,0,0);}
    }

    void OnApplicationQuit() {
        if (playerIndexSet){GamePad.SetVibration(playerIndex,0,0);}
    }

    /// <summary>
    /// Rescans the four XInput slots when no pad has been chosen yet or the earlier state was
    /// disconnected. The loop does not break, so the last connected slot wins: pads in slots 0 and
    /// 2 give slot 2. Finding one sets controllerEnabled, which starts polling if it was off. If
    /// none is found, playerIndex keeps its old value.
    /// </summary>
    void ControllerInit() {
        // Called before input_ is updated, so here input_ is two polls old, and a disconnect is
        // noticed one frame after it shows in input.
        if (!playerIndexSet || !input_.IsConnected) {
            for (int i = 0; i < 4; ++i) {
                PlayerIndex testPlayerIndex = (PlayerIndex)i;
                GamePadState testState = GamePad.GetState(testPlayerIndex, GamePadDeadZone.Circular);
                if (testState.IsConnected) {
                    playerIndex = testPlayerIndex;
                    playerIndexSet = true;
                    controllerEnabled = true;
                }
            }
        }
    }
    /// <summary>
    /// While true, each poll runs ScanControls after the bindings are applied.
    /// </summary>
    public bool scanControls = false;
    /// <summary>
    /// Set by ScanControls and left unchanged when nothing is pressed; Awake and LoadMapping reset
    /// it to none. Use nothingPressed to tell whether it is current.
    /// </summary>
    public XInput_Index controlMoved = XInput_Index.none;
    /// <summary>
    /// Static handle to the instance, assigned in Awake; the last instance to wake replaces it.
    /// </summary>
    public static XboxInputHandler xboxinputhandler;
    /// <summary>
    /// Must hold every control the coroutine reads, or the indexer throws KeyNotFoundException;
    /// LoadMapping fills all of them.
    /// </summary>
    public Dictionary<InputHandler.PlayerControlParameter, XInput_Index> BindingMap;
    public bool nothingPressed = false;
    /// <summary>
    /// Takes the first input in enum order whose value rounds to nonzero. 0.5 rounds to 0 under
    /// RoundToInt's round-half-to-even, so a value must exceed 0.5. A face button beats any stick
    /// held at the same time, since the buttons come first. With non-standard scaling, a stick
    /// needs more than 0.33 raw deflection to register.
    /// </summary>
    void ScanControls() {
        nothingPressed = true;
        for (int i = 0; i < Enum.GetValues(typeof(XInput_Index)).Length; i++) {
            if (Mathf.RoundToInt(XInput_GetValue((XInput_Index)i)) == 0) { continue; }//inputs are continious
            nothingPressed = false;
            controlMoved = (XInput_Index)i;
            break;
        }
    }
    /// <summary>
    /// Yields before its first poll, so the pad is first read on the next frame. That is why
    /// ControllerInit in Awake can start it before LoadMapping has filled BindingMap.
    /// </summary>
    IEnumerator XInput() {
        while (controllerEnabled) {
            yield return null;
            ControllerInit();
            input_ = input;
            // Read with a circular dead zone, the same mode ControllerInit uses when probing
            // slots.
            input = GamePad.GetState(playerIndex, GamePadDeadZone.Circular);
            if(ChaseCamera.chasecamera){
                // Left motor follows the camera's rumble, right motor its vibration. Each is
                // capped at 1 before scaling: rumble 1.7 with multiplier 0.5 gives 0.5. With
                // vibration off, both are 0.
                GamePad.SetVibration(playerIndex,vibration?Mathf.Min(ChaseCamera.chasecamera.rumble,1f)*InputHandler.vibrationMultiplier:0,vibration?Mathf.Min(ChaseCamera.chasecamera.vibration,1f)*InputHandler.vibrationMultiplier:0);
            }else{
                // Without a chase camera, the motors are turned off on every poll.
                GamePad.SetVibration(playerIndex,0,0);
            }
            // The scheme is checked on every poll, so switching it takes effect on the next frame
            // without restarting the coroutine.
            if(InputHandler.inputhandler.useStandardControls){
                playercontrolstate.pitch = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.pitch]);
                playercontrolstate.pitch_ = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.pitch_]);
                playercontrolstate.yaw = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.yaw]);
                playercontrolstate.yaw_ = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.yaw_]);
                playercontrolstate.roll = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.roll]);
                playercontrolstate.roll_ = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.roll_]);
                playercontrolstate.brake = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.brake]);
                playercontrolstate.tuckLeft = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.tuckLeft]);
                playercontrolstate.tuckRight = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.tuckRight]);
            }else{
                playercontrolstate.leftAileron = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAileron]);
                playercontrolstate.leftAileron_ = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAileron_]);
                playercontrolstate.rightAileron = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAileron]);
                playercontrolstate.rightAileron_ = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAileron_]);
                playercontrolstate.leftAirbrake = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake]);
                playercontrolstate.rightAirbrake = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake]);
                playercontrolstate.leftAirbrake2 = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2]);
                playercontrolstate.rightAirbrake2 = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2]);
            }
            // Any nonzero value counts as pressed, unlike ScanControls' rounding: a trigger bound
            // here at 0.1 already makes back true.
            playercontrolstate.back = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.back]) != 0;
            playercontrolstate.start = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.start]) != 0;
            playercontrolstate.north = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.north]) != 0;
            playercontrolstate.south = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.south]) != 0;
            playercontrolstate.east = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.east]) != 0;
            playercontrolstate.west = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.west]) != 0;
            playercontrolstate.confirm = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.confirm]) != 0;
            playercontrolstate.cancel = XInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.cancel]) != 0;
            if (scanControls) { ScanControls(); }
        }
        // Reached once the flag is false, so the motors stop when polling ends.
        GamePad.SetVibration(playerIndex, 0, 0);
    }
    /// <summary>
    /// Removes only the binding keys, not the enabled or vibration keys. LoadMapping then refills
    /// BindingMap, so every control goes back to its default at once.
    /// </summary>
    public void ClearMapping() {
        PlayerPrefs.DeleteKey("xboxMapping.leftAileron.index");
        PlayerPrefs.DeleteKey("xboxMapping.leftAileron_.index");
        PlayerPrefs.DeleteKey("xboxMapping.rightAileron.index");
        PlayerPrefs.DeleteKey("xboxMapping.rightAileron_.index");
        PlayerPrefs.DeleteKey("xboxMapping.leftAirbrake.index");
        PlayerPrefs.DeleteKey("xboxMapping.rightAirbrake.index");
        PlayerPrefs.DeleteKey("xboxMapping.leftAirbrake2.index");
        PlayerPrefs.DeleteKey("xboxMapping.rightAirbrake2.index");
        PlayerPrefs.DeleteKey("xboxMapping.pitch.index");
        PlayerPrefs.DeleteKey("xboxMapping.pitch_.index");
        PlayerPrefs.DeleteKey("xboxMapping.yaw.index");
        PlayerPrefs.DeleteKey("xboxMapping.yaw_.index");
        PlayerPrefs.DeleteKey("xboxMapping.roll.index");
        PlayerPrefs.DeleteKey("xboxMapping.roll_.index");
        PlayerPrefs.DeleteKey("xboxMapping.brake.index");
        PlayerPrefs.DeleteKey("xboxMapping.tuckLeft.index");
        PlayerPrefs.DeleteKey("xboxMapping.tuckRight.index");
        PlayerPrefs.DeleteKey("xboxMapping.start.index");
        PlayerPrefs.DeleteKey("xboxMapping.back.index");
        PlayerPrefs.DeleteKey("xboxMapping.cancel.index");
        PlayerPrefs.DeleteKey("xboxMapping.confirm.index");
        PlayerPrefs.DeleteKey("xboxMapping.east.index");
        PlayerPrefs.DeleteKey("xboxMapping.south.index");
        PlayerPrefs.DeleteKey("xboxMapping.west.index");
        PlayerPrefs.DeleteKey("xboxMapping.north.index");
        LoadMapping();
    }
    /// <summary>
    /// Overwrites every entry, taking the stored int or the default after it. Stored values are not
    /// range-checked: a number outside the enum reads as 0 in XInput_GetValue. Resetting
    /// controlMoved clears any input left over from a rebinding scan.
    /// </summary>
    public void LoadMapping() {
        controlMoved = XInput_Index.none;
        BindingMap[InputHandler.PlayerControlParameter.leftAileron] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.leftAileron.index",(int)XInput_Index.leftThumbSouth);
        BindingMap[InputHandler.PlayerControlParameter.leftAileron_] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.leftAileron_.index",(int)XInput_Index.leftThumbNorth);
        BindingMap[InputHandler.PlayerControlParameter.rightAileron] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.rightAileron.index",(int)XInput_Index.rightThumbSouth);
        BindingMap[InputHandler.PlayerControlParameter.rightAileron_] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.rightAileron_.index",(int)XInput_Index.rightThumbNorth);
        BindingMap[InputHandler.PlayerControlParameter.leftAirbrake] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.leftAirbrake.index",(int)XInput_Index.leftTrigger);
        BindingMap[InputHandler.PlayerControlParameter.rightAirbrake] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.rightAirbrake.index",(int)XInput_Index.rightTrigger);
        BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.leftAirbrake2.index",(int)XInput_Index.leftShoulder);
        BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.rightAirbrake2.index",(int)XInput_Index.rightShoulder);
        BindingMap[InputHandler.PlayerControlParameter.pitch] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.pitch.index",(int)XInput_Index.rightThumbSouth);
        BindingMap[InputHandler.PlayerControlParameter.pitch_] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.pitch_.index",(int)XInput_Index.rightThumbNorth);
        BindingMap[InputHandler.PlayerControlParameter.yaw] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.yaw.index",(int)XInput_Index.leftThumbWest);
        BindingMap[InputHandler.PlayerControlParameter.yaw_] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.yaw_.index",(int)XInput_Index.leftThumbEast);
        BindingMap[InputHandler.PlayerControlParameter.roll] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.roll.index",(int)XInput_Index.rightThumbWest);
        BindingMap[InputHandler.PlayerControlParameter.roll_] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.roll_.index",(int)XInput_Index.rightThumbEast);
        BindingMap[InputHandler.PlayerControlParameter.brake] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.brake.index", (int)XInput_Index.leftTrigger);
        BindingMap[InputHandler.PlayerControlParameter.tuckLeft] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.tuckLeft.index", (int)XInput_Index.leftShoulder);
        BindingMap[InputHandler.PlayerControlParameter.tuckRight] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.tuckRight.index", (int)XInput_Index.rightShoulder);
        BindingMap[InputHandler.PlayerControlParameter.back] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.back.index",(int)XInput_Index.back);
        BindingMap[InputHandler.PlayerControlParameter.start] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.start.index",(int)XInput_Index.start);
        BindingMap[InputHandler.PlayerControlParameter.east] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.east.index",(int)XInput_Index.padEast);
        BindingMap[InputHandler.PlayerControlParameter.south] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.south.index",(int)XInput_Index.padSouth);
        BindingMap[InputHandler.PlayerControlParameter.west] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.west.index",(int)XInput_Index.padWest);
        BindingMap[InputHandler.PlayerControlParameter.north] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.north.index",(int)XInput_Index.padNorth);
        BindingMap[InputHandler.PlayerControlParameter.confirm] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.confirm.index",(int)XInput_Index.a);
        BindingMap[InputHandler.PlayerControlParameter.cancel] = (XInput_Index)PlayerPrefs.GetInt("xboxMapping.cancel.index",(int)XInput_Index.b);
    }
    /// <summary>
    /// Stores the enabled flag and each binding as its enum int, under the keys LoadMapping and
    /// Awake read.
    /// </summary>
    public void SaveMapping() {
        PlayerPrefs.SetInt("XboxInputHandler.xboxinputhandler.controllerEnabled", (controllerEnabled) ? 1 : 0);
        PlayerPrefs.SetInt("xboxMapping.leftAileron.index",(int)BindingMap[InputHandler.PlayerControlParameter.leftAileron]);
        PlayerPrefs.SetInt("xboxMapping.rightAileron.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAileron]);
        PlayerPrefs.SetInt("xboxMapping.leftAileron_.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAileron_]);
        PlayerPrefs.SetInt("xboxMapping.rightAileron_.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAileron_]);
        PlayerPrefs.SetInt("xboxMapping.leftAirbrake.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAirbrake]);
        PlayerPrefs.SetInt("xboxMapping.rightAirbrake.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAirbrake]);
        PlayerPrefs.SetInt("xboxMapping.leftAirbrake2.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2]);
        PlayerPrefs.SetInt("xboxMapping.rightAirbrake2.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2]);
        PlayerPrefs.SetInt("xboxMapping.pitch.index", (int)BindingMap[InputHandler.PlayerControlParameter.pitch]);
        PlayerPrefs.SetInt("xboxMapping.pitch_.index", (int)BindingMap[InputHandler.PlayerControlParameter.pitch_]);
        PlayerPrefs.SetInt("xboxMapping.yaw.index", (int)BindingMap[InputHandler.PlayerControlParameter.yaw]);
        PlayerPrefs.SetInt("xboxMapping.yaw_.index", (int)BindingMap[InputHandler.PlayerControlParameter.yaw_]);
        PlayerPrefs.SetInt("xboxMapping.roll.index", (int)BindingMap[InputHandler.PlayerControlParameter.roll]);
        PlayerPrefs.SetInt("xboxMapping.roll_.index", (int)BindingMap[InputHandler.PlayerControlParameter.roll_]);
        PlayerPrefs.SetInt("xboxMapping.brake.index", (int)BindingMap[InputHandler.PlayerControlParameter.brake]);
        PlayerPrefs.SetInt("xboxMapping.tuckLeft.index", (int)BindingMap[InputHandler.PlayerControlParameter.tuckLeft]);
        PlayerPrefs.SetInt("xboxMapping.tuckRight.index", (int)BindingMap[InputHandler.PlayerControlParameter.tuckRight]);
        PlayerPrefs.SetInt("xboxMapping.start.index", (int)BindingMap[InputHandler.PlayerControlParameter.start]);
        PlayerPrefs.SetInt("xboxMapping.back.index", (int)BindingMap[InputHandler.PlayerControlParameter.back]);
        PlayerPrefs.SetInt("xboxMapping.confirm.index", (int)BindingMap[InputHandler.PlayerControlParameter.confirm]);
        PlayerPrefs.SetInt("xboxMapping.cancel.index", (int)BindingMap[InputHandler.PlayerControlParameter.cancel]);
        PlayerPrefs.SetInt("xboxMapping.east.index", (int)BindingMap[InputHandler.PlayerControlParameter.east]);
        PlayerPrefs.SetInt("xboxMapping.south.index", (int)BindingMap[InputHandler.PlayerControlParameter.south]);
        PlayerPrefs.SetInt("xboxMapping.west.index", (int)BindingMap[InputHandler.PlayerControlParameter.west]);
        PlayerPrefs.SetInt("xboxMapping.north.index", (int)BindingMap[InputHandler.PlayerControlParameter.north]);
    }
    /// <summary>
    /// Order matters: the instance and empty map are created before ControllerInit, and LoadMapping
    /// fills the map before the coroutine's first poll.
    /// </summary>
    void Awake() {
        xboxinputhandler = this;
        nothingPressed = false;
        playercontrolstate = new InputHandler.PlayerControlState();
        BindingMap = new Dictionary<InputHandler.PlayerControlParameter, XInput_Index>();
        controlMoved = XInput_Index.none;
        ControllerInit();
        LoadMapping();
        // The fallback is the current flag, which ControllerInit set to true if a pad was found. A
        // saved 0 turns polling off, and a saved 1 starts it if no pad had done so.
        controllerEnabled = PlayerPrefs.GetInt("XboxInputHandler.xboxinputhandler.controllerEnabled", (controllerEnabled) ? 1 : 0) == 1;
        // Vibration is on unless a 0 was saved.
        vibration = PlayerPrefs.GetInt("XboxInputHandler.xboxinputhandler.vibration",1)==1;
    }
    /// <summary>
    /// When false, the coroutine sends zero to both motors instead of the camera's values.
    /// </summary>
    public bool vibration;
}
