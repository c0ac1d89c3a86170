/*
 * A color-blind toggle kept in the static _isColorBlind, saved to PlayerPrefs, and shown through
 * hacks.useOverrideTexture. A click flips it. A drag or d-pad step sets it outright: a positive
 * row turns it on and a negative one turns it off. Sound and saving happen only on a real change
 * when dragging, but a click always plays the sound and saves.
 */
using UnityEngine;

public class OptionColorBlind : GUITile
{
    public override void Awake()
    {
        // The static instance is set before base.Awake runs.
        optioncolorblind = this;
        base.Awake();
        LoadPrefs();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    private void SavePrefs()
    {
        PlayerPrefs.SetInt("options._isColorBlind", _isColorBlind ? 1 : 0);
    }

    private void LoadPrefs()
    {
        _isColorBlind = PlayerPrefs.GetInt("options._isColorBlind", 0) > 0;
        hacks.useOverrideTexture = _isColorBlind;
    }

    public override void OnClick(Vector2 clickPosition, bool MouseClick = false)
    {
        _isColorBlind = !_isColorBlind;
        GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick, false);
        hacks.useOverrideTexture = _isColorBlind;
        SavePrefs();
        base.OnClick(clickPosition, false);
    }

    public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
    {
        if (dragged)
        {
            _dragOffset += dragRelative.y;
        }
        else
        {
            _dragOffset = dragRelative.y;
        }
        // About 24 units of drag, or one d-pad press, makes a row. D-pad input is negated, so a
        // d-pad value of 1 gives -1, which turns the mode off.
        var offsetRow = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24f);

        if (offsetRow != 0)
        {
            _dragOffset = 0f;
            var currentBlind = _isColorBlind;
            _isColorBlind = offsetRow > 0 ? true : false;

            if (currentBlind != _isColorBlind)
            {
                GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick, false);
                hacks.useOverrideTexture = _isColorBlind;
                SavePrefs();
            }
        }
        base.OnDrag(dragAbsolute, dragRelative, dPadInput);
    }
    public static OptionColorBlind optioncolorblind = null;

    /// <summary>
    /// Shared across instances and loaded from PlayerPrefs in Awake.
    /// </summary>
    public static bool _isColorBlind;
    private float _dragOffset;
}
