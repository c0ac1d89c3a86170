/*
 * Turns up to two touches into left and right flight control values held in playercontrolstate. A
 * touch that begins on the left half of the screen drives the left values, and one that begins on
 * the right half drives the right values. ControllerActivation resets the finger slots and the
 * state, then starts a coroutine that polls touches each frame while controllerEnabled stays true.
 * Each tracked finger has an anchor, and its offset from that anchor sets the brake and aileron
 * values.
 */
using UnityEngine;
using System.Collections;

public class TouchInputHandler : MonoBehaviour {
	public static TouchInputHandler touchinputhandler;
	public bool controllerEnabled;
	public InputHandler.PlayerControlState playercontrolstate;
	private Vector2 leftTouchAnchor;
	private Vector2 rightTouchAnchor;
	/// <summary>
	/// -1 marks a side with no finger. Another touch on a side that already has a finger is ignored
	/// until the first one ends.
	/// </summary>
	int leftTouch = -1, rightTouch = -1;
	Vector2 dragDist;
	void Awake () {
		TouchInputHandler.touchinputhandler = this;
		this.leftTouchAnchor = new Vector2(Screen.width*0.25f,Screen.height*0.5f);
		this.rightTouchAnchor = new Vector2(Screen.width*0.75f,Screen.height*0.5f);
		this.leftTouch = -1;
		this.rightTouch = -1;
	}
	IEnumerator TouchInput () {
		while(controllerEnabled){
			yield return null;
			// The reach is half of InputHandler.dpi on each axis.
			this.dragDist = new Vector2(InputHandler.dpi*0.5f,InputHandler.dpi*0.5f);
			if(Input.touchCount > 0){
				for(int i=0; i<Input.touchCount; i++){
					Touch touchPt = Input.GetTouch(i);
					switch(touchPt.phase){
					case TouchPhase.Began:
						//Left half of screen
						if(touchPt.position.x < Screen.width*0.5f && leftTouch == -1){
							leftTouchAnchor = touchPt.position;
							leftTouch = touchPt.fingerId;
							playercontrolstate.leftAirbrake = 0;
						}
						//Right half of screen
						else if(touchPt.position.x >= Screen.width*0.5f && rightTouch == -1){
							rightTouchAnchor = touchPt.position;
							rightTouch = touchPt.fingerId;
							playercontrolstate.rightAirbrake = 0;
						}
						break;
					case TouchPhase.Canceled:
					case TouchPhase.Ended:
						// Each side is checked on its own, and a side that loses its finger drops
						// its outputs to zero.
						if(leftTouch == touchPt.fingerId){
							leftTouch = -1;
							playercontrolstate.leftAirbrake = 0;
							playercontrolstate.leftAileron = 0;
							playercontrolstate.leftAileron_ = 0;
						}
						if(rightTouch == touchPt.fingerId){
							rightTouch = -1;
							playercontrolstate.rightAirbrake = 0;
							playercontrolstate.rightAileron = 0;
							playercontrolstate.rightAileron_ = 0;
						}
						break;
					case TouchPhase.Moved:
						if(leftTouch == touchPt.fingerId){
							// The anchor is pulled along so it stays within dragDist of the
							// finger, which keeps each ratio below in -1..1. For example, with
							// dragDist.x 80, anchor x 100 and finger x 250, the anchor moves to
							// 170, and leftAirbrake = 80 / -80 = -1.
							leftTouchAnchor = new Vector2(Mathf.Clamp( leftTouchAnchor.x, touchPt.position.x-dragDist.x, touchPt.position.x+dragDist.x), Mathf.Clamp( leftTouchAnchor.y, touchPt.position.y-dragDist.y, touchPt.position.y+dragDist.y));
							//Sticky brake
							playercontrolstate.leftAirbrake = (touchPt.position.x - leftTouchAnchor.x) / -dragDist.x;
							//Aileron
							playercontrolstate.leftAileron = Mathf.Abs(Mathf.Max(0,(touchPt.position.y - leftTouchAnchor.y) / -dragDist.y));
							// Screen y grows upward, so leftAileron holds how far the finger is
							// below the anchor and leftAileron_ how far it is above. Both are
							// magnitudes from 0 to 1.
							playercontrolstate.leftAileron_ = Mathf.Abs(Mathf.Min(0,(touchPt.position.y - leftTouchAnchor.y) / -dragDist.y));
						}
						if(rightTouch == touchPt.fingerId){
							// The right brake divides by +dragDist, the left by -dragDist, so
							// dragging toward the outer screen edge is positive on both sides.
							rightTouchAnchor = new Vector2(Mathf.Clamp( rightTouchAnchor.x, touchPt.position.x-dragDist.x, touchPt.position.x+dragDist.x), Mathf.Clamp( rightTouchAnchor.y, touchPt.position.y-dragDist.y, touchPt.position.y+dragDist.y));
							//Sticky brake
							playercontrolstate.rightAirbrake = (touchPt.position.x - rightTouchAnchor.x) / dragDist.x;
							//Aileron
							playercontrolstate.rightAileron = Mathf.Abs(Mathf.Max(0,(touchPt.position.y - rightTouchAnchor.y) / -dragDist.y));
							playercontrolstate.rightAileron_ = Mathf.Abs(Mathf.Min(0,(touchPt.position.y - rightTouchAnchor.y) / -dragDist.y));
						}
						break;
					}
				}
			}
		}
	}
	public void ControllerActivation(){
		if(controllerEnabled){
			leftTouch = rightTouch = -1;
			// A new state drops any values left over from an earlier run.
			playercontrolstate = new InputHandler.PlayerControlState();
			StartCoroutine(TouchInput());
		}
	}
}
