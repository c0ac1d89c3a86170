/*
 * Reads the keyboard into a shared control state once per frame, using a key binding for each
 * control that is kept in PlayerPrefs. Awake creates the state and BindingMap, fills the map from
 * saved values or the defaults table, reads the enabled flag and starts the KInput coroutine. The
 * coroutine writes either the pitch/yaw/roll set or the aileron/airbrake set, depending on
 * InputHandler.useStandardControls, and always writes the menu buttons. While scanControls is set
 * it also records the first pressed key in controlMoved, which a remapping screen can store
 * through BindingMap and SaveMapping.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class KeyInputHandler : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static KeyInputHandler keyinputhandler;
    public bool controllerEnabled;
    /// <summary>
    /// Guards against a second KInput coroutine: it is true from the coroutine's start until its
    /// loop exits.
    /// </summary>
    private bool reading = false;
    /// <summary>
    /// Each value equals its KeyCode number, so KInput_GetValue can cast straight to KeyCode; only
    /// keys listed here can be bound or found by ScanControls.
    /// </summary>
    public enum KInput_Index {
        A = (int)KeyCode.A, B = (int)KeyCode.B, C = (int)KeyCode.C, D = (int)KeyCode.D, E = (int)KeyCode.E, F = (int)KeyCode.F, G = (int)KeyCode.G,
        H = (int)KeyCode.H, I = (int)KeyCode.I, J = (int)KeyCode.J, K = (int)KeyCode.K, L = (int)KeyCode.L, M = (int)KeyCode.M, N = (int)KeyCode.N,
        O = (int)KeyCode.O, P = (int)KeyCode.P, Q = (int)KeyCode.Q, R = (int)KeyCode.R, S = (int)KeyCode.S, T = (int)KeyCode.T, U = (int)KeyCode.U,
        V = (int)KeyCode.V, W = (int)KeyCode.W, X = (int)KeyCode.X, Y = (int)KeyCode.Y, Z = (int)KeyCode.Z,
        Alpha0 = (int)KeyCode.Alpha0, Alpha1 = (int)KeyCode.Alpha1, Alpha2 = (int)KeyCode.Alpha2, Alpha3 = (int)KeyCode.Alpha3, Alpha4 = (int)KeyCode.Alpha4,
        Alpha5 = (int)KeyCode.Alpha5, Alpha6 = (int)KeyCode.Alpha6, Alpha7 = (int)KeyCode.Alpha7, Alpha8 = (int)KeyCode.Alpha8, Alpha9 = (int)KeyCode.Alpha9,
        UpArrow = (int)KeyCode.UpArrow, DownArrow = (int)KeyCode.DownArrow, LeftArrow = (int)KeyCode.LeftArrow, RightArrow = (int)KeyCode.RightArrow,
        Space = (int)KeyCode.Space, Return = (int)KeyCode.Return, Escape = (int)KeyCode.Escape, Backspace = (int)KeyCode.Backspace, Tab = (int)KeyCode.Tab,
        LeftShift = (int)KeyCode.LeftShift, RightShift = (int)KeyCode.RightShift, LeftControl = (int)KeyCode.LeftControl,
        RightControl = (int)KeyCode.RightControl, LeftAlt = (int)KeyCode.LeftAlt, RightAlt = (int)KeyCode.RightAlt,
        Keypad0 = (int)KeyCode.Keypad0, Keypad1 = (int)KeyCode.Keypad1, Keypad2 = (int)KeyCode.Keypad2, Keypad3 = (int)KeyCode.Keypad3, Keypad4 = (int)KeyCode.Keypad4,
        Keypad5 = (int)KeyCode.Keypad5, Keypad6 = (int)KeyCode.Keypad6, Keypad7 = (int)KeyCode.Keypad7, Keypad8 = (int)KeyCode.Keypad8, Keypad9 = (int)KeyCode.Keypad9,
        KeypadEnter = (int)KeyCode.KeypadEnter, Comma = (int)KeyCode.Comma, Period = (int)KeyCode.Period, Slash = (int)KeyCode.Slash,
        Semicolon = (int)KeyCode.Semicolon, Quote = (int)KeyCode.Quote, LeftBracket = (int)KeyCode.LeftBracket, RightBracket = (int)KeyCode.RightBracket,
        Minus = (int)KeyCode.Minus, Equals = (int)KeyCode.Equals, Backslash = (int)KeyCode.Backslash,
        none = (int)KeyCode.None
    }
    /// <summary>
    /// LoadMapping reads entry (int)p - 1 for each parameter from leftAileron up to _END, so the
    /// table needs one key per parameter in the enum's order, and a parameter added to the enum
    /// needs an entry here. Keys may repeat (S is both leftAileron and pitch) because the two
    /// flight sets are read in different modes.
    /// </summary>
    private static readonly KInput_Index[] defaults = {
        KInput_Index.S, KInput_Index.W, KInput_Index.K, KInput_Index.I,//leftAileron, leftAileron_, rightAileron, rightAileron_
        KInput_Index.A, KInput_Index.L, KInput_Index.Q, KInput_Index.O,//leftAirbrake, rightAirbrake, leftAirbrake2, rightAirbrake2
        KInput_Index.S, KInput_Index.W, KInput_Index.A, KInput_Index.D, KInput_Index.Q, KInput_Index.E,//pitch, pitch_, yaw, yaw_, roll, roll_
        KInput_Index.Space, KInput_Index.Z, KInput_Index.C,//brake, tuckLeft, tuckRight
        KInput_Index.P, KInput_Index.Backspace,//start, back
        KInput_Index.UpArrow, KInput_Index.DownArrow, KInput_Index.RightArrow, KInput_Index.LeftArrow,//north, south, east, west
        KInput_Index.Return, KInput_Index.Escape//confirm, cancel
    };
    /// <summary>
    /// Digital only: 1 while the key is held, 0 otherwise.
    /// </summary>
    public float KInput_GetValue(KInput_Index index) {
        return Input.GetKey((KeyCode)index) ? 1 : 0;
    }
    public InputHandler.PlayerControlState playercontrolstate;
    public bool scanControls = false;
    public KInput_Index controlMoved = KInput_Index.none;
    public Dictionary<InputHandler.PlayerControlParameter, KInput_Index> BindingMap;
    public bool nothingPressed = false;
    /// <summary>
    /// Enum.GetValues returns the values sorted by number, not in declared order, so with Space
    /// (32) and A (97) both held Space wins. If nothing is held, controlMoved keeps its previous
    /// value and only nothingPressed shows there is no input.
    /// </summary>
    void ScanControls() {
        nothingPressed = true;
        foreach (KInput_Index i in Enum.GetValues(typeof(KInput_Index))) {
            if (KInput_GetValue(i) == 0) { continue; }
            nothingPressed = false;
            controlMoved = i;
            break;
        }
    }
    public void ControllerActivation() {
        // Starts reading only when enabled and no coroutine is already running.
        if (controllerEnabled && !reading) {
            StartCoroutine(KInput());
        }
    }
    IEnumerator KInput() {
        reading = true;
        // The loop sees controllerEnabled going false only on its next pass; it then clears
        // reading so ControllerActivation can start it again.
        while (controllerEnabled) {
            yield return null;
            // Only one flight set is written per frame; the other keeps whatever values it had
            // when the mode switched, for example 1 if its key was held at that moment.
            if(InputHandler.inputhandler.useStandardControls){
                playercontrolstate.pitch = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.pitch]);
                playercontrolstate.pitch_ = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.pitch_]);
                playercontrolstate.yaw = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.yaw]);
                playercontrolstate.yaw_ = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.yaw_]);
                playercontrolstate.roll = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.roll]);
                playercontrolstate.roll_ = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.roll_]);
                playercontrolstate.brake = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.brake]);
                playercontrolstate.tuckLeft = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.tuckLeft]);
                playercontrolstate.tuckRight = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.tuckRight]);
            }else{
                playercontrolstate.leftAileron = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAileron]);
                playercontrolstate.leftAileron_ = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAileron_]);
                playercontrolstate.rightAileron = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAileron]);
                playercontrolstate.rightAileron_ = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAileron_]);
                playercontrolstate.leftAirbrake = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake]);
                playercontrolstate.rightAirbrake = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake]);
                playercontrolstate.leftAirbrake2 = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2]);
                playercontrolstate.rightAirbrake2 = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2]);
            }
            // Menu buttons are bools and are read in both modes.
            playercontrolstate.back = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.back]) != 0;
            playercontrolstate.start = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.start]) != 0;
            playercontrolstate.north = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.north]) != 0;
            playercontrolstate.south = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.south]) != 0;
            playercontrolstate.east = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.east]) != 0;
            playercontrolstate.west = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.west]) != 0;
            playercontrolstate.confirm = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.confirm]) != 0;
            playercontrolstate.cancel = KInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.cancel]) != 0;
            // Scanning runs after the state update, in the same frame.
            if (scanControls) { ScanControls(); }
        }
        reading = false;
    }
    public void ClearMapping() {
        // Only the per-parameter entries are deleted; the saved enabled flag stays, and nothing is
        // written to disk here.
        foreach (InputHandler.PlayerControlParameter p in BindingMap.Keys) {
            PlayerPrefs.DeleteKey("keyMapping." + p + ".index");
        }
        // Refills BindingMap from the defaults now that the saved entries are gone.
        LoadMapping();
    }
    void LoadMapping() {
        // Clears any earlier scan result so it is not mistaken for a new press.
        controlMoved = KInput_Index.none;
        for (InputHandler.PlayerControlParameter p = InputHandler.PlayerControlParameter.leftAileron; p < InputHandler.PlayerControlParameter._END; p++) {
            BindingMap[p] = (KInput_Index)PlayerPrefs.GetInt("keyMapping." + p + ".index", (int)defaults[(int)p - 1]);
        }
    }
    public void SaveMapping() {
        // Stores the enabled flag alongside the bindings.
        PlayerPrefs.SetInt("KeyInputHandler.keyinputhandler.controllerEnabled", (controllerEnabled) ? 1 : 0);
        foreach (KeyValuePair<InputHandler.PlayerControlParameter, KInput_Index> binding in BindingMap) {
            PlayerPrefs.SetInt("keyMapping." + binding.Key + ".index", (int)binding.Value);
        }
    }
    void Awake() {
        keyinputhandler = this;
        nothingPressed = false;
        playercontrolstate = new InputHandler.PlayerControlState();
        // The state and map must exist before LoadMapping, which writes into BindingMap, and
        // before the coroutine reads them.
        BindingMap = new Dictionary<InputHandler.PlayerControlParameter, KInput_Index>();
        LoadMapping();
        // With nothing saved the default is 1, so the keyboard is enabled.
        controllerEnabled = PlayerPrefs.GetInt("KeyInputHandler.keyinputhandler.controllerEnabled", 1) == 1;
        ControllerActivation();
    }
}
