/*
 * Shows one title image on the main menu. It picks an entry of titleLayouts by matching each
 * layout's tile against GUIMain's currently opened parent, and fades and collapses the image while
 * swapping between layouts. AnimateTitle runs every frame and does all of this work: it chooses
 * the pending title, hides the old one, swaps, and places the image either inside its tile or at
 * the static titleAnchor. titleAnchor is recomputed from anchorTile by RecalculateTilePixelInset,
 * which the anchorTile setter and the layout-change countdown both call.
 */
using UnityEngine;
using System.Collections;

public class TitleTexture : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static members read through it, so they do nothing until an instance has
    /// woken.
    /// </summary>
    public static TitleTexture titletexture;

    private float width;
    private float height;
    private Vector2 anchor;

    /// <summary>
    /// Indexed by the TitleType value, so it needs at least as many entries as TitleType has
    /// members, in the same order.
    /// </summary>
    [SerializeField] private TitleLayout[] titleLayouts;

    private TitleType _currentTitle;
    private TitleType _pendingTitle;

    private static GUITile _anchorTile;
    private static Vector2 _titleAnchor;

    /// <summary>
    /// Number of upcoming frames that still recompute titleAnchor; OnLayoutChange sets it to 32 and
    /// AnimateTitle counts it down.
    /// </summary>
    private int _layoutChanged;
    private bool _isAnimating;

    void Awake()
    {
        titletexture = this;
        _currentTitle = TitleType.stratO; 
        _pendingTitle = _currentTitle;
    }

    private void OnEnable() { EventManager.onLayoutChange += new EventManager.OnLayoutChange(OnLayoutChange); }
    private void OnDisable() { EventManager.onLayoutChange -= new EventManager.OnLayoutChange(OnLayoutChange); }

    private static void RecalculateTilePixelInset()
    {
        if (!titletexture) { return; }

        // While a title swap is pending, the recompute is deferred by adding a frame to the
        // countdown. AnimateTitle's decrement cancels that add, so the recompute waits until the
        // swap finishes.
        if (titletexture._pendingTitle != titletexture._currentTitle)
        {
            titletexture._layoutChanged++;
            return;
        }

        // Anchor is the tile's screen-rect corner offset by hacks.titleAnchor, used as a fraction
        // of the tile's pixel size. With no tile the anchor falls back to the screen centre.
        if (anchorTile != null) { titleAnchor = anchorTile.guiTexture.GetScreenRect().min + Vector2.Scale(anchorTile.hacks.titleAnchor, new Vector2(anchorTile.guiTexture.pixelInset.width, anchorTile.guiTexture.pixelInset.height)); }
        else { titleAnchor = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f); }
    }
    static public GUITile anchorTile
    {
        get
        {
            return _anchorTile;
        }
        set
        {
            _anchorTile = value;
            RecalculateTilePixelInset();
        }
    }

    static public Vector2 titleAnchor
    {
        get
        {
            return _titleAnchor;
        }
        set
        {
            _titleAnchor = value;
        }
    }

    void OnLayoutChange()
    {
        // Size comes from the current texture, so it must be recomputed whenever the texture
        // changes; Start therefore assigns the texture before calling this.
        width = guiTexture.texture.width * GUIMain.UIScale;
        height = guiTexture.texture.height * GUIMain.UIScale;

        _layoutChanged = 32;
    }

    public void ChangeSubTexture(int textureIndex)
    {
        // Only records the index; AnimateTitle notices the change on its next frame, wraps it by
        // the texture count and fades the new texture in.
        titleLayouts[((int)_currentTitle)].textureIndex = textureIndex;
    }

    void Start()
    {
        guiTexture.texture = titleLayouts[(int)_currentTitle].textures[titleLayouts[(int)_currentTitle].textureIndex].texture;
        anchor = titleLayouts[(int)_currentTitle].textures[titleLayouts[(int)_currentTitle].textureIndex].anchor;

        OnLayoutChange();

        _isAnimating = false;

        StartCoroutine(AnimateTitle());

        GUIMainMenu._guiMainMenu.RollCredits();
    }

    private IEnumerator AnimateTitle()
    {
        // Guards against a second concurrent run; the flag is never cleared, so the loop runs for
        // the object's lifetime.
        if (_isAnimating) { yield break; } _isAnimating = true;

        // animLerp is the hide amount: 0 is fully shown, 1 is hidden, with the height collapsed to
        // zero.
        float animLerp = 1;

        int textureIndex = titleLayouts[(int)_currentTitle].textureIndex;
        int textureIndex_ = textureIndex;

        float opacity = 1;

        while (true)
        {
            TitleType _oldTitle = _pendingTitle;

            // Defaults to stratO unless a layout's tile is the opened parent.
            _pendingTitle = TitleType.stratO;

            for (int i = 0; i < System.Enum.GetValues(typeof(TitleType)).Length; i++)
            {
                if (GUIMain.guimain.currentOpenedParent == titleLayouts[i].tile) { _pendingTitle = (TitleType)i; break; }
            }

            // MoveTowards guarantees reaching exactly 0 or 1, which the equality test below relies
            // on; the Lerp only speeds the approach.
            animLerp = Mathf.MoveTowards(animLerp, _currentTitle == _pendingTitle ? 0 : 1, Time.unscaledDeltaTime * 5);
            animLerp = Mathf.Lerp(animLerp, _currentTitle == _pendingTitle ? 0 : 1, Time.unscaledDeltaTime * 5);
            if (animLerp == 1)
            {
                _currentTitle = _pendingTitle;
                // Returning to the stratO title clears anchorTile, which through its setter moves
                // titleAnchor back to the screen centre.
                if (_currentTitle == TitleType.stratO && anchorTile) { anchorTile = null; }

                // -1 never equals a real index, so the new layout's texture is loaded just below
                // without restarting the fade.
                textureIndex_ = -1;

                if (_currentTitle == TitleType.stratO) { GUIMainMenu._guiMainMenu.RollCredits(); }
                else { GUIMainMenu._guiMainMenu.StopCredits(); }
            }

            textureIndex = titleLayouts[(int)_currentTitle].textureIndex % titleLayouts[(int)_currentTitle].textures.Length;
            if (textureIndex != textureIndex_)
            {
                guiTexture.texture = titleLayouts[(int)_currentTitle].textures[textureIndex].texture;
                anchor = titleLayouts[(int)_currentTitle].textures[textureIndex].anchor;

                // A texture change within the same title snaps to hidden so the new image grows
                // back in; after a title swap, animLerp is already 1.
                if (textureIndex_ != -1) { animLerp = 1; }

                textureIndex_ = textureIndex;
            }

            // Fades out slowly, at 0.3 per second, while credits show, and back in at 1 per
            // second.
            opacity = Mathf.MoveTowards(opacity, GUIMainMenu._guiMainMenu.creditsScroller.visible ? 0 : 1, Time.deltaTime * (GUIMainMenu._guiMainMenu.creditsScroller.visible ? 0.3f : 1));

            // Alpha runs from 0.025 to 0.5 with opacity, then is blended to zero by animLerp.
            guiTexture.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, Mathf.SmoothStep(0.025f, 0.5f, opacity)), new Color(0.5f, 0.5f, 0.5f, 0), animLerp);

            titleLayouts[(int)_currentTitle].alignToTile = titleLayouts[(int)_currentTitle].tile;

            TitleLayout currentTitleLayout = titleLayouts[(int)_currentTitle];
            Vector2 dimensions = new Vector2(width * currentTitleLayout.positionScaleAdjustment.width, height * currentTitleLayout.positionScaleAdjustment.height * Mathf.Lerp(1, 0, animLerp));
            Rect idealPixelInset;
            if (titleLayouts[(int)_currentTitle].lockedTileAlign)
            {
                Rect tileScreenRect = titleLayouts[(int)_currentTitle].tile.guiTexture.GetScreenRect();
                // Positions by fraction within the tile's rect minus its borders. For example, a
                // tile spanning x 100 to 300 with 10-pixel borders and adjustment x 0.5 gives 200,
                // then the anchor shifts the image left by dimensions.x times anchor.x.
                idealPixelInset = new Rect(Mathf.Lerp(tileScreenRect.min.x + titleLayouts[(int)_currentTitle].tile.guiTexture.border.left, tileScreenRect.max.x - titleLayouts[(int)_currentTitle].tile.guiTexture.border.right, currentTitleLayout.positionScaleAdjustment.x) - dimensions.x * anchor.x, Mathf.Lerp(tileScreenRect.min.y + titleLayouts[(int)_currentTitle].tile.guiTexture.border.bottom, tileScreenRect.max.y - titleLayouts[(int)_currentTitle].tile.guiTexture.border.top, currentTitleLayout.positionScaleAdjustment.y) - dimensions.y * anchor.y, dimensions.x, dimensions.y);
            }
            else
            { 
                idealPixelInset = new Rect(titleAnchor.x - dimensions.x * anchor.x, titleAnchor.y - dimensions.y * anchor.y, dimensions.x, dimensions.y);
            }

            guiTexture.pixelInset = new Rect((_oldTitle != _pendingTitle || titleLayouts[(int)_currentTitle].alignToTile == titleLayouts[(int)_currentTitle].tile) ? idealPixelInset.x : Mathf.Lerp(guiTexture.pixelInset.x, idealPixelInset.x, Time.unscaledDeltaTime * 20), idealPixelInset.y, idealPixelInset.width, idealPixelInset.height);

            // Decrements after the call, so a deferred recompute, which added one, leaves the
            // count unchanged.
            if (_layoutChanged > 0)
            {
                RecalculateTilePixelInset();

                _layoutChanged--;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Member order must match the order of titleLayouts, since values are cast to indices both
    /// ways.
    /// </summary>
    private enum TitleType { stratO, acOustics, cOntrols, Optics, missiOns }

    [System.Serializable]
    public class TitleLayout
    {
        public GUITile tile;
        public GUITile alignToTile;
        public bool lockedTileAlign;

        public bool alignPositionX;
        public bool alignPositionY;

        public int textureIndex;
        public AnchoredTexture[] textures;

        public Rect positionScaleAdjustment;

        public bool useScreenSize;
    }

    [System.Serializable]
    public class AnchoredTexture 
    {
        public Texture texture;
        public Vector2 anchor;
    }
 }
