/*
 * Pause and quit button built on GUITile. Pressing it pauses the game, and a quick release toggles
 * pause relative to the state before the press. Holding it sets GUIMain's transition to
 * exit-to-menu while the fade timer runs up to 1. HandleControllerStartButton, polled from the
 * PauseThread coroutine, turns keyboard cancel and controller start or back into the same OnPress,
 * OnClick and OnRelease calls. State is shared through statics such as quitting, forcequit,
 * _hideGui and EventManager.paused, and on the Menu scene neither coroutine is started.
 */
using UnityEngine;
using System.Collections;

public class GUIPauseHandler: GUITile
{
    /// <summary>
    /// True while an exit hold is in progress; forcequit forces it on each PauseThread pass.
    /// </summary>
    public static bool quitting;
    public static bool forcequit;
    bool pauseButtonDown;
    /// <summary>
    /// Set to 0.75 on press and counted down in PauseThread only while quitting; a click with time
    /// left counts as a quick click.
    /// </summary>
    float quickClickTimer;
    /// <summary>
    /// Pause state at press time, used by OnRelease to toggle.
    /// </summary>
    bool startPaused;
    bool clicked;
    [SerializeField] bool alwaysDisabled;
    public static GUIPauseHandler guipausehandler = null;
    [SerializeField]
    private GUIText QuitNotifier;
    public static bool _hideGui;
    bool _ignoreStartButton;
    bool _cancelButton;
    bool _cancelPause;
    bool _useControllerStartButton;
    bool _PauseThread;
    bool _PauseButtonVisibility;

    void OnLayoutChange ()
    {
        QuitNotifier.fontSize = (int)(20 * GUIMain._UIScale);
        QuitNotifier.pixelOffset = new Vector2(-Screen.width * 0.5f, 0f);
    }

    public override void OnEnable ()
    {
        // Layout is applied before subscribing so the label is sized for the current screen at
        // once.
        OnLayoutChange();
        base.OnEnable();
        EventManager.onLayoutChange += OnLayoutChange;
    }

    public override void OnDisable ()
    {
        base.OnDisable();
        EventManager.onLayoutChange -= OnLayoutChange;
    }

    public override void Start ()
    {
        base.Start();
        noAutoHide = false;
        // A disabled handler is hidden with a transparent grey and starts no coroutines.
        if (alwaysDisabled)
        {
            visible = false;
            guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0f);
            return;
        }
        StartCoroutine(PauseThread());
        StartCoroutine(PauseButtonVisibility());
    }

    public override void Awake ()
    {
        base.Awake();
        guipausehandler = this;
        // Awake runs before Start, so the flag set here is seen there.
        if (Application.loadedLevelName == "Menu")
            alwaysDisabled = true;
        // These statics outlive a scene load, so they are reset for each new handler.
        forcequit = false;
        quitting = false;
        pauseButtonDown = false;
        EventManager.paused = false;
        startPaused = false;
        _PauseThread = false;
        tilestate = TileState.disabled;
    }

    public override void OnPress ()
    {
        base.OnPress();
        clicked = false;
        pauseButtonDown = true;
        quickClickTimer = 0.75f;
        // Pausing with start from a running game hides the GUI and does not begin quitting;
        // pressing while paused, or by mouse, back or cancel, begins the quit hold. Paused is
        // forced true here and OnRelease decides the final state.
        _hideGui = !EventManager.paused && InputHandler.inputhandler.playercontrolstate.start;
        quitting = EventManager.paused || !InputHandler.inputhandler.playercontrolstate.start;
        startPaused = EventManager.paused;
        EventManager.paused = true;
        tilestate = TileState.invalid;
    }

    void HandleControllerStartButton ()
    {
        // Input is only handled while GUIMain's autoFade is on.
        if (!GUIMain.guimain.autoFade)
            return;
        // While controls are being remapped or tested, the handler releases, stays paused and
        // ignores start for the next poll.
        if (ControlRemapper.controlremapper.isRemapping || OptionControl.optioncontrol._testMode)
        {
            OnRelease();
            EventManager.paused = true;
            _ignoreStartButton = true;
            tilestate = TileState.normal;
            return;
        }
        // _cancelPause is latched only on the frame cancel goes down, because _cancelButton still
        // holds the previous frame's value; it is true unless paused with the top-level parent
        // closed.
        if (!_cancelButton) //check before determining cancelbutton
        {
            if (KeyInputHandler.keyinputhandler.playercontrolstate.cancel || (XboxInputHandler.xboxinputhandler.playercontrolstate.cancel &&
                EventManager.paused))
            {
                _cancelPause = !EventManager.paused || !GUIMain.guimain._closedTopLevelParent;
            }
        }
        _cancelButton = KeyInputHandler.keyinputhandler.playercontrolstate.cancel || (XboxInputHandler.xboxinputhandler.playercontrolstate.cancel && EventManager.paused);
        if (!_cancelButton)
            _cancelPause = false;
        
        if (!pauseButtonDown)
        {
            if (_cancelPause && _cancelButton || InputHandler.inputhandler.playercontrolstate.start || XboxInputHandler.xboxinputhandler.playercontrolstate.back || KeyInputHandler.keyinputhandler.playercontrolstate.cancel)
            {
                if (!_ignoreStartButton)
                {
                    _useControllerStartButton = true;
                    OnPress();
                    return;
                }
            }
        }
        // Releases when every button is up, unless a latched cancel is still held; OnClick comes
        // before OnRelease so the quick-click window is judged before release.
        if (pauseButtonDown)
            if (!_cancelPause || !_cancelButton)
                if (!InputHandler.inputhandler.playercontrolstate.start && !XboxInputHandler.xboxinputhandler.playercontrolstate.back && !KeyInputHandler.keyinputhandler.playercontrolstate.cancel && !_ignoreStartButton)
                {
                    OnClick(Vector2.zero, false);
                    OnRelease();
                    return;
                }
        _ignoreStartButton = false;
    }

    IEnumerator PauseThread ()
    {
        if (_PauseThread)
            yield break;
        _PauseThread = true;
        // After a one-second delay the outer loop idles, polling input each frame until quitting
        // becomes true.
        yield return new WaitForSeconds(1f);
        while (GUIMain._FadeTimer < 1f)
        {
            quitting = forcequit ? true : quitting;
            while (!quitting) {
                _useControllerStartButton = false;
                HandleControllerStartButton();
                yield return null;
            }
            // The hold restarts from a zero fade timer; the inner loop ends when the timer reaches
            // 1, or once quitting stops and the timer is back at 0.
            GUIMain._FadeTimer = 0f;
            while (GUIMain._FadeTimer < 1f && (quitting || GUIMain._FadeTimer > 0f))
            {
                yield return null;
                // Holds started by a controller keep polling so that letting go of the button
                // still triggers a release.
                if (_useControllerStartButton)
                    HandleControllerStartButton();
                quitting = forcequit ? true : quitting;
                if (quitting)
                {
                    quickClickTimer -= Time.unscaledDeltaTime;
                    GUIMain.transition = GUIMain.Transition.exitToMenu;
                }
                else
                    GUIMain.transition = GUIMain.Transition.none;
            }

            yield return null;
        }

        // Cleared so OnDrag can start the loop again.
        _PauseThread = false;
    }

    IEnumerator PauseButtonVisibility()
    {
        if (_PauseButtonVisibility)
            yield break;
        _PauseButtonVisibility = true;
        var fullWhite = new Color(1, 1, 1, 0.5f);
        while (true)
        {
            yield return null;
            var visible_ = visible;
            // Shown while the mouse was recently moved, or while paused without a start-button
            // pause hiding the GUI.
            visible = EventManager.showMouseTime > 0f || (EventManager.paused && !_hideGui);
            if (visible != visible_)
            {
                QuitNotifier.enabled = visible;
                QuitNotifier.text = "Hold " + (InputHandler.inputhandler.controller == InputHandler.Controller.xbox ? "Back" : "ESC") + " to exit.";
                ShowGUI();
            }
            // The hint follows the tile's visibility and reaches at most half-opaque white.
            QuitNotifier.enabled = visibility > 0;
            if (QuitNotifier.enabled)
                QuitNotifier.color = Color.Lerp(Color.clear, fullWhite, visibility);
        }
    }
    
    public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
    {
        base.OnDrag(dragAbsolute, dragRelative, dPadInput);
        bool notbefore = quitting;
        // Dragging off the button cancels the quit hold, and dragging back on restarts
        // PauseThread, whose flag prevents duplicates; the timer is zeroed so a drag never ends as
        // a quick click.
        quitting = guiTexture.HitTest(Input.mousePosition);
        tilestate = quitting ? TileState.press : TileState.normal;
        quickClickTimer = 0f;
        if (quitting && !notbefore)
        {
            StartCoroutine(PauseThread());
        }
    }

    public override void OnClick (Vector2 clickPosition, bool MouseClick = false)
    {
        base.OnClick(clickPosition, false);
        clicked = (quickClickTimer > 0f);
    }

    public override void OnRelease ()
    {
        _hideGui = false;
        quitting = false;
        pauseButtonDown = false;
        if (clicked)
        {
            // A quick click inverts the pre-press state, so pressing while paused resumes; a long
            // hold leaves the game paused, and otherwise paused keeps the value OnPress set.
            EventManager.paused = !startPaused;
        } else if (quickClickTimer <= 0f)
        {
            EventManager.paused = true;
        }        
        tilestate = EventManager.paused ? TileState.normal : TileState.active;
        base.OnRelease();
    }
}
