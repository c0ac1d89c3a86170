/*
 * Drives one animated tile of a nested tile menu built on legacy GUITexture components. Tiles
 * whose hierarchy parent is also a tile unfold out of that parent's current rect in their open
 * direction. AnimateVisibility is the per-frame loop: it moves visibility toward the visible flag,
 * lays out the rect and calls SetTileAppearance, while ShowGUI and HideGUI only set that target
 * and start the loop. Clicks toggle open on tiles that have child tiles, and the open tree is
 * tracked in GUIMain.guimain.currentOpenedParent, which every tile shares. Subclasses add
 * behaviour by overriding the virtual On* hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// GUITile is a generic GUI tile with basic behaviours for animation and user interaction.

public class GUITile : MonoBehaviour {

	/// <summary>
	/// Shared by every tile: when true, north and south children align to the parent's left edge
	/// instead of its right edge.
	/// </summary>
	public static bool leftHandedGUI = false;
	
	[Header("Tile Settings")]
	public Texture[] textures;
	/// <summary>
	/// Captured in Awake after the scaled inset has been applied.
	/// </summary>
	public Rect screenRect;
	/// <summary>
	/// When set, ShowGUI leaves visible untouched, so a show broadcast does not reveal this tile.
	/// </summary>
	public bool noAutoShow;
	/// <summary>
	/// When set, HideGUI leaves visible untouched and Awake keeps the tile's starting visibility.
	/// </summary>
	public bool noAutoHide;
	/// <summary>
	/// Direction a child tile unfolds from its parent, or the direction a top-level tile slides
	/// when it opens.
	/// </summary>
	public OpenDirection opendirection = OpenDirection.north;
	/// <summary>
	/// Opens the tile on the frame its fade-in reaches full visibility; OnClick then never toggles
	/// it.
	/// </summary>
	public bool openAutomatically;
	public float dragDeadzone = 5f;
	
	[Header("D-Pad Navigation Ordering")]
	public GUITile northGUI;
	public GUITile eastGUI;
	public GUITile southGUI;
	public GUITile westGUI;
	
	public Rect UIRect
	{
	    get
	    {
	        return _UIRect;
	    }
	    // Setting the unscaled rect rebuilds the scaled rect and resets textureRect to it; for
	    // UIScale 2, (10, 20, 64, 32) becomes (20, 40, 128, 64).
	    set
	    {
	        _UIRect = value;
	        _UIScaledRect = new Rect (_UIRect.x * GUIMain.UIScale, _UIRect.y * GUIMain.UIScale, _UIRect.width * GUIMain.UIScale, _UIRect.height * GUIMain.UIScale);
			textureRect = _UIScaledRect;
	    }
	}
	public Rect _UIRect;
	
	public Rect UIScaledRect
	{
	    get
	    {
	        return _UIScaledRect;
	    }
	}
	public Rect _UIScaledRect;
	
	public enum OpenDirection { north, east, south, west, none };
	
	[System.Serializable]
	public class Hacks
	{
		public Vector2 layoutOffset = new Vector2(0f, 0f);
		/// <summary>
		/// Added to every laid-out position, scaled like the rects.
		/// </summary>
		public Vector2 UIlayoutOffset
		{
		    get
		    {
		        return layoutOffset * GUIMain.UIScale;
		    }
		}
		/// <summary>
		/// On a parent tile: widen it while a child unfolds, keeping its right edge fixed.
		/// </summary>
		public bool stretchToMatchChildEdge = false;
		/// <summary>
		/// Caps the stretched parent width; zero or less means no cap.
		/// </summary>
		public Vector2 maxSize = new Vector2 (0f, 0f);
		public Vector2 UImaxSize
		{
		    get
		    {
		        return maxSize * GUIMain.UIScale;
		    }
		}
		public bool noGUITextureBorder = false;
		/// <summary>
		/// -1 means use GUIMain's border; any other value sets all four sides. Ignored when
		/// noGUITextureBorder is set.
		/// </summary>
		public int customBorder = -1;
		public bool fastOpen = false;
		public bool permanentTile = false;
		public int mouseOverPriority;
		public bool ignoreClickOpenClose = false;
		/// <summary>
		/// Consumed by OnClick: the next click is swallowed and the flag cleared.
		/// </summary>
		public bool ignoreNextClick = false;
		public bool easyDPadAdjustments;
		public bool holdDownDPadToAdjust = false;
		public bool horizontalDPadAdjustments = false;
		public GUITexture customHitbox;
		public bool lockDPadNavigationNorth = false;
		public bool lockDPadNavigationSouth = false;
		public bool lockDPadNavigationEast = false;
		public bool lockDPadNavigationWest = false;
		public bool useOverrideTexture = false;
		public Texture[] overrideTexture;
		/// <summary>
		/// Used only when useOverrideTexture is set and the entry is non-null; must index into
		/// overrideTexture.
		/// </summary>
		public int overrideTextureIndex = 0;
		public AudioClip customHoverAudioClip;
		public bool customHoverFade;
		public bool customHoverLoop;
		public float customHoverVolume = 1f;
		public bool nonInteractive;
		public bool snapTitleToTileOnOpen;
		public Vector2 titleAnchor = Vector2.zero;
	}
	public Hacks hacks = new Hacks();
	
	[Header("Tile Status")]
	public float visibility;
	public bool visible = false;
	public bool open = false;
	public bool dragged = false;
	public TileState tilestate;
	public enum TileState { normal, disabled, warning, invalid, pending, unselected, inactive, negative, positive, press, active };
	/// <summary>
	/// 0..1 slide progress of a top-level tile with children; its crossings fire OnOpen, OnOpened,
	/// OnClose and OnClosed.
	/// </summary>
	[SerializeField] private float openLerp;
	
	/// <summary>
	/// Scaled base rect that layout offsets from; pixelInset is rewritten from it each animation
	/// frame.
	/// </summary>
	public Rect textureRect;
	
	/// <summary>
	/// Keeps a second AnimateVisibility loop from starting while one runs.
	/// </summary>
	bool _isAnimatingVisibility = false;
	
	public virtual void Awake() 
	{
		this.gameObject.tag = "GUITile";
		
		// Requires at least one texture.
		guiTexture.texture = textures[0];
		
		// The inset set in the editor is taken as unscaled and replaced with its scaled form.
		UIRect = guiTexture.pixelInset;
		guiTexture.pixelInset = UIScaledRect;
		
		// store the original screen rect of this element for smooth pixel moving later on
		screenRect = guiTexture.GetScreenRect ();
		
		// Not animating yet
		_isAnimatingVisibility = false;
		
		// Top level tiles stay visible when the menu is always shown
		if (GUIMain.guimain.alwaysShowMenu && transform.parent && !transform.parent.GetComponent<GUITile>()) {
			visible = true;
			noAutoHide = true;
		}
		
		// Border precedence: none, then the custom width, then GUIMain's default.
		guiTexture.border = hacks.noGUITextureBorder ? new RectOffset(0,0,0,0) : hacks.customBorder != -1 ? new RectOffset(hacks.customBorder, hacks.customBorder, hacks.customBorder, hacks.customBorder) : new RectOffset(GUIMain.guimain.border, GUIMain.guimain.border, GUIMain.guimain.border, GUIMain.guimain.border);
		// Tiles start hidden unless noAutoHide keeps their current flag.
		visible = noAutoHide ? visible : false;
		visibility = visible ? 1 : 0;

		dragged = false;
		guiTexture.color = new Color(.5f,.5f,.5f,(visible ? .5f : 0));
	}
	
	public virtual void Start() 
	{
	
		//Update GUI to show tiles that should be visible (actual GUI objects will be available in start, not awake)	
		if (visible) {
			// Tiles that start visible fade in from here; others wait for ShowGUI.
			StartCoroutine (AnimateVisibility ());
		}
		
	}
	
	public virtual void OnPress()
	{
		// Clearing dragged here lets a release without movement count as a click in OnReleaseOver.
		dragged = false;
	}
	
	public virtual void OnRelease()
	{	
		dragged = false;
	}
	
	public virtual void OnUIScaleChanged()
	{
	}
	
	public virtual void OnReceiveFocus()
	{	
	}
	
	public virtual void OnLoseFocus()
	{	
	}
	
	public virtual void OnShow()
	{	
	}
	
	public virtual void OnHide()
	{
	}
	
	public virtual void OnShown()
	{
		// Pulls the shared corner down to the lowest x and y of any tile that finishes showing.
		if (GUI_VanishingPoint.gui_vanishingpoint) {
			GUI_VanishingPoint.gui_vanishingpoint.GUICorner.x = Mathf.Min(GUI_VanishingPoint.gui_vanishingpoint.GUICorner.x, guiTexture.GetScreenRect().xMin);
			GUI_VanishingPoint.gui_vanishingpoint.GUICorner.y = Mathf.Min(GUI_VanishingPoint.gui_vanishingpoint.GUICorner.y, guiTexture.GetScreenRect().yMin);
		}
	}
	
	public virtual void OnHidden()
	{
		if (GUI_VanishingPoint.gui_vanishingpoint) {
			// While a tree is open, the corner moves back up toward this tile's min; with nothing
			// open it resets to the far screen corner, so later OnShown minimums start fresh.
			if (GUIMain.guimain.currentOpenedParent) {
				GUI_VanishingPoint.gui_vanishingpoint.GUICorner.x = Mathf.Max (GUI_VanishingPoint.gui_vanishingpoint.GUICorner.x, guiTexture.GetScreenRect().xMin);
				GUI_VanishingPoint.gui_vanishingpoint.GUICorner.y = Mathf.Max (GUI_VanishingPoint.gui_vanishingpoint.GUICorner.y, guiTexture.GetScreenRect().yMin);
			} else {
				GUI_VanishingPoint.gui_vanishingpoint.GUICorner.x = Screen.width;
				GUI_VanishingPoint.gui_vanishingpoint.GUICorner.y = Screen.height;
			}
		}
	}
	
	public virtual void OnOpen()
	{
		GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick, true);
	}
	
	public virtual void OnClose()
	{
		GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileFold, true);
	}

	public virtual void OnOpened()
	{	
	}
	
	public virtual void OnClosed()
	{
	}
	
	public virtual void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		dragged = true;
	}
	
	public void UpdateOpenCloseSingleTile()
	{
		// GetComponentsInChildren includes this tile, so ShowGUI runs on it and on every
		// descendant, each deciding its visibility from its own parent's open flag.
		foreach (GUITile t in transform.GetComponentsInChildren<GUITile>()) {
			t.ShowGUI();
		}
		if (open) {	
			OnShow();
		} else if (!open) {
			OnHide();
		}
	}
	
	public static void CloseOldTopLevelParent()
	{
		// Walks up to the topmost ancestor that is still a tile, then closes that whole tree and
		// clears the shared open parent; with nothing open it returns at once.
		if (!GUIMain.guimain.currentOpenedParent) {
			return;
		}
		GUITile oldIterator = GUIMain.guimain.currentOpenedParent;
		while ( true )
		{
			if (oldIterator.transform.parent)
			{
				GUITile itParent = oldIterator.transform.parent.GetComponent<GUITile>();
				if (itParent) {
					oldIterator = itParent;
					GUIMain.guimain.currentOpenedParent = itParent;
				} else {
					break;
				}
			} else {
				break;
			}
		}
		foreach (GUITile t in GUIMain.guimain.currentOpenedParent.transform.GetComponentsInChildren<GUITile>()) {
			t.open = false;
			// The root keeps its visibility; only its descendants are hidden.
			if (t != GUIMain.guimain.currentOpenedParent) {
				t.HideGUI();
			}
			t.OnHide();
		}
		GUIMain.guimain.currentOpenedParent = null;
	}
	
	void ToggleOpenTile()
	{
		open = !open;
		
		// Opening records this tile as the open parent; closing clears that only if this tile held
		// it.
		GUIMain.guimain.currentOpenedParent = open ? this : (GUIMain.guimain.currentOpenedParent == this) ? null : GUIMain.guimain.currentOpenedParent;
		// The background dims while any tile other than the graphics tile is open.
		GUIMain.dimBackground = (GUIMain.guimain.currentOpenedParent != null && GUIMain.guimain.currentOpenedParent != GUIMain.guimain.graphicsTile) ? true : false;
		
		UpdateOpenCloseSingleTile();
	}
	
	public virtual void OnClick(Vector2 clickPosition, bool MouseClick=false)
	{
		if (hacks.nonInteractive) {
			return;
		}
		if (hacks.ignoreNextClick) {
			hacks.ignoreNextClick = false;
			return;
		}
		// Only tiles with a descendant tile toggle; the array includes this tile itself, hence
		// more than one.
		if (!hacks.ignoreClickOpenClose && !openAutomatically && transform.childCount > 0 && transform.GetComponentsInChildren<GUITile>().Length > 1 ) {
			// Opening a tile outside the currently open tree closes that tree first; opening
			// inside it, or closing, leaves it alone.
			if (!open && GUIMain.guimain.currentOpenedParent && GUIMain.guimain.currentOpenedParent != this && !transform.IsChildOf(GUIMain.guimain.currentOpenedParent.transform)) {
				CloseOldTopLevelParent();
			}
			ToggleOpenTile();
		}
	}
	
	public virtual void OnReleaseOver(Vector2 clickPosition)
	{
		// Release over the tile counts as a click only when no drag happened since the press.
		if (!dragged) {
			OnClick(clickPosition, GUIMain._mouseButtonUsed);
		}
	}
	
	public virtual void OnReleaseOut(Vector2 clickPosition)
	{
	}
	
	public virtual void OnEnable()
	{
		// Subscribe to events
		GUIMain.showGUI += new GUIMain.ShowGUI(ShowGUI);
		GUIMain.hideGUI += new GUIMain.HideGUI(HideGUI);
	}
	public virtual void OnDisable()
	{
		// Unsubscribe to events
		GUIMain.showGUI -= new GUIMain.ShowGUI(ShowGUI);
		GUIMain.hideGUI -= new GUIMain.HideGUI(HideGUI);
	}
	void OnDestroy()
	{
		// Removing a handler that is no longer subscribed leaves the event unchanged, so this
		// repeat after OnDisable has no further effect.
		OnDisable();
	}
	
	void SetTileAppearance()
	{
		// States past the end of textures fall back to index 0; e.g. warning (2) with two textures
		// shows textures[0].
		int texIndex = (int)tilestate > textures.Length - 1 ? 0 : (int)tilestate;
		
		// An enabled, non-null override texture wins; a null state texture leaves the current
		// texture in place.
		if (hacks.overrideTexture.Length > 0 && hacks.useOverrideTexture && hacks.overrideTexture[hacks.overrideTextureIndex]) {
			guiTexture.texture = hacks.overrideTexture[hacks.overrideTextureIndex];
		} else if (textures[texIndex]) {
			guiTexture.texture = textures[texIndex];
		}

		// Focus picks the focused variant; only disabled, warning and invalid have their own
		// tints, and every other state uses the normal color.
		Color stateColor = (GUIMain.guimain.focus == this) ? (tilestate == TileState.disabled) ? GUIMain.guimain.disabledFocusedColor : (tilestate == TileState.warning) ? GUIMain.guimain.warningFocusedColor : (tilestate == TileState.invalid) ? GUIMain.guimain.invalidFocusedColor : GUIMain.guimain.normalFocusedColor : (tilestate == TileState.disabled) ? GUIMain.guimain.disabledColor : (tilestate == TileState.warning) ? GUIMain.guimain.warningColor : (tilestate == TileState.invalid) ? GUIMain.guimain.invalidColor : GUIMain.guimain.normalColor;
		// Alpha scales with visibility plus a pulse while focused: at visibility 1 and UIPulse 1
		// it is 1.25 times the state alpha; lockFocus uses the fast pulse at 0.35 instead.
		guiTexture.color = new Color(stateColor.r, stateColor.g, stateColor.b, stateColor.a * (visibility + visibility * ((GUIMain.guimain.focus == this) ? GUIMain.guimain.lockFocus ? (EventManager.UIFastPulse * .35f) : (EventManager.UIPulse * .25f) : 0)));
		guiTexture.enabled = visibility > 0;
		if (visibility > 0) {
			// Once a shown tile's screen rect crosses a screen edge the shared UITooBig flag is
			// set; nothing here clears it.
			if (!GUIMain.UITooBig) {
				Rect pixels = guiTexture.GetScreenRect();
				if (pixels.min.x < 0 || pixels.min.y < 0 || pixels.max.x > Screen.width || pixels.max.y > Screen.height) {
					GUIMain.UITooBig = true;
				}
			}
		}
	}
	
	public virtual IEnumerator AnimateVisibility()
	{
		// A call made mid-fade, when visibility is neither exactly 0 nor 1, skips the loop. Once
		// started, the loop lasts as long as the tile is visible and ends only after it is hidden
		// and faded to 0, so a shown tile is re-laid-out every frame.
		if (_isAnimatingVisibility) {
			yield break;
		}
		_isAnimatingVisibility = true;
		// Previous frame's visibility, compared with the new value to find the single frame a
		// threshold is crossed.
		float visibility_ = visibility;
		if (visibility == 0 || visibility == 1) {
			while (visibility != 0 || visible) {
				yield return null;
				// Unscaled time keeps fades running while the game is paused. Hiding is twice as
				// fast and fastOpen doubles both: with fadeTime 0.25 at 60 fps a fade-in takes
				// about 15 frames and a fade-out about 8.
				visibility = Mathf.MoveTowards(visibility, (visible ? 1 : 0), ((visible ? 1 : 2) * ( Time.unscaledDeltaTime / GUIMain.guimain.fadeTime ) * (hacks.fastOpen ? 2f : 1f)));
				
				if (openAutomatically && visibility_ < visibility && visibility == 1f) {
					open = true;
					foreach (GUITile child in transform.GetComponentsInChildren<GUITile>()) {
						child.ShowGUI();
					}
					OnShow();
				} else if (open && visibility < 1f) {
					open = false;
					foreach (GUITile child in transform.GetComponentsInChildren<GUITile>()) {
						child.visible = false;
						child.open = false;
						child.OnHide();
					}
				}

				// Ease-out curve equal to sin(visibility * pi/2): 0 maps to 0, 0.5 to about 0.71,
				// 1 to 1.
				float cosVisibility = Mathf.Cos(Mathf.Lerp(Mathf.PI * .5f, 0f, visibility));
				if (transform.parent && transform.parent.GetComponent<GUITile>()) {
					GUITile parentTile = transform.parent.GetComponent<GUITile>();
					float cosParentVisibility = Mathf.Cos(Mathf.Lerp(Mathf.PI * .5f, 0, parentTile.visibility));

					if (parentTile.hacks.stretchToMatchChildEdge) {
						// Parent width goes from its own width toward this child's width and x
						// moves left by the same amount; e.g. 100 growing toward 160 at curve 0.5
						// is 130 wide and 30 further left.
						float parentWidth = Mathf.Lerp(parentTile.textureRect.width, (parentTile.hacks.UImaxSize.x) > 0f ? Mathf.Min(parentTile.hacks.UImaxSize.x, textureRect.width) : textureRect.width, cosVisibility);
						parentTile.guiTexture.pixelInset = new Rect(parentTile.textureRect.x + parentTile.hacks.UIlayoutOffset.x - parentWidth + parentTile.textureRect.width, parentTile.textureRect.y + parentTile.hacks.UIlayoutOffset.y, parentWidth, parentTile.textureRect.height);
					}
					
					// Children are placed from the parent's current, already animated inset, so
					// nested tiles follow their parent's motion.
					Rect parentRect = transform.parent.guiTexture.pixelInset;
					// Each direction grows the rect from zero along its axis by the curve; the
					// cross axis also scales by the parent's curve when the parent unfolds along
					// that axis.
					if (opendirection == OpenDirection.north) {
						guiTexture.pixelInset = new Rect(parentRect.x + hacks.UIlayoutOffset.x + (leftHandedGUI ? 0f : (parentRect.width - textureRect.width)), parentRect.y + hacks.UIlayoutOffset.y + Mathf.Lerp(parentRect.height, 0, cosVisibility) + textureRect.height * cosVisibility, textureRect.width * ((parentTile.opendirection == OpenDirection.east || parentTile.opendirection == OpenDirection.west) ? cosParentVisibility : 1f), textureRect.height * cosVisibility);
					} else if (opendirection == OpenDirection.east) {
						guiTexture.pixelInset = new Rect(parentRect.x + hacks.UIlayoutOffset.x + textureRect.width, parentRect.y + hacks.UIlayoutOffset.y, textureRect.width * cosVisibility, textureRect.height * ((parentTile.opendirection == OpenDirection.north || parentTile.opendirection == OpenDirection.south) ? cosParentVisibility : 1f));
					} else if (opendirection == OpenDirection.south) {
						guiTexture.pixelInset = new Rect(parentRect.x + hacks.UIlayoutOffset.x + (leftHandedGUI ? 0f : (parentRect.width - textureRect.width)), parentRect.y + hacks.UIlayoutOffset.y - textureRect.height * cosVisibility, textureRect.width * ((parentTile.opendirection == OpenDirection.east || parentTile.opendirection == OpenDirection.west) ? cosParentVisibility : 1f), textureRect.height * cosVisibility);
					} else if (opendirection == OpenDirection.west) {
						guiTexture.pixelInset = new Rect(parentRect.x + hacks.UIlayoutOffset.x - textureRect.width * cosVisibility, parentRect.y + hacks.UIlayoutOffset.y, textureRect.width * cosVisibility, textureRect.height * ((parentTile.opendirection == OpenDirection.north || parentTile.opendirection == OpenDirection.south) ? cosParentVisibility : 1f));
					}
					if (hacks.snapTitleToTileOnOpen && visible && visibility_ < 1f) {
						TitleTexture.anchorTile = this;
					}
					
					// Only use the GUI texture border once fully open so as to not overlap adjacent children
					if (visibility == 1) {
						// First frame at full visibility: report shown and play the stop click.
						if (visibility_ < 1f) {
							OnShown();
							GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenStoppedClick, true);
						}
						guiTexture.border = hacks.noGUITextureBorder ? new RectOffset(0,0,0,0) : hacks.customBorder != -1 ? new RectOffset(hacks.customBorder, hacks.customBorder, hacks.customBorder, hacks.customBorder) : new RectOffset(GUIMain.guimain.border, GUIMain.guimain.border, GUIMain.guimain.border, GUIMain.guimain.border);
					} else {
						guiTexture.border = new RectOffset(0,0,0,0);
					}

				} else {
					// Top-level tile with child tiles: slides up to parentSlideDistance in its
					// open direction as openLerp follows open.
					if (transform.childCount > 0 && transform.GetComponentsInChildren<GUITile>().Length > 1 ) {
						float openLerp_ = openLerp;
						openLerp = Mathf.MoveTowards(openLerp, open ? 1 : 0, Time.unscaledDeltaTime  / GUIMain.guimain.fadeTime);
						// If one step crosses the whole range, only OnOpened or OnClosed fires,
						// not OnOpen or OnClose.
						if (openLerp == 1 && openLerp_ < 1) {
								OnOpened();
						} else if (openLerp == 0 && openLerp_ > 0) {
								OnClosed();
						} else if (openLerp > 0f && openLerp_ == 0f) {
								OnOpen();
						} else if (openLerp < 1f && openLerp_ == 1f) {
								OnClose();
						}
						if (opendirection == OpenDirection.north) {
							guiTexture.pixelInset = new Rect(textureRect.x + hacks.UIlayoutOffset.x, textureRect.y + hacks.UIlayoutOffset.y + Mathf.Lerp(0f, GUIMain.guimain.parentSlideDistance, openLerp), textureRect.width, textureRect.height);
						} else if (opendirection == OpenDirection.east) {
							guiTexture.pixelInset = new Rect(textureRect.x + hacks.UIlayoutOffset.x + Mathf.Lerp(0f, GUIMain.guimain.parentSlideDistance, openLerp), textureRect.y + hacks.UIlayoutOffset.y, textureRect.width, textureRect.height);
						} else if (opendirection == OpenDirection.south) {
							guiTexture.pixelInset = new Rect(textureRect.x + hacks.UIlayoutOffset.x, textureRect.y + hacks.UIlayoutOffset.y - Mathf.Lerp(0f, GUIMain.guimain.parentSlideDistance, openLerp), textureRect.width, textureRect.height);
						} else if (opendirection == OpenDirection.west) {
							guiTexture.pixelInset = new Rect(textureRect.x + hacks.UIlayoutOffset.x - Mathf.Lerp(0f, GUIMain.guimain.parentSlideDistance, openLerp), textureRect.y + hacks.UIlayoutOffset.y, textureRect.width, textureRect.height);
						}
					} else {
						// Top-level tiles without children stay at their base rect.
						guiTexture.pixelInset = new Rect(textureRect.x + hacks.UIlayoutOffset.x, textureRect.y + hacks.UIlayoutOffset.y, textureRect.width, textureRect.height);
					}
				}

				SetTileAppearance();
				
				// Top-level tiles get OnShown here; child tiles get it in the branch above.
				if (visible && visibility_ < 1f && visibility == 1f && !(transform.parent && transform.parent.GetComponent<GUITile>())) {
					OnShown();
				}
				visibility_ = visibility;
			}
			visibility = (visible ? 1 : 0);
			
			SetTileAppearance();

			// OnHidden fires only after a full fade-out.
			if (!visible) {
				OnHidden();
			}
		}
		_isAnimatingVisibility = false;
	}
	
	// show the GUI in a specific way
	public void ShowGUI()
	{
		// Unless noAutoShow, the tile becomes visible when it has no tile parent or that parent is
		// open, and is set hidden otherwise, so children of a closed tile stay hidden.
		visible = noAutoShow ? visible : (!transform.parent || !transform.parent.GetComponent<GUITile>() || transform.parent.GetComponent<GUITile>().open) ? true : false;
		
		// A loop already running picks up the new target itself.
		if (visibility == 0) {
			// Animate
			StartCoroutine (AnimateVisibility ());
		}
		
	}
	
	// hide the GUI in a specific way
	public void HideGUI()
	{
		// Only clears the target; the running AnimateVisibility loop fades the tile out.
		visible = noAutoHide ? visible : false;
	}
}
