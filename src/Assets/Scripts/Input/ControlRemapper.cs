/*
 * Captures one new control for the binding selected in OptionControl. ToggleRemap starts the Remap
 * coroutine, which waits until confirm is released, then turns on scanning in the keyboard, Xbox
 * or HID handler matching InputHandler's current controller and watches its nothingPressed and
 * controlMoved. The first input is taken when it is released, or the remap ends after 3 seconds
 * with no input; EndRemap stores the control in that handler's BindingMap, saves it and clears the
 * flags.
 */
using UnityEngine;
using System.Collections;

public class ControlRemapper : MonoBehaviour
{
    public static ControlRemapper controlremapper;
    public bool isRemapping;
    public bool _remapKeyPressed;       // the new control is held
    public bool _isMappingHIDAxis;      // an HID axis is held away from its origin
    public float _remapTimeout;         // seconds without input, the remap ends at 3
    private InputHandler.Controller _controller;

    void Awake()
    {
        controlremapper = this;
    }

    public void ToggleRemap()
    {
        // Clearing _remapKeyPressed first makes EndRemap store nothing, so toggling during a remap
        // cancels it.
        if (isRemapping)
        {
            _remapKeyPressed = false;
            EndRemap();
        }
        else
        {
            StartCoroutine(Remap());
        }
    }

    IEnumerator Remap()
    {
        KeyInputHandler key = KeyInputHandler.keyinputhandler;
        XboxInputHandler xbox = XboxInputHandler.xboxinputhandler;
        HIDInputHandler hid = HIDInputHandler.hidinputhandler;
        isRemapping = OptionControl.controlCapture = true;
        _remapKeyPressed = _isMappingHIDAxis = false;
        _remapTimeout = 0f;
        // The controller is fixed here; switching devices mid-remap does not change which handler
        // is watched.
        _controller = InputHandler.inputhandler.controller;
        MappingGauge.mappinggauge.StartCoroutine(MappingGauge.mappinggauge.PulsateFrame());

        // let go of the control that started the remap; the HID handler takes new origins when scanning starts again
        key.scanControls = xbox.scanControls = hid.scanControls = false;
        // Waits at least one frame, then until confirm is released, so the button that opened the
        // remap is not captured.
        do { yield return null; } while (InputHandler.inputhandler.playercontrolstate.confirm);
        yield return null;
        // controlMoved is reset before scanning so an earlier scan result does not count as a
        // press.
        if (_controller == InputHandler.Controller.keyboard) { key.controlMoved = KeyInputHandler.KInput_Index.none; key.scanControls = true; }
        else if (_controller == InputHandler.Controller.xbox) { xbox.controlMoved = XboxInputHandler.XInput_Index.none; xbox.scanControls = true; }
        else { hid.controlMoved = HIDInputHandler.HInput_Index.none; hid.scanControls = true; }

        while (isRemapping)
        {
            // No input counts when the handler sees nothing pressed or has not recorded any
            // control yet.
            bool nothingPressed = _controller == InputHandler.Controller.keyboard ? key.nothingPressed || key.controlMoved == KeyInputHandler.KInput_Index.none
                : _controller == InputHandler.Controller.xbox ? xbox.nothingPressed || xbox.controlMoved == XboxInputHandler.XInput_Index.none
                : hid.nothingPressed || hid.controlMoved == HIDInputHandler.HInput_Index.none;
            // After a press the remap ends as soon as everything is released; before one, unscaled
            // time accumulates so the timeout also runs while the game is paused.
            if (_remapKeyPressed)
            {
                if (nothingPressed) EndRemap();
            }
            else if (!nothingPressed)
            {
                _remapKeyPressed = true;
                // HID indices below joyButton0 are axes.
                _isMappingHIDAxis = _controller == InputHandler.Controller.hid && hid.controlMoved < HIDInputHandler.HInput_Index.joyButton0;
            }
            else if ((_remapTimeout += Time.unscaledDeltaTime) >= 3f)
            {
                EndRemap();
            }
            // The loop also ends when EndRemap is called from elsewhere, since it clears
            // isRemapping.
            yield return null;
        }
    }

    public void EndRemap()
    {
        InputHandler.PlayerControlParameter parameter = OptionControl.optioncontrol.currentBindingParameter;
        // With no control captured (timeout or cancel) the old binding stays.
        if (_remapKeyPressed)
        {
            if (_controller == InputHandler.Controller.keyboard)
            {
                KeyInputHandler.keyinputhandler.BindingMap[parameter] = KeyInputHandler.keyinputhandler.controlMoved;
                KeyInputHandler.keyinputhandler.SaveMapping();
            }
            else if (_controller == InputHandler.Controller.xbox)
            {
                XboxInputHandler.xboxinputhandler.BindingMap[parameter] = XboxInputHandler.xboxinputhandler.controlMoved;
                XboxInputHandler.xboxinputhandler.SaveMapping();
            }
            else
            {
                HIDInputHandler hid = HIDInputHandler.hidinputhandler;
                // An HID binding also keeps the origin and maximum seen, needed to read axes.
                hid.BindingMap[parameter] = new HIDInputHandler.Binding(hid.controlMoved, hid.origin, hid.maximum);
                hid.SaveMapping();
            }
        }
        isRemapping = OptionControl.controlCapture = _remapKeyPressed = _isMappingHIDAxis = false;
        _remapTimeout = 0f;
        OptionControl.optioncontrol.RefreshControllerStatusIndicators();
        OptionControl.optioncontrol.StartCoroutine(OptionControl.optioncontrol.TwiddleControls());
    }
}
