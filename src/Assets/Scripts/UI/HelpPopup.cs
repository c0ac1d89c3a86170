/*
 * Shows a help balloon beside a GUI tile, fading it in and later growing it to hold extended text.
 * GetPopup looks up the tile in the first language's popups and calls ShowPopup, which sets the
 * text, lays out the balloon and starts AnimateOpacity. HidePopup clears visible and stops any
 * growth, and that coroutine then fades out and switches the elements off. While the popup stays
 * up, AnimateOpacity counts down delayPopup and then showExtendedTextDelay, after which
 * LerpTextBalloon animates the background from the short-text size to the extended-text size.
 * Awake must run first to register the singleton and capture the base font size.
 */
using UnityEngine;
using System.Collections;

public class HelpPopup : MonoBehaviour
{
    public static HelpPopup helpPopup;

    public enum Localization
    {
        English,
    }

    public enum PopupDirection
    {
        East,
        EastNorthEast,
        NorthNorthEast,
        North,
        NorthNorthWest,
        WestNorthWest,
        West,
        WestSouthWest,
        SouthSouthWest,
        South,
        SouthSouthEast,
        EastSouthEast,
    }
    [System.Serializable]
    public class Popup
    {
        public GUITile targetTile;
        public string text;
        public string extendedText;
        public Color textColor;
        public Color backgroundColor;
        public PopupDirection direction;
        /// <summary>
        /// Fractions of the target tile's screen rect where the balloon is anchored.
        /// </summary>
        public Vector2 anchor;
    }

    [System.Serializable]
    public class Language
    {
        [SerializeField]
        public Popup[] popups;
    }

    [System.Serializable]
    public class Balloon
    {
        public enum ExtendedBorder
        {
            none,
            east,
            north,
            west,
            south,
        }
        public Texture popupBGTexture;
        public bool offsetUsesPixelsX;
        public bool offsetUsesPixelsY;
        public Vector2 offset;
        public ExtendedBorder extendedBorder;
    }

    [SerializeField] private GUIText guitext;
    /// <summary>
    /// Indexed by the PopupDirection value, so it needs an entry for every direction in enum order.
    /// </summary>
    [SerializeField] private Balloon[] balloons;
    public Language[] languages;

    private bool visible;
    /// <summary>
    /// Alpha factor from 0 to 1, moved toward 1 while visible and toward 0 otherwise.
    /// </summary>
    private float opacity;
    /// <summary>
    /// Guard flags that keep only one copy of each coroutine running; they are cleared by hand when
    /// a routine is stopped, since its last line then never runs.
    /// </summary>
    private bool _isAnimatingOpacity;
    private bool _lerpTextBalloon;
    /// <summary>
    /// Handle kept so HidePopup and ShowPopup can stop the balloon animation.
    /// </summary>
    private IEnumerator _lerpTextBalloonRoutine;
    private float showExtendedTextDelay;
    /// <summary>
    /// Counts down only while AnimateOpacity runs; while above 0 it holds back the extended-text
    /// countdown, and reaching 0 triggers a fresh layout.
    /// </summary>
    public float delayPopup = 0;

    private Popup currentPopup;

    /// <summary>
    /// Base font size read in Awake, so each UIScale is applied to the original size rather than to
    /// an already scaled one.
    /// </summary>
    private int _fontSize;

    public void GetPopup(GUITile guitile)
    {
        bool noMatchFound = true;
        // Only the first language is searched; a tile with no popup hides any current one.
        for (int i = 0; i < languages[0].popups.Length; i++)
        {
            if (languages[0].popups[i].targetTile == guitile)
            {
                ShowPopup(i);
                noMatchFound = false;
                break;
            }
        }

        if (noMatchFound)
            HidePopup();
    }

    public void HidePopup()
    {
        visible = false;
        // Keeps the next popup's extended-text countdown from starting for 1.5 s of AnimateOpacity
        // time.
        delayPopup = 1.5f;
        if (_lerpTextBalloon)
        {
            if (_lerpTextBalloonRoutine != null)
                StopCoroutine(_lerpTextBalloonRoutine);
            _lerpTextBalloon = false;
        }
    }

    IEnumerator AnimateOpacity()
    {
        // ShowPopup starts this each time; later copies exit here while one is already running.
        if (_isAnimatingOpacity)
            yield break;

        _isAnimatingOpacity = true;

        guitext.enabled = true;
        guiTexture.enabled = true;

        while ((currentPopup != null) && ((opacity > 0) || (visible)))
        {
            if (delayPopup > 0)
            {
                delayPopup -= Time.unscaledDeltaTime;

                if (delayPopup <= 0)
                {
                    UpdatePopupLayout();
                }
            }
            else if (showExtendedTextDelay > 0)
            {
                showExtendedTextDelay -= Time.unscaledDeltaTime;

                if (showExtendedTextDelay <= 0)
                {
                    _lerpTextBalloonRoutine = LerpTextBalloon();
                    StartCoroutine(_lerpTextBalloonRoutine);
                }
            }

            // At 4 per second a full fade in or out takes 0.25 s of unscaled time.
            opacity = Mathf.MoveTowards(opacity, visible ? 1 : 0, Time.unscaledDeltaTime * 4);

            guitext.color = new Color(currentPopup.textColor.r, currentPopup.textColor.g, currentPopup.textColor.b, currentPopup.textColor.a * opacity);
            guiTexture.color = new Color(currentPopup.backgroundColor.r, currentPopup.backgroundColor.g, currentPopup.backgroundColor.b, currentPopup.backgroundColor.a * opacity);
            yield return null;
        }

        guitext.enabled = false;
        guiTexture.enabled = false;

        _isAnimatingOpacity = false;
    }

    IEnumerator LerpTextBalloon()
    {
        if (_lerpTextBalloon)
            yield break;

        _lerpTextBalloon = true;
        // Lays out once with the extended text to measure the large rect, then restores the short
        // text so the animation starts from the small one.
        Rect smallRect = guiTexture.pixelInset;
        // Rich-text size tags scaled by UIScale; at UIScale 1.5 the title is 48 and the extended
        // text 36.
        string extendedText = string.Format("<size={0}>{1}</size><size={2}>\n\n{3}</size>", Mathf.RoundToInt(32 * GUIMain.UIScale), currentPopup.text, Mathf.RoundToInt(24 * GUIMain.UIScale), currentPopup.extendedText);
        guitext.text = extendedText;
        UpdatePopupLayout();
        Rect largeRect = guiTexture.pixelInset;

        guitext.text = currentPopup.text;
        UpdatePopupLayout();

        float rectLerp = 0;
        while (rectLerp < 1)
        {
            guiTexture.pixelInset = new Rect(
                Mathf.SmoothStep(smallRect.xMin, largeRect.xMin, rectLerp),
                Mathf.SmoothStep(smallRect.yMin, largeRect.yMin, rectLerp),
                Mathf.SmoothStep(smallRect.width, largeRect.width, rectLerp),
                Mathf.SmoothStep(smallRect.height, largeRect.height, rectLerp)
                );
            yield return null;
            // At 3 per second the growth takes about a third of a second.
            rectLerp += Time.unscaledDeltaTime * 3;
        }

        guitext.text = extendedText;
        UpdatePopupLayout();

        _lerpTextBalloon = false;
    }

    private void UpdatePopupLayout()
    {
        GUITile targetTile = currentPopup.targetTile;
        Balloon balloon = balloons[(int)currentPopup.direction];

        guiTexture.texture = balloon.popupBGTexture;

        GUITexture targetTileTexture = targetTile.guiTexture;
        Rect popupRect = guitext.GetScreenRect();
        Rect targetWorldPosition = targetTileTexture.GetScreenRect();

        //popup anchor
        Vector2 popupFinalPosition = new Vector2(Mathf.Lerp(targetWorldPosition.xMin, targetWorldPosition.xMax, currentPopup.anchor.x), Mathf.Lerp(targetWorldPosition.yMin, targetWorldPosition.yMax, currentPopup.anchor.y));

        // Nine-slice borders: 64 on the extended side, 24 elsewhere.
        guiTexture.border = new RectOffset(balloon.extendedBorder == Balloon.ExtendedBorder.west ? 64 : 24, balloon.extendedBorder == Balloon.ExtendedBorder.east ? 64 : 24, balloon.extendedBorder == Balloon.ExtendedBorder.north ? 64 : 24, balloon.extendedBorder == Balloon.ExtendedBorder.south ? 64 : 24);
        // For a 200-pixel-wide text with an east extension this gives 200 + 24 + 64 = 288.
        float totalWidth = popupRect.width + guiTexture.border.left + guiTexture.border.right;
        float totalHeight = popupRect.height + guiTexture.border.top + guiTexture.border.bottom;

        Vector2 finalPopupBordersVector;

        //x offset
        if (balloon.offset.x < 0)
        {
            // A negative pixel offset counts back from the far edge, so -20 with a width of 288
            // gives 268; a negative fraction uses its absolute value, the same as a positive one.
            if (balloon.offsetUsesPixelsX)
                finalPopupBordersVector.x = totalWidth + balloon.offset.x;
            else
                finalPopupBordersVector.x = totalWidth * Mathf.Abs(balloon.offset.x);
        }
        else
        {
            if (balloon.offsetUsesPixelsX)
                finalPopupBordersVector.x = balloon.offset.x;
            else
                finalPopupBordersVector.x = totalWidth * balloon.offset.x;
        }

        //y offset
        if (balloon.offset.y < 0)
        {
            if (balloon.offsetUsesPixelsY)
                finalPopupBordersVector.y = totalHeight + balloon.offset.y;
            else
                finalPopupBordersVector.y = totalHeight * Mathf.Abs(balloon.offset.y);
        }
        else
        {
            if (balloon.offsetUsesPixelsY)
                finalPopupBordersVector.y = balloon.offset.y;
            else
                finalPopupBordersVector.y = totalHeight * balloon.offset.y;
        }

        // The extended side's extra 32 pixels are taken off the size, and for east or north the
        // rect is shifted by 32; the size never drops below the two borders.
        float horizontalExtendedOffset = (balloon.extendedBorder == Balloon.ExtendedBorder.west || balloon.extendedBorder == Balloon.ExtendedBorder.east) ? 32 : 0;
        float verticalExtendedOffset = (balloon.extendedBorder == Balloon.ExtendedBorder.north || balloon.extendedBorder == Balloon.ExtendedBorder.south) ? 32 : 0;

        //shape
        float xOffset = balloon.extendedBorder == Balloon.ExtendedBorder.east ? 32 : 0;
        float yOffset = balloon.extendedBorder == Balloon.ExtendedBorder.north ? 32 : 0;
        guiTexture.pixelInset = new Rect(popupFinalPosition.x - finalPopupBordersVector.x + xOffset, popupFinalPosition.y - finalPopupBordersVector.y + yOffset, Mathf.Max(guiTexture.border.left + guiTexture.border.right, totalWidth - horizontalExtendedOffset), Mathf.Max(guiTexture.border.top + guiTexture.border.bottom, totalHeight - verticalExtendedOffset));

        guitext.pixelOffset = guiTexture.pixelInset.center;
    }

    private void ShowPopup(int currentPopupIndex)
    {
        visible = true;
        currentPopup = languages[0].popups[currentPopupIndex];

        guitext.text = currentPopup.text;
        guitext.fontSize = Mathf.RoundToInt(_fontSize * GUIMain.UIScale);
        // No extended text means the countdown never starts and the balloon never grows.
        showExtendedTextDelay = currentPopup.extendedText == string.Empty ? 0 : 1;

        // Stops a running growth so it cannot finish with the previous popup's extended text.
        if (_lerpTextBalloon)
        {
            if (_lerpTextBalloonRoutine != null)
                StopCoroutine(_lerpTextBalloonRoutine);
            _lerpTextBalloon = false;
        }

        UpdatePopupLayout();
        StartCoroutine(AnimateOpacity());
    }

    void Awake()
    {
        helpPopup = this;
        guitext.enabled = false;
        guiTexture.enabled = false;
        opacity = 0;
        visible = false;
        _fontSize = guitext.fontSize;
    }
}
