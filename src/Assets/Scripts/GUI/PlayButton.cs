/*
 * A menu tile that writes the shared GUIMain.transition: its own transition on click or on a fresh
 * start press, and a quit on back or cancel. A coroutine polls input every fixed step and compares
 * each button with its state in the previous step, so a held button acts only once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayButton : GUITile {

	public static PlayButton playbutton;

	public GUIMain.Transition transition;

	bool _startButton=false;
	bool _quitButton=false;
	bool _cancelButton=false;

	public override void Awake(){
		playbutton=this;
		transition=GUIMain.Transition.startEndless;
		base.Awake();
	}

	public override void Start(){
		base.Start();

		StartCoroutine(PollInput());
	}

	
	IEnumerator PollInput(){
		while(true){		
			// Menu input counts only when the fade is zero and test mode is off; otherwise a fresh
			// cancel clears any pending transition.
			if(GUIMain.guimain._BlackFade==0 && OptionControl.optioncontrol._testMode==false){
				if(InputHandler.inputhandler.playercontrolstate.start && !_startButton){
					GUIMain.transition=transition;
				}else if(InputHandler.inputhandler.playercontrolstate.back || InputHandler.inputhandler.playercontrolstate.cancel){
					// Quitting needs a fresh press and no opened parent panel.
					if(!_quitButton && !GUIMain.guimain.currentOpenedParent)
					   GUIMain.transition=GUIMain.Transition.quitApplication;
				}
			}else if(InputHandler.inputhandler.playercontrolstate.cancel && !_cancelButton){	
				GUIMain.transition=GUIMain.Transition.none;
			}else{
				// Withdraws a pending quit once back and cancel were released.
				if(GUIMain.transition == GUIMain.Transition.quitApplication && !_quitButton)
				   GUIMain.transition=GUIMain.Transition.none;
			}

			_startButton=InputHandler.inputhandler.playercontrolstate.start;
			
			_quitButton=(InputHandler.inputhandler.playercontrolstate.back || InputHandler.inputhandler.playercontrolstate.cancel);
			_cancelButton=(InputHandler.inputhandler.playercontrolstate.cancel);

			yield return new WaitForFixedUpdate();
		}
	}

	public override void OnClick(Vector2 clickPosition,bool MouseClick=false){
		// Holding backquote while clicking resets the stored challenge intro value to 0.
		if(Input.GetKey(KeyCode.BackQuote)){
			PlayerPrefs.SetInt("challenge_intro",0);
		}

		GUIMain.transition=transition;
		base.OnClick(clickPosition);
	}
}
