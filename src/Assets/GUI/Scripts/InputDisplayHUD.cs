/*
 * Shows eight bar-shaped GUITextures that track the player's control inputs, read each frame from
 * InputHandler.inputhandler.playercontrolstate. The backquote key toggles the bars when the game
 * unpauses, and SetVisible starts or stops the UpdateThread coroutine. While it runs, the
 * coroutine shows a bar only while its control value is above zero. It sizes each bar by that
 * value and flashes the bar for a moment on the frame its control turns on. The _show and
 * _updateThread fields are shared between the event handlers and the coroutine, so only one loop
 * runs at a time.
 */
using UnityEngine;
using System.Collections;


public class InputDisplayHUD : MonoBehaviour
{
	public static	InputDisplayHUD		inputDisplayHud;
	[SerializeField] GUITexture			_guitexture_leftAileron;
	[SerializeField] GUITexture			_guitexture_rightAileron;
	[SerializeField] GUITexture			_guitexture_leftAileron_;
	[SerializeField] GUITexture			_guitexture_rightAileron_;
	[SerializeField] GUITexture			_guitexture_leftAirbrake;
	[SerializeField] GUITexture			_guitexture_rightAirbrake;
	[SerializeField] GUITexture			_guitexture_leftWingTuck;
	[SerializeField] GUITexture			_guitexture_rightWingTuck;
	/// <summary>
	/// Whether the bars should be shown; the coroutine loop keeps running only while this is true
	/// and the component is enabled.
	/// </summary>
	bool	_show;
	/// <summary>
	/// True while an UpdateThread loop is running, so repeated SetVisible(true) calls don't start a
	/// second one.
	/// </summary>
	bool	_updateThread;
	
	void OnEnable()
	{
		EventManager.onPause += OnPause;
		EventManager.onUnPause += OnUnPause;
		
		// The bars start hidden and only appear after the toggle key is used.
		SetVisible(false);
	}
	
	void OnDisable()
	{
		EventManager.onPause -= OnPause;
		EventManager.onUnPause -= OnUnPause;
		
		SetVisible(false);
		// Cleared so a later SetVisible(true) can start a fresh loop; an old loop would exit on
		// its next pass anyway, since enabled is false.
		_updateThread = false;
	}

	/// <summary>
	/// Hiding switches every bar off and sets _show false, which stops the loop on its next pass.
	/// Showing only starts the coroutine, which turns bars on frame by frame.
	/// </summary>
	void SetVisible(bool visible)
	{
		_show = visible;
		
		if (!visible)
		{
			_guitexture_leftAileron.enabled 	= false;
			_guitexture_rightAileron.enabled 	= false;
			_guitexture_leftAileron_.enabled 	= false;
			_guitexture_rightAileron_.enabled 	= false;
			_guitexture_leftAirbrake.enabled 	= false;
			_guitexture_rightAirbrake.enabled 	= false;
			_guitexture_leftWingTuck.enabled 	= false;
			_guitexture_rightWingTuck.enabled 	= false;
		}
		else
		{
			StartCoroutine(UpdateThread());
		}	
	}
	
	void OnPause()
	{
	}

	void OnUnPause()
	{
		// Holding backquote at the moment of unpausing flips visibility, so hidden becomes shown
		// and shown becomes hidden.
		if (Input.GetKey(KeyCode.BackQuote))
		{
			SetVisible(!_show);
		}
	}
	
 	IEnumerator UpdateThread()
	{
		// Dim blue with alpha 0.25, the resting tint an idle bar fades back to after a flash.
		Color neutral_color = new Color(0.2f, 0.3f, 0.5f, 0.25f);
		
		// If a loop is already running, this start returns at once. The running loop continues if
		// _show has been set back to true.
		if (_updateThread)
		{
			yield break;
		}
		_updateThread = true;

		float leftAileronPulse 	= 0.0f;
		float rightAileronPulse = 0.0f;	
		float leftAileronPulse_ 	= 0.0f;
		float rightAileronPulse_ 	= 0.0f;
		float leftAirbrakePulse 	= 0.0f;
		float rightAirbrakePulse 	= 0.0f;
		float leftWingTuckPulse 	= 0.0f;
		float rightWingTuckPulse 	= 0.0f;

		float leftAileronPulse2 = 0.0f;
		float rightAileronPulse2 = 0.0f;	
		float leftAileronPulse_2 = 0.0f;
		float rightAileronPulse_2 = 0.0f;
		float leftAirbrakePulse2 = 0.0f;
		float rightAirbrakePulse2 = 0.0f;
		float leftWingTuckPulse2 = 0.0f;
		float rightWingTuckPulse2 = 0.0f;

		bool leftAileronActive 	= false;
		bool rightAileronActive = false;	
		bool leftAileronActive_ 	= false;
		bool rightAileronActive_ = false;
		bool leftAirbrakeActive = false;
		bool rightAirbrakeActive = false;
		bool leftWingTuckActive = false;
		bool rightWingTuckActive = false;
		
		_show = true;
		
		while (enabled && _show)
		{
			yield return null;
			
			// Each bar shows only while its control value is above zero. The two wing-tuck bars
			// read leftAirbrake2 and rightAirbrake2.
			_guitexture_leftAileron.enabled 	= ((InputHandler.inputhandler.playercontrolstate.leftAileron > 0.0f));
			_guitexture_rightAileron.enabled 	= ((InputHandler.inputhandler.playercontrolstate.rightAileron > 0.0f));
			_guitexture_leftAileron_.enabled 	= ((InputHandler.inputhandler.playercontrolstate.leftAileron_ > 0.0f));
			_guitexture_rightAileron_.enabled 	= ((InputHandler.inputhandler.playercontrolstate.rightAileron_ > 0.0f));
			_guitexture_leftAirbrake.enabled 	= ((InputHandler.inputhandler.playercontrolstate.leftAirbrake > 0.0f));
			_guitexture_rightAirbrake.enabled 	= ((InputHandler.inputhandler.playercontrolstate.rightAirbrake > 0.0f));
			_guitexture_leftWingTuck.enabled 	= ((InputHandler.inputhandler.playercontrolstate.leftAirbrake2 > 0.0f));
			_guitexture_rightWingTuck.enabled 	= ((InputHandler.inputhandler.playercontrolstate.rightAirbrake2 > 0.0f));

			// The pulse jumps to 1 only on the frame a bar goes from hidden to shown. On every
			// other frame it decays, first by a Lerp toward 0 at 20 times unscaledDeltaTime, then
			// by a linear step of unscaledDeltaTime. For example, with dt 0.02 it goes 1 → 0.6 −
			// 0.02 = 0.58 → 0.328. Unscaled time keeps the decay running when Time.timeScale is
			// zero.
			leftAileronPulse		= (!leftAileronActive && _guitexture_leftAileron.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(leftAileronPulse, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			rightAileronPulse		= (!rightAileronActive && _guitexture_rightAileron.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(rightAileronPulse, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			leftAileronPulse_		= (!leftAileronActive_ && _guitexture_leftAileron_.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(leftAileronPulse_, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			rightAileronPulse_		= (!rightAileronActive_ && _guitexture_rightAileron_.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(rightAileronPulse_, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			leftAirbrakePulse		= (!leftAirbrakeActive && _guitexture_leftAirbrake.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(leftAirbrakePulse, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			rightAirbrakePulse		= (!rightAirbrakeActive && _guitexture_rightAirbrake.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(rightAirbrakePulse, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			leftWingTuckPulse		= (!leftWingTuckActive && _guitexture_leftWingTuck.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(leftWingTuckPulse, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			rightWingTuckPulse		= (!rightWingTuckActive && _guitexture_rightWingTuck.enabled)
									? 1.0f
									: Mathf.MoveTowards(Mathf.Lerp(rightWingTuckPulse, 0.0f, Time.unscaledDeltaTime*20.0f), 0.0f, Time.unscaledDeltaTime);
			
			// Turns the pulse into a size factor: pulse 1 gives 1 − 0.4 = 0.6 and pulse 0 gives 1.
			// So a bar shrinks to 60% on the frame it turns on, then grows back to full size.
			leftAileronPulse2			= 1.0f-Mathf.Min(1.0f, leftAileronPulse*0.4f);
			rightAileronPulse2		= 1.0f-Mathf.Min(1.0f, rightAileronPulse*0.4f);
			leftAileronPulse_2		= 1.0f-Mathf.Min(1.0f, leftAileronPulse_*0.4f);
			rightAileronPulse_2		= 1.0f-Mathf.Min(1.0f, rightAileronPulse_*0.4f);
			leftAirbrakePulse2		= 1.0f-Mathf.Min(1.0f, leftAirbrakePulse*0.4f);
			rightAirbrakePulse2		= 1.0f-Mathf.Min(1.0f, rightAirbrakePulse*0.4f);
			leftWingTuckPulse2		= 1.0f-Mathf.Min(1.0f, leftWingTuckPulse*0.4f);
			rightWingTuckPulse2		= 1.0f-Mathf.Min(1.0f, rightWingTuckPulse*0.4f);
			
			// The aileron bars are centred horizontally on the anchor. Their y origin is minus
			// their height, so they grow downward as the control value rises.
			_guitexture_leftAileron.pixelInset = new Rect(_guitexture_leftAileron.guiTexture.texture.width * GUIMain.UIScale * -0.5f,
															-_guitexture_leftAileron.guiTexture.texture.height * GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.leftAileron * leftAileronPulse2,
															_guitexture_leftAileron.guiTexture.texture.width 	* GUIMain.UIScale, 
															_guitexture_leftAileron.guiTexture.texture.height 	* GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.leftAileron * leftAileronPulse2);
			_guitexture_rightAileron.pixelInset = new Rect(_guitexture_rightAileron.guiTexture.texture.width * GUIMain.UIScale * -0.5f,
															-_guitexture_rightAileron.guiTexture.texture.height * GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.rightAileron * rightAileronPulse2,
															_guitexture_rightAileron.guiTexture.texture.width 	* GUIMain.UIScale, 
															_guitexture_rightAileron.guiTexture.texture.height 	* GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.rightAileron * rightAileronPulse2);
			// These bars keep y at 0 and only scale their height, so they grow upward from the
			// anchor.
			_guitexture_leftAileron_.pixelInset = new Rect(_guitexture_leftAileron_.guiTexture.texture.width * GUIMain.UIScale * -0.5f,
															0.0f,
															_guitexture_leftAileron_.guiTexture.texture.width 	* GUIMain.UIScale, 
															_guitexture_leftAileron_.guiTexture.texture.height 	* GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.leftAileron_ * leftAileronPulse_2);
			_guitexture_rightAileron_.pixelInset = new Rect(_guitexture_rightAileron_.guiTexture.texture.width * GUIMain.UIScale * -0.5f,
															0.0f,
															_guitexture_rightAileron_.guiTexture.texture.width 	* GUIMain.UIScale, 
															_guitexture_rightAileron_.guiTexture.texture.height 	* GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.rightAileron_ * rightAileronPulse_2);

			// The airbrake and wing-tuck bars have full height and are centred vertically; only
			// their width scales with value times the size factor. The left airbrake and the right
			// wing tuck sit left of the anchor and extend leftward. The other two sit right of it
			// and extend rightward.
			_guitexture_leftAirbrake.pixelInset = new Rect(-_guitexture_leftAirbrake.guiTexture.texture.width * GUIMain.UIScale * (0.25f+InputHandler.inputhandler.playercontrolstate.leftAirbrake*leftAirbrakePulse2),
															-_guitexture_leftAirbrake.guiTexture.texture.height * GUIMain.UIScale * 0.5f,
															_guitexture_leftAirbrake.guiTexture.texture.width * GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.leftAirbrake*leftAirbrakePulse2, 
															_guitexture_leftAirbrake.guiTexture.texture.height * GUIMain.UIScale);
			_guitexture_rightAirbrake.pixelInset = new Rect(_guitexture_rightAirbrake.guiTexture.texture.width * GUIMain.UIScale * -0.5f + _guitexture_rightAirbrake.guiTexture.texture.width * GUIMain.UIScale * (0.5f+0.25f*InputHandler.inputhandler.playercontrolstate.rightAirbrake),
															-_guitexture_rightAirbrake.guiTexture.texture.height * GUIMain.UIScale * 0.5f,
															_guitexture_rightAirbrake.guiTexture.texture.width * GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.rightAirbrake*rightAirbrakePulse2, 
															_guitexture_rightAirbrake.guiTexture.texture.height * GUIMain.UIScale);
			_guitexture_leftWingTuck.pixelInset = new Rect(_guitexture_leftWingTuck.guiTexture.texture.width * GUIMain.UIScale * -0.5f + _guitexture_leftWingTuck.guiTexture.texture.width * GUIMain.UIScale * (0.5f+0.25f*InputHandler.inputhandler.playercontrolstate.leftAirbrake2),
															-_guitexture_leftWingTuck.guiTexture.texture.height * GUIMain.UIScale * 0.5f,
															_guitexture_leftWingTuck.guiTexture.texture.width * GUIMain.UIScale * InputHandler.inputhandler.playercontrolstate.leftAirbrake2*leftWingTuckPulse2, 
															_guitexture_leftWingTuck.guiTexture.texture.height * GUIMain.UIScale);
			_guitexture_rightWingTuck.pixelInset = new Rect(-_guitexture_rightWingTuck.guiTexture.texture.width * GUIMain.UIScale * (0.25f+InputHandler.inputhandler.playercontrolstate.rightAirbrake2*rightWingTuckPulse2),
															-_guitexture_rightWingTuck.guiTexture.texture.height * GUIMain.UIScale * 0.5f,
															_guitexture_rightWingTuck.guiTexture.texture.width * GUIMain.UIScale *InputHandler.inputhandler.playercontrolstate.rightAirbrake2*rightWingTuckPulse2, 
															_guitexture_rightWingTuck.guiTexture.texture.height * GUIMain.UIScale);
			

			// A bar flashes white at pulse 1 and fades back to the neutral tint as the pulse
			// decays.
			_guitexture_leftAileron.color 			= Color.Lerp(neutral_color, Color.white, leftAileronPulse);
			_guitexture_rightAileron.color 			= Color.Lerp(neutral_color, Color.white, rightAileronPulse);						
			_guitexture_leftAileron_.color 			= Color.Lerp(neutral_color, Color.white, leftAileronPulse_);
			_guitexture_rightAileron_.color 		= Color.Lerp(neutral_color, Color.white, rightAileronPulse_);						
			_guitexture_leftAirbrake.color 		= Color.Lerp(neutral_color, Color.white, leftAirbrakePulse);
			_guitexture_rightAirbrake.color 		= Color.Lerp(neutral_color, Color.white, rightAirbrakePulse);						
			_guitexture_leftWingTuck.color 		= Color.Lerp(neutral_color, Color.white, leftWingTuckPulse);
			_guitexture_rightWingTuck.color 		= Color.Lerp(neutral_color, Color.white, rightWingTuckPulse);
			
			// Remembers this frame's visibility so the next frame can spot a hidden-to-shown
			// change and restart the pulse.
			leftAileronActive = _guitexture_leftAileron.enabled;
			rightAileronActive = _guitexture_rightAileron.enabled;
			leftAileronActive_ = _guitexture_leftAileron_.enabled;
			rightAileronActive_ = _guitexture_rightAileron_.enabled;
			leftAirbrakeActive = _guitexture_leftAirbrake.enabled;
			rightAirbrakeActive = _guitexture_rightAirbrake.enabled;
			leftWingTuckActive = _guitexture_leftWingTuck.enabled;
			rightWingTuckActive = _guitexture_rightWingTuck.enabled;
		}
		
		// The last loop pass can run after _show was cleared and switch bars back on, so they are
		// hidden again here.
		SetVisible(false);
		_updateThread = false;
	}
}
