/*
 * Waits for a first input from an Xbox pad, the keyboard or a HID device and records which came
 * first by setting an integer on targetAnimator: 0, 1 or 2 respectively. The coroutine starts in
 * Start, idles until activated is set true, then polls every frame. HID devices are probed one
 * index at a time; the HID handler's earlier state is restored unless a HID control won, in which
 * case that choice is saved to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class ControlSelectionListener : MonoBehaviour {
	
	public bool activated;
	
	[SerializeField]
	private Animator targetAnimator;
	
	[SerializeField]
	private string controllerTypeString = "ControllerType";
	
	private bool _listenForControl = false;
	
	public void Start () {
		StartCoroutine(ListenForControl());
	}
	
	private IEnumerator ListenForControl(){
		if(_listenForControl){
			yield break;
		}else{
			_listenForControl = true;
			
			XboxInputHandler.xboxinputhandler.controllerEnabled = true;//Must do this to get Xbox values... for some reason.
			yield return new WaitForEndOfFrame();//the pad is read once before listening
			
			while(!activated){
				yield return null;
			}
			
			bool HIDActive = HIDInputHandler.hidinputhandler.controllerEnabled;
			int HIDDeviceIndex = HIDInputHandler.hidinputhandler.deviceIndex;
			bool HIDSelected = false;
			float HIDScanInterval = 0.25f;
			float HIDScanDelay = 0.0f;
			int HIDScanIndex = -1;
			HIDInputHandler.hidinputhandler.scanControls = true;
			HIDInputHandler.hidinputhandler.scanOnlyButtons = true;
			HIDInputHandler.hidinputhandler.controllerEnabled = true;
			
			// With several inputs in one frame, later SetInteger calls override earlier ones, so
			// HID beats Enter, which beats the Xbox A button.
			while(_listenForControl){
				if(XboxInputHandler.xboxinputhandler.XInput_GetValue(XboxInputHandler.XInput_Index.a) == 1.0f){
					targetAnimator.SetInteger(controllerTypeString, 0);
					_listenForControl = false;
				}
				if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)){
					targetAnimator.SetInteger(controllerTypeString, 1);
					_listenForControl = false;
				}
				
				// Every 0.25 unscaled seconds this moves to the next device index, cycling 0
				// through 10 from the starting -1, and clears controlMoved; a HID press only
				// counts on the frames between switches.
				HIDScanDelay -= Time.unscaledDeltaTime;
				if(HIDScanDelay <= 0.0f){
					HIDScanDelay = HIDScanInterval;
					HIDScanIndex = (HIDScanIndex+1)%11;
					HIDInputHandler.hidinputhandler.deviceIndex = HIDScanIndex;
					HIDInputHandler.hidinputhandler.SetAxesButtonNames();
					HIDInputHandler.hidinputhandler.controlMoved = HIDInputHandler.HInput_Index.none;
				}else{
					if(HIDInputHandler.hidinputhandler.controlMoved != HIDInputHandler.HInput_Index.none){
						HIDSelected = true;
						targetAnimator.SetInteger(controllerTypeString, 2);
						_listenForControl = false;
					}
				}
				
				yield return null;
			}
			
			HIDInputHandler.hidinputhandler.scanControls = false;
			HIDInputHandler.hidinputhandler.scanOnlyButtons = false;
			if(!HIDSelected){
				HIDInputHandler.hidinputhandler.controllerEnabled = HIDActive;
				HIDInputHandler.hidinputhandler.deviceIndex = HIDDeviceIndex;
				HIDInputHandler.hidinputhandler.SetAxesButtonNames();
			}else{
				PlayerPrefs.SetInt("HIDInputHandler.hidinputhandler.controllerEnabled", 1);
				PlayerPrefs.SetInt("HIDInputHandler.deviceIndex", HIDInputHandler.hidinputhandler.deviceIndex);
			}
			
			activated = false;
			_listenForControl = false;
		}
	}
}
