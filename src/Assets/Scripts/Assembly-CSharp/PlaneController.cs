/*
 * Each frame, reads InputHandler's control state and writes the wing controls on the Player
 * component on the same object. It uses one of two mappings. Standard controls mix pitch and roll
 * axes and their underscore counterparts, while the other mode takes per-surface values directly.
 * Afterwards, wing tuck reduces the airbrakes and limits how far down the ailerons can go, and the
 * averages are refreshed.
 */
using UnityEngine;
using System.Collections;

public class PlaneController : MonoBehaviour {

	private Player player;
	void Start () {
		player = GetComponent<Player>();
		StartCoroutine(UpdateControls());
	}
	
	IEnumerator UpdateControls(){
		while(true){
			yield return null;
			if (InputHandler.inputhandler.useStandardControls){
				// Each side is a positive term minus a negative term, each clamped to 0..1. Pitch
				// alone gives both ailerons 1, and roll alone gives left 1 and right -1. With
				// pitch 1 and roll_ 1, the left aileron is 0 and the right is 1, because each
				// input is faded out by its crossing partner.
				player.leftAileronPitch  = Mathf.Clamp(Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.pitch,  0, InputHandler.inputhandler.playercontrolstate.roll_)+Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.roll,0,InputHandler.inputhandler.playercontrolstate.pitch_),0f,1f)-Mathf.Clamp(Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.pitch_,0, InputHandler.inputhandler.playercontrolstate.roll )+Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.roll_,0,InputHandler.inputhandler.playercontrolstate.pitch),0f,1f);
				player.rightAileronPitch = Mathf.Clamp(Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.pitch,  0, InputHandler.inputhandler.playercontrolstate.roll  )+Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.roll_,0,InputHandler.inputhandler.playercontrolstate.pitch_),0f,1f)-Mathf.Clamp(Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.pitch_,0, InputHandler.inputhandler.playercontrolstate.roll_)+Mathf.Lerp(InputHandler.inputhandler.playercontrolstate.roll,0,InputHandler.inputhandler.playercontrolstate.pitch),0f,1f);
				// The stronger of yaw and brake is used, then faded toward 0 by the opposite yaw.
				// So yaw 1 alone gives the left side 1 and the right side 0.
				player.leftAirbrakeActuation  = Mathf.Clamp(Mathf.Lerp(Mathf.Max(InputHandler.inputhandler.playercontrolstate.yaw,InputHandler.inputhandler.playercontrolstate.brake),0,InputHandler.inputhandler.playercontrolstate.yaw_),0f,1f);
				player.rightAirbrakeActuation = Mathf.Clamp(Mathf.Lerp(Mathf.Max(InputHandler.inputhandler.playercontrolstate.yaw_,InputHandler.inputhandler.playercontrolstate.brake),0,InputHandler.inputhandler.playercontrolstate.yaw),0f,1f);
				// SmoothStep clamps its last argument to 0..1, so at frame times of about 1/15 s
				// or longer the tuck jumps straight to its target.
				player.leftWingTuck  = Mathf.SmoothStep(player.leftWingTuck,  InputHandler.inputhandler.playercontrolstate.tuckLeft,  Time.deltaTime*15f);
				player.rightWingTuck = Mathf.SmoothStep(player.rightWingTuck, InputHandler.inputhandler.playercontrolstate.tuckRight, Time.deltaTime*15f);
			} else {
				player.leftAileronPitch  = InputHandler.inputhandler.playercontrolstate.leftAileron - InputHandler.inputhandler.playercontrolstate.leftAileron_;
				player.rightAileronPitch = InputHandler.inputhandler.playercontrolstate.rightAileron - InputHandler.inputhandler.playercontrolstate.rightAileron_;
				player.leftAirbrakeActuation = InputHandler.inputhandler.playercontrolstate.leftAirbrake;
				player.leftWingTuck = Mathf.SmoothStep(player.leftWingTuck, InputHandler.inputhandler.playercontrolstate.leftAirbrake2, Time.unscaledDeltaTime*15f);
				player.rightAirbrakeActuation = InputHandler.inputhandler.playercontrolstate.rightAirbrake;
				player.rightWingTuck = Mathf.SmoothStep(player.rightWingTuck, InputHandler.inputhandler.playercontrolstate.rightAirbrake2, Time.unscaledDeltaTime*15f);
			}
	
			// A fully tucked wing has no airbrake.
			player.leftAirbrakeActuation = Mathf.Lerp(player.leftAirbrakeActuation, 0, player.leftWingTuck);
			player.rightAirbrakeActuation = Mathf.Lerp(player.rightAirbrakeActuation, 0, player.rightWingTuck);
			// Raises the lowest allowed aileron value from -1 toward 0 as tuck grows. At tuck 0.5
			// the floor is -0.5.
			player.leftAileronPitch = Mathf.Max(player.leftAileronPitch, Mathf.Lerp(-1f, 0, player.leftWingTuck));
			player.rightAileronPitch = Mathf.Max(player.rightAileronPitch, Mathf.Lerp(-1f, 0, player.rightWingTuck));
			
			
			player.averageWingTuck = (player.leftWingTuck + player.rightWingTuck)*0.5f;
			player.averageAileron = (player.leftAileronPitch + player.rightAileronPitch)*0.5f;
		}
	}
}
