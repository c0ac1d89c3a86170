/*
 * Each frame, this component turns clicks on two buttons into lesson changes on the TutorialAI,
 * then redraws the HUD from the Player and TutorialAI state. A click on either button steps
 * tutorialAIlesson around a fixed ring of six lessons and sets handsOffTime to a small positive
 * value. Airspeed is then shown and tinted. While handsOffTime is positive the finger spots fade
 * out and a countdown is shown; otherwise the spots track the player's airbrake and aileron values
 * and the message describes the AI's current action. The lesson title is chosen last from
 * whichever lesson is current.
 */
using UnityEngine;

public class TutorialHUD : MonoBehaviour{
	public Font mainFont;
	/// <summary>
	/// Records whether the current press began on the prev or next button, so a release only resets
	/// handsOffTime for those presses.
	/// </summary>
	private bool prevnexthit;
	public GUIText airspeed, tutorialmessage, lessonname, autopilotmessage;
	public GUITexture prevButton, nextButton;
	public GUITexture leftFingerSpot,rightFingerSpot;
	public Player playerCtrl;
	public TutorialAI tutorialAI;
	
	void Start(){
		
	}
	
	void Update(){
		if (Input.GetMouseButtonDown (0)){
			prevnexthit=false;
			// The prev button is tested first, so if both buttons overlap the mouse position, prev
			// wins.
			if (prevButton.HitTest(Input.mousePosition)){
				prevnexthit=true;
				// A positive handsOffTime sends this same frame into the manual-control branch
				// below.
				tutorialAI.handsOffTime=0.01f;
				// Steps forward through the ring Fly, BankTurnRight, KnifeEdgeRight, StayInverted,
				// AirBrakeRight, Decelerate and back to Fly. Any other lesson value also becomes
				// Fly.
				tutorialAI.tutorialAIlesson=
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.Fly ? 
						TutorialAI.TutorialAILesson.BankTurnRight : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.BankTurnRight ? 
						TutorialAI.TutorialAILesson.KnifeEdgeRight : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.KnifeEdgeRight ? 
						TutorialAI.TutorialAILesson.StayInverted : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.StayInverted ? 
						TutorialAI.TutorialAILesson.AirBrakeRight : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.AirBrakeRight ? 
						TutorialAI.TutorialAILesson.Decelerate : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.Decelerate ? 
						TutorialAI.TutorialAILesson.Fly : 
						TutorialAI.TutorialAILesson.Fly;
			}
			else
			if (nextButton.HitTest(Input.mousePosition)){
				prevnexthit=true;
				tutorialAI.handsOffTime=0.01f;
				// Walks the same ring in reverse, so Fly becomes Decelerate and BankTurnRight
				// becomes Fly. Unlisted lessons again fall back to Fly.
				tutorialAI.tutorialAIlesson=
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.Fly ? 
						TutorialAI.TutorialAILesson.Decelerate : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.Decelerate ? 
						TutorialAI.TutorialAILesson.AirBrakeRight : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.AirBrakeRight ? 
						TutorialAI.TutorialAILesson.StayInverted : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.StayInverted ? 
						TutorialAI.TutorialAILesson.KnifeEdgeRight : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.KnifeEdgeRight ? 
						TutorialAI.TutorialAILesson.BankTurnRight : 
					tutorialAI.tutorialAIlesson==TutorialAI.TutorialAILesson.BankTurnRight ? 
						TutorialAI.TutorialAILesson.Fly : 
						TutorialAI.TutorialAILesson.Fly;
			}
			
		} else
		if (Input.GetMouseButtonUp (0) && prevnexthit){
			// Releasing a press that started on a button sets handsOffTime to 0.01 again.
			prevnexthit=false;
			tutorialAI.handsOffTime=0.01f;
		}
		
		// Speed is the length of the rigidbody's velocity vector.
		float airspeedfloat=playerCtrl.rigidbody.velocity.magnitude;
		// The "#.##" format gives at most two decimals and prints an empty string when the value
		// rounds to zero.
		airspeed.text=airspeedfloat.ToString("#.##");
		// InverseLerp clamps to 0..1, so speeds of 10 or less are red and 20 or more are white. A
		// speed of 15 gives (1, 0.5, 0.5).
		airspeed.color=Color.Lerp(new Color(1,0,0),new Color(1,1,1),Mathf.InverseLerp(10,20,airspeedfloat));
		
		if (tutorialAI.handsOffTime>0){
			// Lerping by unscaledDeltaTime*10 eases toward the target, about 17% per frame at 60
			// fps, and keeps fading even when timeScale is zero. Color.Lerp clamps t at 1 on long
			// frames.
			leftFingerSpot.color=Color.Lerp(leftFingerSpot.color,new Color(0.5f,0.5f,0.5f,0),Time.unscaledDeltaTime*10);
			rightFingerSpot.color=Color.Lerp(rightFingerSpot.color,new Color(0.5f,0.5f,0.5f,0),Time.unscaledDeltaTime*10);
			// White minus an alpha of 1 is fully transparent white, so the lesson message fades
			// out.
			tutorialmessage.color=Color.Lerp(tutorialmessage.color,Color.white-new Color(0,0,0,1),Time.unscaledDeltaTime*10);
			autopilotmessage.text="Manual control enabled. Tutorial AI activating in "+tutorialAI.handsOffTime.ToString("#.##")+" seconds.";
		}
		else{
			leftFingerSpot.color=Color.Lerp(leftFingerSpot.color,new Color(0.5f,0.5f,0.5f,1),Time.unscaledDeltaTime*10);
			rightFingerSpot.color=Color.Lerp(rightFingerSpot.color,new Color(0.5f,0.5f,0.5f,1),Time.unscaledDeltaTime*10);
			// The spots are placed in screen-fraction coordinates around (0.25, 0.5) and (0.75,
			// 0.5). Airbrake moves each spot outward by a/8 and aileron pitch moves it down by
			// p/4. For example, left airbrake 1 with pitch 1 gives (0.125, 0.25).
			leftFingerSpot.transform.localPosition=Vector3.Lerp(leftFingerSpot.transform.localPosition,new Vector3(0.25f-playerCtrl.leftAirbrakeActuation/8,0.5f-playerCtrl.leftAileronPitch/4,0),Time.unscaledDeltaTime*20);
			rightFingerSpot.transform.localPosition=Vector3.Lerp(rightFingerSpot.transform.localPosition,new Vector3(0.75f+playerCtrl.rightAirbrakeActuation/8,0.5f-playerCtrl.rightAileronPitch/4,0),Time.unscaledDeltaTime*20);
			autopilotmessage.text="Tutorial AI engaged. Touch the screen to take control.";
			
			// Maps the AI's current action to instruction text. Any action not listed shows "doing
			// nothing".
			tutorialmessage.text=tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.LevelOut?
					"Level Out":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.Invert?
					"Pull ailerons in opposite\ndirections to flip over":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.StayInverted?
					"Balance the ailerons":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.KnifeEdgeLeft?
					"Knife Edge Left":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.KnifeEdgeRight?
					"Balance the ailerons and pull\nair brake to keep nose up":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.BankLeft90?
					"Bank Left 90°":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.BankRight90?
					"Pull ailerons in opposite\ndirections to turn sideways":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.BankPullUp90?
					"Pull air brake, pull up a\nbit while keeping ailerons balanced":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.Climb?
					"Slide both thumbs down to climb":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.Dive?
					"Slide both thumbs up to dive":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.Decelerate?
					"Slide both thumbs outwards\nto activate both airbrakes":
				tutorialAI.tutorialAIaction==
				TutorialAI.TutorialAIAction.RightBrakeTurn90?
					"Slide just one thumb outwards\nto brake and turn":
					"doing nothing";
				// Fades the message back to opaque white.
				tutorialmessage.color=Color.Lerp(tutorialmessage.color,Color.white,Time.unscaledDeltaTime*10);
		}

		// Any lesson not listed here gets the generic "How to fly" title.
		lessonname.text=tutorialAI.tutorialAIlesson==
			TutorialAI.TutorialAILesson.StayInverted?
				"How to fly upside down":
			tutorialAI.tutorialAIlesson==
			TutorialAI.TutorialAILesson.KnifeEdgeRight?
				"How to fly on your side":
			tutorialAI.tutorialAIlesson==
			TutorialAI.TutorialAILesson.BankTurnRight?
				"How to perform a bank turn":
			tutorialAI.tutorialAIlesson==
			TutorialAI.TutorialAILesson.Fly?
				"How fly forwards at a steady speed":
			tutorialAI.tutorialAIlesson==
			TutorialAI.TutorialAILesson.Decelerate?
				"How to slow down rapidly":
			tutorialAI.tutorialAIlesson==
			TutorialAI.TutorialAILesson.AirBrakeRight?
				"How to perform a brake turn":
			"How to fly";
	}
}
