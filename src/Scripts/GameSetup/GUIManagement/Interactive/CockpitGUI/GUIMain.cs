/*
 * Runs the cockpit menu, with the last awakened instance stored in the static guimain. A GUIUpdate
 * coroutine, started on enable, runs once per frame. Each frame it handles mouse, scroll-wheel and
 * controller input, raises showGUI or hideGUI when GUIActive changes, adjusts UIScale, and calls
 * FadeOut. FadeOut drives the black overlay and the transition text, and loads a scene or quits.
 * Input picks a focused GUITile, either by hover or by moving to its north/south/east/west
 * neighbours. The locked tile then gets press, drag and release calls. Pause events switch
 * GUIActive, and sound helpers play clips through the attached audio source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUIMain : MonoBehaviour
{
	public static GUIMain guimain;
	/// <summary>
	/// Set by D-pad navigation and cleared by ControllerInput whenever the mouse is in use.
	/// </summary>
	public static bool _ControllerActive;
	/// <summary>
	/// ControllerInput navigates only when the pressed direction differs from this, so a held
	/// direction moves focus once.
	/// </summary>
	public static GUITile.OpenDirection _LastControllerDirection;
	public bool GUIActive;
	public static bool dimBackground;

	/// <summary>
	/// A pointer moved by controller or wheel while dragging a locked tile, with its velocity in
	/// pixels per second.
	/// </summary>
	private Vector3 virtualMousePosition = Vector3.zero;
	private Vector3 virtualMouseAcceleration = Vector3.zero;

	/// <summary>
	/// Set when a press lands on a fully visible focus. While set, hovering cannot change focus.
	/// OnInputButtonRelease clears it.
	/// </summary>
	public bool lockFocus;
	/// <summary>
	/// Decides whether a release counts as over or outside the locked tile.
	/// </summary>
	public bool hoverOverLocked;

	public bool alwaysShowMenu;

    [SerializeField]
    private GUITile defaultFocus;
	public GUITile focus;
	public GUITile currentOpenedParent;
	public GUITile graphicsTile;

	/// <summary>
	/// Tiles with hacks.permanentTile, filled once in Start. They are the only tiles hit-tested
	/// while the GUI is inactive or disabled.
	/// </summary>
	private List<GUITile> _permanentTiles;

	public Texture blankButton;
	public Texture[] progressRingTextures;

	/// <summary>
	/// GUISounds and SoundLevels are indexed by GUISound values, so both need an entry for every
	/// value.
	/// </summary>
	public AudioClip[] GUISounds;
	public float[] SoundLevels;

	/// <summary>
	/// Guards FadeSoundThread. Clearing it makes a running fade exit on its next step.
	/// </summary>
	private bool _isFading;
	public float _targetVolume;

    #region UI Scaling

    /// <summary>
    /// Read and reset by GUIUpdate every frame, so overflowing code must set it again each frame.
    /// </summary>
    public static bool UITooBig                     = false;
    public static event ShowGUI showGUI;
    public static event HideGUI hideGUI;

    /// <summary>
    /// Truncated to int; the default 8 at scale 0.75 gives 6.
    /// </summary>
    public int parentSlideDistance
    {
        get
        {
            return (int)(this._parentSlideDistance * GUIMain.UIScale);
        }
    }
    public int border
    {
        get
        {
            return (int)(this._border * GUIMain.UIScale);
        }
    }
    #endregion

    #region Sound Management

    public void GUIPlaySound (GUISound guisound, bool oneShot = false)
	{

		// A missing clip fails this test and the call does nothing.
		if (GUISounds [(int)guisound])
		{
			audio.volume = SoundLevels [(int)guisound];

            // Cancels any fade in progress and drops looping left by GUIPlayCustomSound.
            this._isFading       = false;
            audio.loop            = false;

			if (oneShot)
			{
				// Stops the current clip first, so one-shot sounds from this method cut off
				// whatever was playing.
				audio.Stop();
		        audio.PlayOneShot (GUISounds [(int)guisound], SoundLevels [(int)guisound]);
			}
			else
			{
				audio.clip = GUISounds [(int)guisound];
				audio.Play ();
			}
		}
	}

	/// <summary>
	/// One-shots play over the current clip without touching loop or volume. Otherwise the clip
	/// replaces the current one. With fade on a silent source, the volume starts at one frame's
	/// step (about 0.083 at 60 fps) and FadeSoundThread raises it to volume at 5 per second.
	/// </summary>
	public void GUIPlayCustomSound(AudioClip clip, float volume, bool oneShot, bool fade, bool loop)
	{
		if (clip != null)
		{
			if (oneShot)
			{
				audio.PlayOneShot(clip, volume);
			}
			else
			{
                audio.loop = loop;

				if (fade && !audio.isPlaying) {
					audio.volume = Mathf.MoveTowards (0, 1, Time.unscaledDeltaTime * 5f);
				} else {
					audio.volume = volume;
				}
		
				this._targetVolume = volume;
				audio.clip = clip;
				audio.Play ();

				if (fade)
					this.StartCoroutine (FadeSoundThread());
			}
		}
	}

    /// <summary>
    /// Moves volume toward _targetVolume each frame. It stops when playback ends, the flag is
    /// cleared, or volume reaches zero. A target of 0 therefore fades out in at most 0.2 s.
    /// </summary>
    private IEnumerator FadeSoundThread()
    {

        if (this._isFading)
            yield break;

        this._isFading = true;

		while (this.audio.isPlaying && this._isFading && this.audio.volume > 0f)
		{
            yield return null;
			this.audio.volume = Mathf.MoveTowards(this.audio.volume, this._targetVolume, Time.unscaledDeltaTime * 5f);
		}

        // A looping clip faded to silence is stopped, since it would otherwise play silently
        // forever.
        if (this.audio.volume == 0f && this.audio.isPlaying && this.audio.loop && this._isFading)
            this.audio.Stop();

        this._isFading = false;
        
    }

	public void GUIStopSound()
	{
		// Resets volume so the next GUIPlaySound-free play is not left quiet after a fade.
		audio.volume = 1f;
		audio.Stop ();
	}

	#endregion

	#region UI Scaling

	public static float _DesiredUIScale = 1f;

	public static float DesiredUIScale
	{
		get
		{
			return _DesiredUIScale;
		}
		
		// Re-enables both auto-scale flags, so GUIUpdate steps UIScale toward the new value again.
		set
		{
            GUIMain.UIAutoScaleMin  = true;
            GUIMain.UIAutoScaleMax  = true;
            GUIMain._DesiredUIScale = value;
		}
	}

	public static bool UIAutoScaleMin = true;
	public static bool UIAutoScaleMax = true;

	public static float _UIScale = 1f;

	public static float UIScale
	{
		get
		{
			return _UIScale;
		}
		// Setting an unchanged value returns early. Otherwise every object tagged GUITile, which
		// must carry a GUITile component, is rescaled from its unscaled _UIRect. For example,
		// (10,20,100,40) at 0.5 becomes (5,10,50,20). Each tile and the scorecard are then
		// notified, and the score HUD is pulsed.
		set
		{
            if (GUIMain._UIScale == value)
                return;
            GUIMain._UIScale = value;
			
			GameObject[] guiTiles = GameObject.FindGameObjectsWithTag("GUITile");

			foreach (GameObject guiTile in guiTiles)
			{
                GUITile guiTile_ = guiTile.GetComponent<GUITile>();
                guiTile_._UIScaledRect = 
                    new Rect(guiTile_._UIRect.x * GUIMain.UIScale, 
                        guiTile_._UIRect.y * GUIMain.UIScale, 
                        guiTile_._UIRect.width * GUIMain.UIScale, 
                        guiTile_._UIRect.height * GUIMain.UIScale);
                guiTile_.textureRect   = guiTile_._UIScaledRect;
				guiTile_.OnUIScaleChanged();
			}

			ScoreHUD.scorePulse = 1f;
            if (ScoreCard.scorecard)
                ScoreCard.scorecard.OnUIScaleChanged();
		}
	}

    #endregion

    #region Progress bars

    /// <summary>
    /// Maps t to a frame, needing at least one texture. The fractional part selects a point across
    /// the array, and whole positive values and negatives add 1. With 10 textures: t=0.25 gives
    /// Lerp 2.25, which is frame 2. t=1 gives fraction 0 plus 1, the last frame (9). t=0 gives
    /// frame 0. t=-0.25 gives -0.25+1=0.75, which rounds to frame 7. Lerp clamps above 1.
    /// </summary>
    public Texture GetProgressRingTexture(float t)
	{

		Texture[] textures = this.progressRingTextures;

		float minIndex = 0;
		float maxIndex = this.progressRingTextures.Length - 1;
		float fraction = t % 1;

		int wholeStep;

		if (t < 0 || (t > 0 && (t % 1) == 0))
			wholeStep = 1;
		else
			wholeStep = 0;

		return textures[Mathf.RoundToInt(Mathf.Lerp(minIndex, maxIndex, fraction + wholeStep))];
	}

	#endregion

	/// <summary>
	/// Runs once, so tiles created later never become permanent targets.
	/// </summary>
	private void GetPermanentTiles()
	{
		this._permanentTiles = new List<GUITile>();

		GameObject[] guiTiles = GameObject.FindGameObjectsWithTag("GUITile");

		GUITile guiTile;

		foreach (GameObject guiTileGameObject in guiTiles)
		{
			guiTile = guiTileGameObject.GetComponent<GUITile>();

			if (guiTile.hacks.permanentTile)
			{
				this._permanentTiles.Add(guiTile);
			}
		}
	}

	private void Awake()
	{
		GUIMain.guimain = this;

		_guiEnabled = false;

		if (Application.loadedLevelName == "Menu")
			this.alwaysShowMenu = true;

        // Starts fully black, so FadeOut fades the scene in and input stays off until it finishes.
        this._BlackFade = 1f;
        GUIMain._FadeTimer = 0f;
		transition = Transition.none;
        GUIMain.dimBackground = false;
	}

	private void Start()
	{
		// Builds the permanent list and sizes the overlays once. Later resizes arrive through
		// onLayoutChange.
		this.GetPermanentTiles();
		OnLayoutChange ();
	}

	#region Fading

	/// <summary>
	/// 1 shows blackScreen at half-alpha grey and 0 is clear. Input works only at exactly 0.
	/// </summary>
	public float _BlackFade = 1f;

	/// <summary>
	/// Transition progress from 0 to 1; reaching 1 loads the target scene or quits.
	/// </summary>
	public static float _FadeTimer;

	public static Transition transition;

	public static bool _guiEnabled;
	
	/// <summary>
	/// Called each frame by GUIUpdate. With autoFade, _FadeTimer moves toward 1 while a transition
	/// is set, or toward 0 otherwise, at 1 per second. Above 0.1 the overlay follows the timer
	/// remapped from 0.1–1 to 0–1; a timer of 0.55 gives 0.5. Below that the overlay decays by 1
	/// per second, so the initial 1 from Awake clears in about a second.
	/// </summary>
	public void FadeOut()
	{
		if (this.autoFade)
		{
			if (transition == Transition.none)
				GUIMain._FadeTimer    = Mathf.MoveTowards(GUIMain._FadeTimer, 0f, Time.unscaledDeltaTime);
			else
				GUIMain._FadeTimer    = Mathf.MoveTowards(GUIMain._FadeTimer, 1f, Time.unscaledDeltaTime);
			
			if (GUIMain._FadeTimer > 0.1f)
			{
				this._BlackFade = Mathf.InverseLerp(0.1f, 1f, GUIMain._FadeTimer);
			}
			else
			{
				this._BlackFade = Mathf.Max(0f, this._BlackFade - Time.unscaledDeltaTime);
			}
		}
		// Computed after input each frame, so the next frame's HandleGUIInteraction uses this
		// value.
		GUIMain._guiEnabled = _BlackFade == 0f && !OptionControl.optioncontrol._testMode;
		blackScreen.color = Color.Lerp (new Color (0.5f, 0.5f, 0.5f, 0f), new Color (0.5f, 0.5f, 0.5f, 0.5f), _BlackFade);

		if (GUIMain._FadeTimer >= 1f)
		{
			quitmessage.color = new Color(1, 1, 1, 1);
			quitmessage.text = transition == Transition.quitApplication ? "THANKS FOR PLAYING!" : "LOADING...";
			
			// startSalvo has no branch in the chain below, so during its fade the message keeps
			// its previous text and colour.
			if (transition == Transition.exitToMenu) {

				Application.LoadLevel("Menu");

			} else if (transition == Transition.startEndless) {

				Application.LoadLevel("Endless");

			} else if (transition == Transition.startSalvo) {

				Application.LoadLevel("Salvo");

			} else if (transition == Transition.startLeftAileronMastery) {
			
				Application.LoadLevel("Challenge_LeftAileron");
			
			} else if (transition == Transition.quitApplication) {

				Application.Quit();

			}
		}
		else if (GUIPauseHandler.forcequit)
		{
			quitmessage.color = Color.clear;
		}
		else if (transition == Transition.startEndless || transition == Transition.startLeftAileronMastery)
		{
			quitmessage.text = "LOADING...";
			quitmessage.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), GUIMain._FadeTimer);
		}
		else if (transition == Transition.exitToMenu)
		{
			// Timer 0.5 shows "QUITTING: 50%".
			quitmessage.text = "QUITTING: " + (Mathf.Lerp(0, 100, GUIMain._FadeTimer).ToString("#")) + "%";
			quitmessage.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), GUIMain._FadeTimer);
		}
		else if (transition == Transition.quitApplication)
		{
			quitmessage.text = "THANKS FOR PLAYING!";
			quitmessage.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), GUIMain._FadeTimer);
		}
		else if (transition == Transition.none)
		{
			quitmessage.color = Color.clear;
		}
	}
	#endregion

	#region Events
	[SerializeField]
	private Font mainFont;
	[SerializeField]
	private GUIText quitmessage;
	[SerializeField]
	private GUITexture vignette;
	[SerializeField]
	private GUITexture blackScreen;
	/// <summary>
	/// Makes the vignette a square of the larger screen side, centred on the screen. On 1920x1080
	/// it is 1920 square at (960,540), overhanging top and bottom by 420 each. The black screen
	/// covers the exact screen.
	/// </summary>
	private void OnLayoutChange()
	{

		Rect _insetRect;

		_insetRect = vignette.pixelInset;

		_insetRect.width = Mathf.Max (Screen.width, Screen.height);
		_insetRect.height = _insetRect.width;


		_insetRect.center = new Vector2 (Screen.width * 0.5f, Screen.height * 0.5f);

		vignette.pixelInset = _insetRect;

		blackScreen.pixelInset = new Rect (0, 0, Screen.width, Screen.height);
	}

	private void OnEnable()
	{
		EventManager.onPause += OnPause;
		EventManager.onUnPause += OnUnPause;
		EventManager.onLayoutChange += this.OnLayoutChange;
		if (Application.loadedLevelName == "Menu")
		{
			GUIActive = true;
		}

		// Started by name so OnDisable can stop it by name.
		StartCoroutine("GUIUpdate");
	}
	
	private void OnDisable()
	{
		EventManager.onPause -= OnPause;
		EventManager.onUnPause -= OnUnPause;
		EventManager.onLayoutChange -= this.OnLayoutChange;

		StopCoroutine("GUIUpdate");
		GUIActive = false;
	}
	#endregion

	#region Input
	#region GUITile input

	#region Hover and focus
	/// <summary>
	/// Returns null while the app is in the background. When the GUI is active and enabled, every
	/// tagged tile is tested in ascending mouseOverPriority, and the first hit wins. A custom
	/// hitbox replaces the texture test. Only tiles that are visible with visibility exactly 1
	/// count. Otherwise only permanent tiles are tested, in list order.
	/// </summary>
	private GUITile GetHoveredTile()
	{

		if (!EventManager.isInForeground)
			return null;		// cannot communicate properly.
		
		if (this.GUIActive && _guiEnabled)
		{

			IEnumerable<GameObject> guiTiles = GameObject.FindGameObjectsWithTag("GUITile");
			guiTiles = guiTiles.OrderBy (guiTile => guiTile.GetComponent<GUITile> ().hacks.mouseOverPriority);

			foreach (GameObject guiTile in guiTiles)
			{
				GUITile guitile = guiTile.GetComponent<GUITile>();

				if ((guitile.hacks.customHitbox != null))
				{
					if (guitile.hacks.customHitbox.HitTest(Input.mousePosition) && (guitile.visible && guitile.visibility == 1)) return guitile;
				} else if (guiTile.guiTexture.HitTest(Input.mousePosition) && (guitile.visible && guitile.visibility == 1)) return guitile;
			}
		} else {
			foreach (GUITile guiTile in this._permanentTiles)
			{
				if ((guiTile.hacks.customHitbox != null))
				{
					if (guiTile.hacks.customHitbox.HitTest(Input.mousePosition) && (guiTile.visible && guiTile.visibility == 1)) return guiTile;
				}
				else if (guiTile.guiTexture.HitTest (Input.mousePosition) && (guiTile.visible && guiTile.visibility == 1))
					return guiTile;
			}
		}

		return null;
	}
	#endregion

	#region Controller helper
	/// <summary>
	/// Records the direction and returns whether focus moved. With no focus, the default focus is
	/// taken. Holding confirm blocks movement. A top-level tile with GUITile children toggles
	/// instead: pressing its opendirection while closed opens it and moves to that neighbour, and
	/// pressing the opposite way while open closes it. Otherwise focus moves to the visible
	/// neighbour in that direction, unless that direction is locked.
	/// </summary>
	private bool GUITileDPADNavigation(GUITile.OpenDirection direction)
	{
		_LastControllerDirection = direction;

		if (direction == GUITile.OpenDirection.none || !_guiEnabled || !GUIActive)
		{
			return false;
		}

		_ControllerActive = true;

        if (focus == null)
        {
            focus = defaultFocus;
            return true;
        }

		if (InputHandler.inputhandler.playercontrolstate.confirm)
		{
			return false;
		}
        
		// GetComponentsInChildren includes the tile itself, so more than one means it has child
		// tiles.
		if ((!focus.transform.parent || !focus.transform.parent.GetComponent<GUITile>()) && focus.GetComponentsInChildren<GUITile>().Length > 1)
		{
			if ((!focus.open && direction == focus.opendirection) || 
				(focus.open && ((direction == GUITile.OpenDirection.north && (focus.opendirection == GUITile.OpenDirection.south)) ||
				               (direction == GUITile.OpenDirection.south && (focus.opendirection == GUITile.OpenDirection.north)) ||
				               (direction == GUITile.OpenDirection.east && (focus.opendirection == GUITile.OpenDirection.west)) ||
				               (direction == GUITile.OpenDirection.west && (focus.opendirection == GUITile.OpenDirection.east)))))
			{
                HelpPopup.helpPopup.HidePopup();
				focus.OnClick(Vector2.zero, false);

				if (focus.open)
				{
				
					GUITile targetFocus = (direction == GUITile.OpenDirection.north) ? focus.northGUI : 
						(direction == GUITile.OpenDirection.south) ? focus.southGUI : 
							(direction == GUITile.OpenDirection.east) ? focus.eastGUI : 
								(direction == GUITile.OpenDirection.west) ? focus.westGUI : 
                                    null;
					
					focus = (targetFocus != null) && targetFocus.visible ? targetFocus : focus;

					return (targetFocus != null) && targetFocus.visible;
				}

				return false;
			}
		}

		GUITile target = direction == GUITile.OpenDirection.north && !focus.hacks.lockDPadNavigationNorth ? focus.northGUI : 
			direction == GUITile.OpenDirection.south && !focus.hacks.lockDPadNavigationSouth ? focus.southGUI : 
				direction == GUITile.OpenDirection.east && !focus.hacks.lockDPadNavigationEast ? focus.eastGUI : 
					direction == GUITile.OpenDirection.west && !focus.hacks.lockDPadNavigationWest ? focus.westGUI : 
                        null;

		focus = (target != null) && target.visible ? target : focus;

		return (target != null) && target.visible;
	
	}
	#endregion

	#region Input management
	private bool _ignoreDPadInput;
	private bool _cancelButton;

	public bool _closedTopLevelParent;

	private float _dragDelay;
	private bool _dragDirty;

	/// <summary>
	/// Returns true when D-pad navigation moved focus this frame. When the mouse is in use,
	/// remapping or test mode is active, or the GUI is disabled, D-pad input is ignored. It stays
	/// ignored until every direction is released, and the cancel state is recorded so a held cancel
	/// does not fire later.
	/// </summary>
	private bool ControllerInput(bool MouseMoved)
	{
		_ControllerActive = MouseMoved ? false : _ControllerActive;

		if (MouseMoved || ControlRemapper.controlremapper.isRemapping || OptionControl.optioncontrol._testMode || !_guiEnabled)
		{
			this._ignoreDPadInput = true;
			this._cancelButton = InputHandler.inputhandler.playercontrolstate.cancel;

			return false;
		}
		
		// Acts only on the press edge of cancel.
		if (!_cancelButton && InputHandler.inputhandler.playercontrolstate.cancel)
		{
		    dimBackground                = false;
			this._closedTopLevelParent   = currentOpenedParent != null;
			GUITile.CloseOldTopLevelParent();
		}

		this._cancelButton = InputHandler.inputhandler.playercontrolstate.cancel;

		// When several are held, north wins, then south, east and west.
		GUITile.OpenDirection dPad = InputHandler.inputhandler.playercontrolstate.north ? GUITile.OpenDirection.north : 
			InputHandler.inputhandler.playercontrolstate.south ? GUITile.OpenDirection.south : 
				InputHandler.inputhandler.playercontrolstate.east ? GUITile.OpenDirection.east : 
					InputHandler.inputhandler.playercontrolstate.west ? GUITile.OpenDirection.west : 
						GUITile.OpenDirection.none;

		this._ignoreDPadInput = (dPad == GUITile.OpenDirection.none ? false : this._ignoreDPadInput);
		dPad = _ignoreDPadInput ? GUITile.OpenDirection.none : dPad;

		// Releasing to none also passes through, recording none so the next press navigates.
		if (dPad != GUIMain._LastControllerDirection)
			return this.GUITileDPADNavigation (dPad);
		
		return false;
	}
	#endregion

	#region Mouse input controls mouse hover and focus requests
	public bool autoFade = true;
	public float fadeTime = 0.25f;

	public Color normalFocusedColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public Color normalColor = new Color(0.5f, 0.5f, 0.5f, 0.35f);
	public Color disabledFocusedColor = new Color(0.5f, 0.5f, 0.5f, 0.25f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.175f);
	public Color warningFocusedColor = new Color(0.5f, 0.5f, 0.0f, 0.5f);
	public Color warningColor = new Color(0.5f, 0.5f, 0.0f, 0.35f);
	public Color invalidFocusedColor = new Color(0.5f, 0.0f, 0.0f, 0.5f);
	public Color invalidColor = new Color(0.5f, 0.0f, 0.0f, 0.35f);
	public Color clearColor = new Color(0.5f, 0.5f, 0.5f, 0.0f);

    /// <summary>
    /// Set while the left button is held and cleared when a locked tile is released.
    /// </summary>
    public static  bool _mouseButtonUsed;
    /// <summary>
    /// Current and previous frame's combined hold, used for press and release edges.
    /// </summary>
    private        bool _buttonHold;
    private        bool _buttonHold_;

    /// <summary>
    /// Acts only while a tile is locked. It passes the pointer offset from the tile's lower-left
    /// screen corner, or zero under controller. It calls OnReleaseOver or OnReleaseOut, then
    /// OnRelease, and unlocks even if focused is null.
    /// </summary>
    private void OnInputButtonRelease(GUITile focused)
	{
		if (this.lockFocus)
		{
			if (focused)
			{
				Vector2 centeredPosition;

				Rect _screenRect = focused.guiTexture.GetScreenRect();

				centeredPosition.x = Input.mousePosition.x - _screenRect.xMin;
				centeredPosition.y = Input.mousePosition.y - _screenRect.yMin;
					
				if (this.hoverOverLocked)
					focused.OnReleaseOver (_ControllerActive ? Vector2.zero : centeredPosition);	
				if (!this.hoverOverLocked)
					focused.OnReleaseOut (_ControllerActive ? Vector2.zero : centeredPosition);
				
				focused.OnRelease ();
			}

			this.lockFocus = false;
            GUIMain._mouseButtonUsed = false;
		}
	}

	/// <summary>
	/// Scroll input kept within -1..1 and decaying to zero, so one wheel tick reads as a short
	/// press.
	/// </summary>
	private float mouseWheelVelocity;

    /// <summary>
    /// The hard anchor is the press point. The soft anchor trails the pointer by at most
    /// maxDragIncrement per OnDrag.
    /// </summary>
    private Vector3 _mouseDragAnchor                = Vector3.zero;
    private Vector3 _mouseDragSoftAnchor            = Vector3.zero;
    private Vector3 _mouseDragAnchorDifference      = Vector3.zero;
	private Vector3 _mouseDragDelta					= Vector3.zero;

    /// <summary>
    /// One frame of input: picks focus, detects press and release edges, and sends focus changes,
    /// presses, releases and drags to the tiles.
    /// </summary>
    private void HandleGUIInteraction()
	{
		if (!_guiEnabled)
		{
			// While disabled, only a locked tile is released, and only once all buttons are up.
			if (!Input.GetMouseButton (0) && !InputHandler.inputhandler.playercontrolstate.confirm)
				this.OnInputButtonRelease (focus);
			return;
		}

		GUITile prevFocus = focus;
		int drag = 0;

		// Scroll up gives -1 and scroll down gives +1.
		drag =
            Input.mouseScrollDelta.y == 0 ? 
            0 : 
            Input.mouseScrollDelta.y > 0 ? 
                -1 : 
                1;

		if (focus)
		{
			mouseWheelVelocity = Mathf.Clamp(mouseWheelVelocity + drag, -1, 1);
			// Decays at 5 per second on holdDownDPadToAdjust tiles, so a tick holds for 0.2 s.
			// Elsewhere it decays at 30 per second, about two frames.
			mouseWheelVelocity = Mathf.MoveTowards(mouseWheelVelocity, 0, Time.unscaledDeltaTime * (focus.hacks.holdDownDPadToAdjust ? 5 : 30));
		}
		else 
		{
			mouseWheelVelocity = 0;
		}



		// Previous frame's value, so targetDPadAdjustment is non-zero only on the frame a
		// direction or wheel starts: one step per press.
		bool DPADUpDownHold = _DPADUpDown;

		_DPADUpDown = InputHandler.inputhandler.playercontrolstate.north || InputHandler.inputhandler.playercontrolstate.south || InputHandler.inputhandler.playercontrolstate.east || InputHandler.inputhandler.playercontrolstate.west || mouseWheelVelocity != 0;

		// The wheel goes first. On horizontal tiles west gives +1 and east -1; otherwise north
		// gives -1 and south +1.
		int dragdPad =
			focus == null ?
			0 :
			focus.hacks.horizontalDPadAdjustments ?
			mouseWheelVelocity < 0 ? 1 : 
				mouseWheelVelocity > 0 ? -1 : 
					InputHandler.inputhandler.playercontrolstate.east ? -1 : 
						InputHandler.inputhandler.playercontrolstate.west ? 1 : 
							0 :
			mouseWheelVelocity > 0 ? 1 : 
				mouseWheelVelocity < 0 ? -1 : 
					InputHandler.inputhandler.playercontrolstate.north ? -1 : 
						InputHandler.inputhandler.playercontrolstate.south ? 1 : 
							0;
		
		int targetDPadAdjustment = _DPADUpDown && !DPADUpDownHold ? dragdPad : 0;

		// The mouse counts as in use when the wheel is idle and either the cursor was shown
		// recently or the left button is held.
		bool ControllerMoved = ControllerInput (mouseWheelVelocity == 0 && (EventManager.showMouseTime > EventManager.hideMouseDelay - 0.2f || Input.GetMouseButton (0)));
		
		// On holdDownDPadToAdjust tiles a held direction acts like a held button, so press, drag
		// and release run for it.
		bool focusHoldAdjust = !ControllerMoved && focus && focus.visibility == 1f && focus.hacks.holdDownDPadToAdjust && dragdPad != 0;
		
		_buttonHold = Input.GetMouseButton(0) || InputHandler.inputhandler.playercontrolstate.confirm || focusHoldAdjust;
        _mouseButtonUsed = Input.GetMouseButton(0) || _mouseButtonUsed;

        bool       buttonPressState   = _buttonHold  && !_buttonHold_;
        bool       buttonReleaseState = !_buttonHold && _buttonHold_;
		
		_buttonHold_ = _buttonHold;

		if (buttonPressState || ControllerMoved)
            HelpPopup.helpPopup.HidePopup();

		// Hidden whenever the controller is active.
		GUICursor.guicursor.visible = (!_ControllerActive && (EventManager.showMouseTime > 0 || (EventManager.paused && !GUIPauseHandler._hideGui)));

		// Under controller focus stays where the D-pad put it.
		if (GUICursor.guicursor.visible && !this.lockFocus)
			this.focus = GetHoveredTile();

		if (!focus && !prevFocus)
			return;

		if (focus !=null && !focus.visible)
			focus = null;

		// The old focus is released and loses focus; the new one gets a hover sound, focus and its
		// help popup. A custom hover clip loops with a fade.
		if (focus != prevFocus)
		{
		    HelpPopup.helpPopup.HidePopup();

			if (prevFocus != null)
			{
			    this.OnInputButtonRelease(prevFocus);

			    prevFocus.OnLoseFocus();
            }
		
			if (focus != null)
			{
				if (focus.hacks.customHoverAudioClip)
				{
					GUIPlayCustomSound(focus.hacks.customHoverAudioClip, focus.hacks.customHoverVolume, false, true, true);
				}
				else
					GUIPlaySound(GUISound.tileMouseOver, true);

			    focus.OnReceiveFocus();

                HelpPopup.helpPopup.GetPopup(focus);
			}
			else HelpPopup.helpPopup.HidePopup();
		}

		if (focus != null && buttonPressState)
        {
			// Only fully shown tiles take a press. Anchors and the virtual pointer restart at the
			// current mouse position.
			if (focus.visibility == 1f)
			{
				this.lockFocus = true;

				this._mouseDragAnchor = this._mouseDragSoftAnchor = (this.virtualMousePosition = Input.mousePosition);
				this.virtualMouseAcceleration = Vector3.zero;
				this._mouseDragDelta = (this._mouseDragAnchorDifference = Vector3.zero);

				focus.OnPress();
			}
		}

		hoverOverLocked = lockFocus && (_ControllerActive || focus == GetHoveredTile());
		
		// Release takes priority, then one easy D-pad step, then dragging of a locked tile.
		if (lockFocus && focus && buttonReleaseState)
		{
			this.OnInputButtonRelease(focus);
		}
		else if (!ControllerMoved && targetDPadAdjustment != 0 && focus != null && focus.hacks.easyDPadAdjustments)
		{
			HelpPopup.helpPopup.HidePopup();
			focus.OnDrag(this._mouseDragAnchorDifference, this._mouseDragDelta, targetDPadAdjustment);
		}
		else if (lockFocus)
		{
			// Controller or wheel steers the virtual pointer toward 300 px/s in the held
			// direction. Velocity jumps to 50 from rest, then changes by 100 per second, reaching
			// 300 after 2.5 s. It drops to zero on release.
			if (_ControllerActive || mouseWheelVelocity != 0)
			{
				int eastWestHold = (InputHandler.inputhandler.playercontrolstate.east ? 1 : 0) + (InputHandler.inputhandler.playercontrolstate.west ? -1 : 0);
				int northSouthHold = ((mouseWheelVelocity > 0 || InputHandler.inputhandler.playercontrolstate.south) ? -1 : 0) + ((mouseWheelVelocity < 0 || InputHandler.inputhandler.playercontrolstate.north) ? 1 : 0);

				Vector3 joystickPosition = new Vector3(eastWestHold, northSouthHold, 0);

				this.virtualMouseAcceleration = joystickPosition == Vector3.zero ? Vector3.zero : Vector3.MoveTowards(this.virtualMouseAcceleration, joystickPosition.normalized * 300, 100 * (this.virtualMouseAcceleration == Vector3.zero ? 0.5f : Time.unscaledDeltaTime));

				this.virtualMousePosition = this.virtualMousePosition + this.virtualMouseAcceleration * Time.unscaledDeltaTime;
			}
			else
				this.virtualMousePosition = Input.mousePosition;

			this._mouseDragAnchorDifference = this.virtualMousePosition - this._mouseDragAnchor;

			// With the mouse, the pointer must leave the tile's dragDeadzone around the soft
			// anchor. With the controller, any movement counts.
			if ((this.virtualMousePosition - this._mouseDragSoftAnchor).magnitude > this.focus.dragDeadzone
			    || (this.virtualMousePosition - this._mouseDragSoftAnchor).magnitude > 0 && _ControllerActive)
				this._dragDirty = true;
			
			this._dragDelay = Mathf.Max(0f, this._dragDelay - Time.unscaledDeltaTime);

			// OnDrag fires at most once per minDragDelay. With defaults, a pointer 60 px right
			// gives delta (60,0), and the soft anchor then moves 25 px toward it.
			if (this._dragDirty && this._dragDelay == 0f)
			{
			    this._mouseDragDelta = this.virtualMousePosition - this._mouseDragSoftAnchor;
			    this._mouseDragSoftAnchor = Vector3.MoveTowards (this._mouseDragSoftAnchor, this.virtualMousePosition, this.maxDragIncrement);
			    this._dragDirty = false;
                this._dragDelay = this.minDragDelay;
                    
			    focus.OnDrag (this._mouseDragAnchorDifference, this._mouseDragDelta, targetDPadAdjustment);

			}
		}
	}
    #endregion
	#endregion
	#endregion

	/// <summary>
	/// Raises showGUI at start if active, then each frame after yielding: input, show/hide on
	/// GUIActive edges, scale, fade.
	/// </summary>
	private IEnumerator GUIUpdate()
	{
        if (showGUI != null && this.GUIActive)
            showGUI();
        
        bool GUIActive_ = this.GUIActive;

        while (true)
		{
            yield return null;

            HandleGUIInteraction();

            if (!this.GUIActive && GUIActive_)
            {
                if (hideGUI != null)
                    hideGUI();
            }
            else if (this.GUIActive && !GUIActive_)
            {
                if (showGUI != null)
                    showGUI();
            }

            // UI scale should always become smaller when there are UI elements that do not fit
            if (GUIMain.UIAutoScaleMax && GUIMain.UIScale < GUIMain.DesiredUIScale && GUIMain.UITooBig)
            {
                // Overflow while growing stops growth and switches to shrinking. Shrinking then
                // moves toward 0.5 until nothing overflows, when the next branch clears the min
                // flag and the scale stays put.
                GUIMain.UIAutoScaleMax = false;
                GUIMain.UIAutoScaleMin = true;
            }
            else if (GUIMain.UIAutoScaleMin && !GUIMain.UITooBig)
            {
                GUIMain.UIAutoScaleMin = false;
            }

            // the following code should never conflict with the above code
            else if (GUIMain.UIAutoScaleMax || GUIMain.UIAutoScaleMin)
            {
                GUIMain.UIScale = Mathf.MoveTowards(GUIMain.UIScale, GUIMain.UITooBig ? 0.5f : GUIMain.DesiredUIScale, Time.unscaledDeltaTime);
            }
            // Cleared every frame, so it reflects only overflow reported during the current frame.
            GUIMain.UITooBig                    = false;

            this.FadeOut();
            GUIActive_ = this.GUIActive;

        }
    }

	/// <summary>
	/// Whether any direction or the wheel was active last frame.
	/// </summary>
	private bool _DPADUpDown;

	#region GUI activation

	private void OnPause ()
	{
		// Becomes active at once unless the GUI is hidden; otherwise DelayedGUIActive waits for
		// _hideGui to clear.
		GUIActive = !GUIPauseHandler._hideGui;
        StartCoroutine (DelayedGUIActive ());
    }

    private IEnumerator DelayedGUIActive()
    {
        while (GUIPauseHandler._hideGui)
        {
            yield return null;
        }
        
        GUIActive = true;
    }

	private void OnUnPause ()
	{
		GUIActive = false;
	}

	#endregion

	/// <summary>
	/// Each value indexes GUISounds and SoundLevels.
	/// </summary>
	public enum GUISound
	{
		volumeClick,
		musicLoop,
		tileOpenStoppedClick,
		tileOpenFlick,
		tileFold,
		tileMouseOver,
		controllerReset
	}

	/// <summary>
	/// Each non-none value gives FadeOut a scene to load or quit to once _FadeTimer reaches 1.
	/// </summary>
	public enum Transition
	{
		none,
		exitToMenu,
		startEndless,
		startSalvo,
		startLeftAileronMastery,
		quitApplication
	}

    public delegate void ShowGUI();
    public delegate void HideGUI();

    /// <summary>
    /// Unscaled sizes, read through border and parentSlideDistance.
    /// </summary>
    public int _border           = 8;
    public int _parentSlideDistance  = 8;

    [SerializeField]
    private float maxDragIncrement = 25;
    [SerializeField]
    private float minDragDelay = 0.1f;
}
