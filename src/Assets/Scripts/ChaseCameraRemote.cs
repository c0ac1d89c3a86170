/*
 * UpdateCommand copies this component's control and chase-override settings into OptionControl and
 * ChaseCamera, setting the binding parameter before OptionControl updates its binding camera. It
 * then starts a coroutine that holds a busy flag for _delay unscaled seconds; calls made while
 * that flag is set leave the running timer alone.
 */
using UnityEngine;
using System.Collections;

public class ChaseCameraRemote : MonoBehaviour {

	public bool _activate;
	public InputHandler.PlayerControlParameter _focusedControl;
	[SerializeField] private float _delay = 1.0f;
	
	private bool _delayTutorialTrigger = false;
	
	public void UpdateCommand( )
	{
		OptionControl.optioncontrol.currentBindingParameter = _focusedControl;
		ChaseCamera.chasecamera.chaseOverride = _activate;
		OptionControl.optioncontrol.SetBindingCamera();
		StartCoroutine(DelayTutorialTrigger());
	}
	
	private IEnumerator DelayTutorialTrigger(){
		if(_delayTutorialTrigger){
			yield break;
		}else{
			_delayTutorialTrigger = true;
			
			float delay = _delay;
			while(delay > 0.0f){
				delay = Mathf.MoveTowards(delay, 0.0f, Time.unscaledDeltaTime);
				yield return null;
			}
			
			_delayTutorialTrigger = false;
		}
	}
}
