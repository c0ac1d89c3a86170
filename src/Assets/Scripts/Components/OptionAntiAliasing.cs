/*
 * Keeps an applied anti-aliasing mode that is saved to PlayerPrefs and a pending mode chosen by
 * dragging. Drags and d-pad steps change only the pending mode. A click or hiding the tile commits
 * it through ApplyAntiAliasing, which saves only when the mode changed and sets
 * QualitySettings.antiAliasing. The tile state and override texture show the pending mode against
 * the applied one.
 */
using UnityEngine;

public class OptionAntiAliasing : GUITile
{
    #region Enums

    /// <summary>
    /// The declaration order matters, because OnDrag steps through these values by integer index.
    /// </summary>
    private enum AntiAliasing
    {
        off,
        AA2x,
        AA4x,
        AA8x
    }
    #endregion

    #region Overrides

    public override void Awake()
    {
        base.Awake();
        optionantialiasing = this;

        LoadPrefs();
    }
    public override void OnHide()
    {
        ApplyAntiAliasing();
        base.OnHide();
    }

    public override void OnClick(Vector2 clickPosition, bool MouseClick = false)
    {
        ApplyAntiAliasing();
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
        // Each step needs about 24 units of accumulated drag, and d-pad input counts as one step
        // in the opposite direction. For example, an offset of 13 rounds to one row.
        var offsetRow = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24f);

        if (offsetRow != 0)
        {
            _dragOffset = 0f;
            var currentAA = _pendingAAmode;
            var count = System.Enum.GetValues(typeof(AntiAliasing)).Length;
            var pendingAAmode = (int)_pendingAAmode + offsetRow;
            // The result is clamped to the valid range. From AA4x (2), a step of +1 gives AA8x
            // (3); another +1 gives 4, which clamps back to 3, so there is no change and no sound.
            _pendingAAmode = (AntiAliasing)(System.Math.Max(0, System.Math.Min(count - 1, pendingAAmode)));

            if (currentAA != _pendingAAmode)
            {
                GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick, false);
                UpdateAntiAliasing();
            }
        }
    }
    #endregion

    #region Public Methods

    public void ApplyAntiAliasing()
    {
        if (_aamode == _pendingAAmode)
        {
            UpdateAntiAliasing();
        }
        else
        {
            _aamode = _pendingAAmode;
            UpdateAntiAliasing();
            SavePrefs();
        }
        // Maps the mode to a sample count of 0, 2, 4 or 8.
        QualitySettings.antiAliasing = _aamode == AntiAliasing.off ? 0 : (_aamode == AntiAliasing.AA2x ? 2 :
            _aamode == AntiAliasing.AA4x ? 4 : _aamode == AntiAliasing.AA8x ? 8 : 0);
    }
    #endregion

    #region Private Methods

    private void UpdateAntiAliasing()
    {
        // Disabled when the pending mode is off, invalid while it differs from the applied mode,
        // and unselected once they match.
        tilestate = _pendingAAmode == AntiAliasing.off ? TileState.disabled : _aamode != _pendingAAmode ? TileState.invalid : TileState.unselected;
        // 4x and 8x use override textures, index 0 for 4x and 1 for 8x.
        hacks.useOverrideTexture = _pendingAAmode > AntiAliasing.AA2x;
        hacks.overrideTextureIndex = 
            _pendingAAmode == AntiAliasing.AA4x ? 0 : 1;
    }

    private void SavePrefs()
    {
        PlayerPrefs.SetInt("options.antialiasing", (int)_aamode);
    }

    private void LoadPrefs()
    {
        // Defaults to AA8x when no value is stored.
        _aamode = (AntiAliasing)PlayerPrefs.GetInt("options.antialiasing", (int)AntiAliasing.AA8x);
        _pendingAAmode = _aamode;
        ApplyAntiAliasing();
    }
    #endregion

    #region Fields

    public static OptionAntiAliasing optionantialiasing;
    private float _dragOffset;
    [SerializeField] private AntiAliasing _aamode = AntiAliasing.AA8x;
    private AntiAliasing _pendingAAmode = AntiAliasing.AA8x;

    #endregion
}
