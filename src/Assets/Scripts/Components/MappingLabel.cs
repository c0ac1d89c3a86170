/*
 * Shows the name of the control parameter being bound and turns vertical drags or d-pad input into
 * a shared drag offset and anchor on ControlHUD. UpdateGUI starts the fade and slide coroutines,
 * and when the tile is visible it also restarts the grip animation from its first phase.
 * UpdateLabel redraws the text from ControlHUD.dragOffset on each call. GripHandleAnim blinks the
 * two grip textures, slides them out to the label edges, fades them, and starts itself again
 * whenever one of its loops ran.
 */
using System.Collections;
using UnityEngine;

public class MappingLabel : GUITile
{
    #region Overrides
    
    public override void Awake()
    {
        // The text stays invisible until the fade runs. The unscaled font size is kept so that
        // each rescale starts from it and repeated UIScale changes do not compound.
        base.Awake();

        _text.color = Color.clear;
        _textFontSize = _text.fontSize;
        _text.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);

        labelHeight = screenRect.height;
        _endPosition = transform.localPosition;
        // The tile appears by sliding from 0.3 units above its resting position down into place.
        _startPosition = _endPosition + Vector3.up * 0.3f;
    }

    public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
    {
        if (!ControlRemapper.controlremapper.isRemapping && !OptionControl.optioncontrol._testMode)
        {
            // With d-pad input the offset is left alone and the anchor is the negated direction.
            // Otherwise the drag accumulates, and the anchor is the offset in label heights,
            // rounded and clamped. For example, with labelHeight 40, an offset of 25 gives 0.625,
            // which rounds to 1; an offset of 70 gives 2, which is clamped to 1.
            ControlHUD.dragOffset += dPadInput != 0 ? 0f : dragRelative.y;
            ControlHUD.dragAnchor = dPadInput != 0 ? -dPadInput : Mathf.Clamp(Mathf.RoundToInt(ControlHUD.dragOffset / labelHeight), -1, 1);
            ControlHUD.dragging = dPadInput == 0;
        }
        base.OnDrag(dragAbsolute, dragRelative, dPadInput);
    }

    public override void OnRelease()
    {
        // Clears the flag that OnDrag sets for pointer drags.
        ControlHUD.dragging = false;
        base.OnRelease();
    }

    #endregion

    #region Public Methods

    public void UpdateGUI()
    {
        StartCoroutine(AnimateVisibility());
        StartCoroutine(AnimateOrnamentVisibility());

        if (visible)
        {
            gripBlink = 0f;
            gripSlide = 0f;
            // A nonzero start lets the fade loop in GripHandleAnim run at least once, even when
            // the grips are not to be shown.
            gripAlpha = 0.01f;
            StartCoroutine(GripHandleAnim());
        }
        else
        {
            // Hidden labels drop their grips at once, with no animation.
            rightGrip.color = leftGrip.color = GUIMain.guimain.clearColor;
        }
    }

    public void UpdateLabel()
    {
        var option = OptionControl.optioncontrol;
        _text.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);
        _text.text = option.parameterNames[option.currentBindingParameter];
        _text.pixelOffset = new Vector2(0f, ControlHUD.dragOffset);
        // The text follows the drag and fades linearly, from full at zero offset to gone at a
        // third of a label height. For example, with labelHeight 60 and offset 10, the ratio is
        // 0.167 and the alpha is about 0.49, before it is scaled by visibility.
        var _alpha = Mathf.InverseLerp(0.33f, 0f, Mathf.Abs(ControlHUD.dragOffset / labelHeight));
        _text.color = new Color(_textColor.r, _textColor.g, _textColor.b, _alpha * visibility);
    }
    #endregion

    #region Private Methods

    private IEnumerator GripHandleAnim()
    {
        var showGrips = OptionControl.showControlGUI && !OptionControl.controlCapture && visible;
        // The screen rect is read once, so the grips keep their positions even if the label moves
        // during this run.
        var MappingLabelRect = guiTexture.GetScreenRect();
        bool fallThrough = true;
        var animSpeed = 3.0f;

        // Blink phase: with animSpeed 3, gripBlink goes from 0 to 1 in about a third of a second
        // of unscaled time. The grips are white while round(gripBlink*6) is even, and they sit
        // inset by 5% of the label width.
        while(showGrips && gripBlink < 1f)
        {
            yield return null;
            showGrips = OptionControl.showControlGUI && !OptionControl.controlCapture && visible;
            gripAlpha = 0f;
            gripBlink = Mathf.Min(1f, gripBlink + Time.unscaledDeltaTime * animSpeed);
            rightGrip.color = (leftGrip.color = gripBlink < 1f && Mathf.Round(gripBlink * 6.0f) % 2.0f == 0 ? Color.white : Color.clear);
            leftGrip.pixelInset = new Rect(-8f + MappingLabelRect.xMin + MappingLabelRect.width * 0.05f, -32f, 64f, 64f);
            rightGrip.pixelInset = new Rect(-56f + MappingLabelRect.xMax - MappingLabelRect.width * 0.05f, -32f, 64f, 64f);
            gripSlide = 0f;
            fallThrough = false;
        }
        
        // Slide phase: this runs only once the blink has reached its target. A cubic ease moves
        // the grips from the 5% inset out to the label edges, and alpha follows the slide.
        while(gripSlide != (showGrips ? 1 : 0) && gripBlink == (showGrips ? 1 : 0))
        {
            yield return null;
            showGrips = OptionControl.showControlGUI && !OptionControl.controlCapture && visible;
            gripAlpha = gripSlide = Mathf.MoveTowards(gripSlide, showGrips ? 1 : 0, Time.unscaledDeltaTime * animSpeed);
            rightGrip.color = (leftGrip.color = Color.Lerp(GUIMain.guimain.clearColor, GUIMain.guimain.normalColor, Mathf.Pow(gripAlpha, 0.333f) * visibility));
            leftGrip.pixelInset = new Rect(-8f + MappingLabelRect.xMin + 0.05f * MappingLabelRect.width * Mathf.Pow(1f - gripSlide, 3f), -32f, 64f, 64f);
            rightGrip.pixelInset = new Rect(-56f + MappingLabelRect.xMax - 0.05f * MappingLabelRect.width * Mathf.Pow(1f - gripSlide, 3f), -32f, 64f, 64f);
            fallThrough = false;
        }
        
        // Fade phase: alpha moves to its target and the grips stay where they are. When alpha
        // reaches zero the slide resets, so the next showing slides again.
        while(gripAlpha != (showGrips ? 1 : 0))
        {
            yield return null;
            showGrips = OptionControl.showControlGUI && !OptionControl.controlCapture && visible;
            gripAlpha = Mathf.MoveTowards(gripAlpha, showGrips ? 1 : 0, Time.unscaledDeltaTime * animSpeed);
            rightGrip.color = (leftGrip.color = Color.Lerp(GUIMain.guimain.clearColor, GUIMain.guimain.normalColor, Mathf.Pow(gripAlpha, 0.333f) * visibility));
            fallThrough = false;
            if (gripAlpha == 0f) gripSlide = 0f;
        }

        showGrips = OptionControl.showControlGUI && !OptionControl.controlCapture && visible;
        // This waits only when none of the loops above ran, and it ends without restarting once
        // the visibility-scaled alpha stops matching the target.
        while (fallThrough && gripAlpha * visibility * visibility != (showGrips ? 1 : 0))
        {
            yield return null;
            showGrips = OptionControl.showControlGUI && !OptionControl.controlCapture && visible;
        }

        if(!fallThrough)
        {
            // After any animation, the final color is set again and the coroutine restarts, so the
            // grips keep tracking changes in showControlGUI, controlCapture and visibility.
            rightGrip.color = (leftGrip.color = showGrips ? leftGrip.color : GUIMain.guimain.clearColor);
            StartCoroutine(GripHandleAnim());
        }
    }
    #endregion

    #region Fields

    [SerializeField] private GUIText _text;
    private int _textFontSize;
    [SerializeField] private Color _textColor;

    public GUITexture leftGrip, rightGrip;

    /// <summary>
    /// These are progress values from 0 to 1. UpdateGUI resets them and GripHandleAnim advances
    /// them.
    /// </summary>
    private float gripBlink, gripSlide, gripAlpha;
    /// <summary>
    /// The tile height taken in Awake, used as the unit for the drag offset in OnDrag and
    /// UpdateLabel.
    /// </summary>
    public float labelHeight;

    private Vector3 _endPosition, _startPosition;

    #endregion

    #region Unity Event Animations

    private IEnumerator AnimateOrnamentVisibility()
    {
        // The loop runs until visibility reaches 1 or 0 to match visible. Each frame, the text
        // alpha follows visibility, and the tile and text move between the start and end positions
        // with cube-root easing.
        while(visibility != (visible ? 1 : 0))
        {
            yield return null;
            _text.color = new Color(_textColor.r, _textColor.g, _textColor.b, visibility);
            var easedVisibility = Mathf.Pow(visibility, 0.333f);
            _text.transform.localPosition = (transform.localPosition = Vector3.Lerp(_startPosition, _endPosition, easedVisibility));
            
            if (hacks.snapTitleToTileOnOpen && visible)
            {
                TitleTexture.anchorTile = this;
            }
        }
        // After the loop, values are snapped to their end state. Hidden text is disabled.
        _text.color = visible ? _textColor : Color.clear;
        _text.transform.localPosition = (transform.localPosition = visible ? _endPosition : _startPosition);
        _text.enabled = visible;
        _text.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);
        
        if (hacks.snapTitleToTileOnOpen && visible)
        {
            TitleTexture.anchorTile = this;
        }
    }
    #endregion
}
