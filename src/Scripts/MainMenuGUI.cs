/*
 * Runs the main menu: it lays out four buttons and their labels under a title logo, picks out the
 * hovered and pressed button from either a controller-driven reticle or the mouse, and fades the
 * screen and music before loading a scene or quitting. Start computes the layout, builds the
 * credits text and launches the MainMenuUpdate coroutine, which owns input handling and fading for
 * the rest of the menu's life. OnGUI draws the auto-scrolling credits only while the about action
 * is selected, and clearing that action hands control back to the coroutine. Layout is recomputed
 * whenever EventManager raises onLayoutChange.
 */
using UnityEngine;
using System.Collections;

public class MainMenuGUI : MonoBehaviour {
	private enum menuButton {none, play, tutorial, about, exit};
	private menuButton pressedButton = menuButton.none; //This is required to properly select menu button items
	private menuButton hoverButton = menuButton.none; //This indicates which button the cursor is hovering over
	private menuButton selectedAction = menuButton.none; //This indicates which menu button has been pressed
	
	public Font mainFont;
	/// <summary>
	/// Vertical scroll position of the credits in GUI pixels; reset to 0 whenever the about action
	/// is chosen and advanced by OnGUI.
	/// </summary>
	private float scrollOffset = 0f;
	
	private GUISkin DefaultGUISkin;
	
	//GUI elements	
	public GUIText hiscoretext;
	public GUIText versiontext;
	private CurrentBundleVersion bundleVersion;
	
	public AudioSource musicSource;
	public GUITexture blackScreen;
	public GUITexture titlelogo;
	public GUITexture vignette;
	public GUITexture button_play;
	public GUIText label_play;
	public GUITexture button_tutorial;
	public GUIText label_tutorial;
	public GUITexture button_about;
	public GUIText label_about;
	public GUITexture button_exit;
	public GUIText label_exit;

	/// <summary>
	/// 0 means the menu buttons are fully shown; rises to 1 while the credits are open, fading the
	/// buttons out.
	/// </summary>
	private float MenuFade = 0;
	/// <summary>
	/// 1 means the screen is dimmed and the music silent; it falls to 0 after Start and rises back
	/// to 1 before a scene load or quit. Input is only read once it settles at 0.
	/// </summary>
	private float BlackFade = 1;
	
	private string aboutString;
	
	void OnEnable () {
		// Subscribed while enabled so a resolution or layout change repositions every element; the
		// matching unsubscribe in OnDisable keeps the event from calling a disabled menu.
		EventManager.onLayoutChange += OnLayoutChange;
	}
	
	void OnDisable () {
		EventManager.onLayoutChange -= OnLayoutChange;
	}
	
	/// <summary>
	/// IMGUI pass that only draws while the credits are open; otherwise the menu is made of
	/// GUITexture and GUIText objects updated in MainMenuUpdate.
	/// </summary>
	void OnGUI () {
		if (selectedAction == menuButton.about) {
			GUI.skin = DefaultGUISkin;
			GUI.depth = 0;

			GUIStyle logsstyle = new GUIStyle(GUI.skin.label);
			logsstyle.richText = true;
			logsstyle.alignment = TextAnchor.UpperCenter;
			
			GUI.skin.font = mainFont;
			logsstyle.alignment = TextAnchor.UpperCenter;
			
			// Pane spans 10%–90% of the width and 50%–80% of the height in GUI coordinates; the
			// 1500-pixel-tall content scrolls through it.
			Rect scrollPane = new Rect();
			scrollPane.xMin = Screen.width * 0.1f;
			scrollPane.xMax = Screen.width * 0.9f;
			scrollPane.yMin = Screen.height * 0.5f;
			scrollPane.yMax = Screen.height * 0.8f;
			Rect scrollContent = new Rect(0, 0, Screen.width * 0.8f, 1500);
			Vector2 scrollVector = Vector2.zero;
			
			// OnGUI runs several times per frame (layout, input, repaint), so advancing only on
			// Repaint scrolls at 25 pixels per second instead of a multiple of that.
			if (Event.current.type == EventType.Repaint) scrollOffset += Time.deltaTime * 25f;
			scrollVector = new Vector2(0, scrollOffset);
			// Scrollbar styles are blanked so the view scrolls only from scrollOffset, not from
			// user dragging.
			GUI.skin.verticalScrollbar = GUIStyle.none;
			GUI.skin.horizontalScrollbar = GUIStyle.none;
			GUI.BeginScrollView(scrollPane, scrollVector, scrollContent, false, false);
			GUI.Box(scrollContent, aboutString, logsstyle);
			GUI.EndScrollView(true);
			
			GUIStyle buttonStyle = GUI.skin.button;
			// An invisible full-screen button catches any click to close the credits; the previous
			// button style is put back afterwards.
			GUI.skin.button = GUIStyle.none;
			Rect buttonRect = new Rect(0, 0, Screen.width, Screen.height);
			// Closes once the text has scrolled fully past the pane. Example: on a 1080-pixel-tall
			// screen the pane is 324 high, so it closes after scrollOffset passes 1824, about 73
			// seconds.
			if(scrollOffset > scrollContent.height + scrollPane.height || GUI.Button(buttonRect, string.Empty)) {
				button_play.color = button_tutorial.color = button_about.color = button_exit.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				DefaultGUISkin = Resources.Load("InGameLogsScrollerSkin", typeof(GUISkin)) as GUISkin;
				// Clearing the action lets MenuFade fall back to 0 in MainMenuUpdate, which fades
				// the buttons back in and resumes input.
				selectedAction = menuButton.none;
			}
			GUI.skin.button = buttonStyle;
		}
	}
	
	void OnLayoutChange(){
		// Black overlay always covers the whole screen; its alpha is driven by BlackFade.
		blackScreen.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		
		Rect pixelRect = new Rect(0, 0, 1, 1);
		// Gap is a sixteenth of an inch; height is the larger of 0.4 inch or 15% of the screen
		// height.
		float buttonGap = InputHandler.dpi * 0.0625f;
		float buttonHeight = Mathf.Max(InputHandler.dpi * 0.4f, Screen.height * 0.15f);
		
		pixelRect = vignette.pixelInset;
		pixelRect.width = Screen.width;
		// Vignette is a square as wide as the screen, centred on its own transform position.
		pixelRect.height = pixelRect.width;
		pixelRect.center = new Vector2(0, 0);
		vignette.pixelInset = pixelRect;
		
		//Move and scale title logo
		float titleScale = Screen.height * (CurrentBundleVersion.bundleIdentifier == "com.zallarel.StratoPro" ? 0.4f : 0.3f) / titlelogo.texture.height;
		pixelRect = titlelogo.pixelInset;
		pixelRect.width = titleScale * titlelogo.texture.width;
		pixelRect.height = titleScale * titlelogo.texture.height;
		pixelRect.center = new Vector2(Screen.width * 0.5f, Screen.height * (CurrentBundleVersion.bundleIdentifier == "com.zallarel.StratoPro" ? 0.75f : 0.8f));
		titlelogo.pixelInset = pixelRect;
		
		pixelRect.xMin = Screen.width * 0.175f;
		pixelRect.xMax = Screen.width * 0.825f;
		// Play sits below the logo with a gap equal to the logo's top margin. Example: screen
		// height 1000, logo 300 high centred at 800 gives yMin 650, yMax 950, margin 50, so play's
		// top is 600; with buttonHeight 150 its bottom is 450.
		pixelRect.yMax = titlelogo.pixelInset.yMin - (Screen.height - titlelogo.pixelInset.yMax);
		pixelRect.yMin = pixelRect.yMax - buttonHeight;
		button_play.pixelInset = pixelRect;
		// Each label is centred on its button.
		label_play.pixelOffset = button_play.pixelInset.center;
		
		pixelRect.xMin = Screen.width * 0.175f;
		// Tutorial and about share one row, split at 60% of the width with half the gap on either
		// side of the split.
		pixelRect.xMax = Screen.width * 0.6f - buttonGap * 0.5f;
		// Shifting both edges by the same amount moves the rect down one row without changing its
		// height.
		pixelRect.yMax -= buttonHeight + buttonGap;
		pixelRect.yMin -= buttonHeight + buttonGap;
		button_tutorial.pixelInset = pixelRect;
		label_tutorial.pixelOffset = button_tutorial.pixelInset.center;
		
		pixelRect.xMin = Screen.width * 0.6f + buttonGap * 0.5f;
		pixelRect.xMax = Screen.width * 0.825f;
		button_about.pixelInset = pixelRect;
		label_about.pixelOffset = button_about.pixelInset.center;
		
		pixelRect.xMin = Screen.width * 0.175f;
		pixelRect.xMax = Screen.width * 0.825f;
		pixelRect.yMax -= buttonHeight + buttonGap;
		pixelRect.yMin -= buttonHeight + buttonGap;
		button_exit.pixelInset = pixelRect;
		label_exit.pixelOffset = button_exit.pixelInset.center;
	}
	
	void Start () {
		// Start leaves both fades at 1, so the menu begins dimmed and silent and input is ignored
		// until BlackFade has fallen to 0.
		DefaultGUISkin = Resources.Load("InGameLogsScrollerSkin", typeof(GUISkin)) as GUISkin;
		bundleVersion = new CurrentBundleVersion();
		BlackFade = 1;
		MenuFade = 1;
		hoverButton = menuButton.none;
		pressedButton = menuButton.none;
		selectedAction = menuButton.none;
		
		// Layout must exist before the first frame, since the layout event may not fire at
		// startup.
		OnLayoutChange();
		
		aboutString =
@"<color=#ffffff><size=24>Programming, Art & Music</size>

<size=16>Jordan Vale</size>
<size=24>
PC XBox Controller Input Library:</size>

<size=16>Sam ""pixel"" Rowan</size>
<size=24>
PC (Windowed)Fullscreen Routines:</size>

<size=16>Casey Marsh</size>
<size=24>
Unity3D Troubleshooting / Advice:</size>

<size=16>TLinden</size>

<size=24>
QA Testing:</size>

<size=16>Robin ""Tempest"" Hale</size>

<size=16>Drew ""Captain Comet"" Fenwick</size>

<size=24>
Freesound.org samples by:</size>

<size=16>soundmaker01

fieldrec02

audiobits03

noisefox04

wavecraft05</size>
<size=24>
Special Thanks to:</size>

<size=16>nightowl(from libav IRC forums)</size>
<size=24>
Massive financial support from:</size>

<size=48>MOM</size>
<size=24>
Blackberry test platform provided by:</size>

<size=48>DAD</size>
</color>";
		
		// The coroutine runs for the life of the menu and only ends when a scene load or quit is
		// triggered.
		StartCoroutine (MainMenuUpdate());
	}
	
	IEnumerator MainMenuUpdate () {
		// Copy of the previous frame's controls, used to detect the frames where back, cancel and
		// confirm change state.
		InputHandler.PlayerControlState playerControlState_ = InputHandler.deepCopyPlayerControlState(InputHandler.inputhandler.playercontrolstate);
		
		while(true){
			yield return null;

			// Reticle only becomes usable once the screen has fully cleared.
			VirtualUIReticleHUD.reticle.reticleEnabled = BlackFade == 0f;
			
			
			versiontext.text = CurrentBundleVersion.bundleIdentifier + " v" + bundleVersion.version;
			
				// Fades use unscaled time, so they take about one second whatever the time scale
				// is.
				if(selectedAction == menuButton.about)
					MenuFade = Mathf.Min(1f, MenuFade + Time.unscaledDeltaTime);
				else
					MenuFade = Mathf.Max(0f, MenuFade - Time.unscaledDeltaTime);
				
				blackScreen.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0), new Color(0.5f, 0.5f, 0.5f, 0.5f), BlackFade);
				// Volume moves at up to 5 units per second toward the music level when BlackFade
				// is 0 and toward silence when it is 1, or toward silence whenever music or sound
				// is switched off.
				musicSource.volume = Mathf.MoveTowards(musicSource.volume, Mathf.Lerp(OptionMusic.music && OptionSound.sound ? OptionMusic.musicLevel : 0f, 0f, BlackFade), Time.unscaledDeltaTime*5);
				if(!musicSource.isPlaying && BlackFade == 0)
					musicSource.Play();
				
				if(selectedAction == menuButton.play) {
					BlackFade = Mathf.Min(1f, BlackFade + Time.unscaledDeltaTime);
					// BlackFade is clamped with Mathf.Min, so it lands on exactly 1 and the
					// equality test is reached; break then ends the coroutine.
					if(BlackFade == 1) {
						Application.LoadLevel("Endless");
						break;
					}
				}
				
			
				else if(selectedAction == menuButton.tutorial) {
					BlackFade = Mathf.Min(1f, BlackFade + Time.unscaledDeltaTime);
					if(BlackFade == 1) {
						Application.LoadLevel("Tutorial");
						break;
					}
				}


				else if(selectedAction == menuButton.exit) {
					BlackFade = Mathf.Min(1f, BlackFade + Time.unscaledDeltaTime);
					if(BlackFade == 1) {
						Application.Quit();
						break;
					}
				} else
					BlackFade = Mathf.Max(0f, BlackFade - Time.unscaledDeltaTime);

				// Buttons and labels are only recoloured while the fade is in progress; the
				// per-button colours below take over once it is complete.
				if(0 < MenuFade && MenuFade < 1) {
					button_exit.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0), MenuFade);
					button_about.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0), MenuFade);
					button_tutorial.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0), MenuFade);
					button_play.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0), MenuFade);
					label_exit.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0), MenuFade);
					label_about.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0), MenuFade);
					label_tutorial.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0), MenuFade);
					label_play.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0), MenuFade);
				}
				
				// While a fade runs or the credits are open, input is ignored; continue also skips
				// the snapshot refresh at the end of the loop.
				if((BlackFade > 0f && BlackFade < 1f) || MenuFade > 0f) {
					continue;
				}
				
				// With the reticle active, hover comes from the element it highlights; otherwise
				// the mouse position is hit-tested and reported to the reticle as hoveredGUI.
				if(VirtualUIReticleHUD.reticle.reticleActive) {
					if(VirtualUIReticleHUD.reticle.highlightedGUI == button_play) {
						hoverButton = menuButton.play;
					} else if(VirtualUIReticleHUD.reticle.highlightedGUI == button_tutorial) {
						hoverButton = menuButton.tutorial;
					} else if(VirtualUIReticleHUD.reticle.highlightedGUI == button_about) {
						hoverButton = menuButton.about;
					} else if(VirtualUIReticleHUD.reticle.highlightedGUI == button_exit) {
						hoverButton = menuButton.exit;
					} else {
						hoverButton = menuButton.none;
					}
				} else {
					//First Get which button we are hovering on
					if(button_play.HitTest(Input.mousePosition)){
						hoverButton = menuButton.play;
						VirtualUIReticleHUD.reticle.hoveredGUI = button_play;
					} else if(button_tutorial.HitTest(Input.mousePosition)) {
						hoverButton = menuButton.tutorial;
						VirtualUIReticleHUD.reticle.hoveredGUI = button_tutorial;
					} else if(button_about.HitTest(Input.mousePosition)) {
						hoverButton = menuButton.about;
						VirtualUIReticleHUD.reticle.hoveredGUI = button_about;
					} else if(button_exit.HitTest(Input.mousePosition)) {
						hoverButton = menuButton.exit;
						VirtualUIReticleHUD.reticle.hoveredGUI = button_exit;
					} else {
						hoverButton = menuButton.none;
						VirtualUIReticleHUD.reticle.hoveredGUI = null;
					}
				}
				//Check for Keypress
				if((InputHandler.inputhandler.playercontrolstate.back && !playerControlState_.back)
					||	(InputHandler.inputhandler.playercontrolstate.cancel && !playerControlState_.cancel)) {
					// Back or cancel first leaves reticle mode; only when the reticle is already
					// off does it choose exit, which fades out and quits.
					if(VirtualUIReticleHUD.reticle.reticleActive) { // if reticle is in use, drop back to component selection
						VirtualUIReticleHUD.reticle.reticleActive = (VirtualUIReticleHUD.reticle.GetComponent<GUITexture>()).enabled = false;
						VirtualUIReticleHUD.reticle.highlightedGUI = null;
					} else {
						selectedAction = menuButton.exit;
						pressedButton = menuButton.none;
					}
				}

				// Start is read as held, not as a fresh press, so holding it selects play on any
				// frame that reaches this point.
				if(InputHandler.inputhandler.playercontrolstate.start) {
					selectedAction = menuButton.play;
				}
				
				//Check BUTTON PRESSES
				if(VirtualUIReticleHUD.reticle.reticleActive) {
					// A selection needs press and release on the same button: press records the
					// button, release selects it only if it is still hovered, so moving off before
					// release cancels.
					if(InputHandler.inputhandler.playercontrolstate.confirm && !playerControlState_.confirm) {
						//1: Keydown of confirm, hover button is ignored for toggling at this level
						pressedButton = hoverButton;
					} else if(!InputHandler.inputhandler.playercontrolstate.confirm && playerControlState_.confirm) {
						//2: Keyup of confirm (menu item was selected)
						if(pressedButton == hoverButton) {
							selectedAction = pressedButton;
						}
						
						//If about button, restart the credits scroll
						if(selectedAction == menuButton.about) {
							scrollOffset = 0;
						}
						pressedButton = menuButton.none;
					} else if(playerControlState_.confirm) { 
						//3: No change in confirm, however, confirm was held down (menu button is still pressed)
						button_play.color = pressedButton == hoverButton && pressedButton == menuButton.play ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.play ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_tutorial.color = pressedButton == hoverButton && pressedButton == menuButton.tutorial ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.tutorial ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_about.color = pressedButton == hoverButton && pressedButton == menuButton.about ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.about ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_exit.color = pressedButton == hoverButton && pressedButton == menuButton.exit ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.exit ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
					} else { 
						// 4: No confirm at all (no menu button pressed)
						button_play.color = hoverButton == menuButton.play ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_tutorial.color = hoverButton == menuButton.tutorial ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_about.color = hoverButton == menuButton.about ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_exit.color = hoverButton == menuButton.exit ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
					}
 				} else { // Mouse control is active
					// Mouse path mirrors the reticle path, using left-button down, up and held
					// states in place of confirm edges.
					if(Input.GetMouseButtonDown(0)) {
						pressedButton = hoverButton;
					} else if(Input.GetMouseButtonUp(0)){
						if(pressedButton == hoverButton) {
							selectedAction = pressedButton;
						}
						
						//If about button, restart the credits scroll
						if(selectedAction == menuButton.about) {
							scrollOffset = 0;
						}
						pressedButton = menuButton.none;
					} else if(Input.GetMouseButton(0)){
						button_play.color = pressedButton == hoverButton && pressedButton == menuButton.play ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.play ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_tutorial.color = pressedButton == hoverButton && pressedButton == menuButton.tutorial ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.tutorial ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_about.color = pressedButton == hoverButton && pressedButton == menuButton.about ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.about ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_exit.color = pressedButton == hoverButton && pressedButton == menuButton.exit ? new Color(1f,1f,1f,1f) : pressedButton == menuButton.exit ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
					} else {
						button_play.color = hoverButton == menuButton.play ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_tutorial.color = hoverButton == menuButton.tutorial ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_about.color = hoverButton == menuButton.about ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
						button_exit.color = hoverButton == menuButton.exit ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.25f);
					}
				}
			// Snapshot taken last so the next frame's edge tests compare against this frame.
			playerControlState_ = InputHandler.deepCopyPlayerControlState(InputHandler.inputhandler.playercontrolstate);
		}
	}
}
