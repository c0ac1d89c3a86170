/*
 * Holds an Animator frozen in playback mode from enable until Play is called, then resumes it,
 * optionally sets one integer parameter, and, when an auto-advance time is set, counts that many
 * seconds before reporting the tutorial step complete.
 */
using UnityEngine;
using System.Collections;

public class RemoteAnimationTrigger : MonoBehaviour 
{
    [SerializeField]
    private Animator _animator;   
    [SerializeField]
    private string _animationProperty = string.Empty;
    [SerializeField]
    private int _animationPropertyValue;
    [SerializeField]
    private float _autoAdvance;
	
	private bool _delayTutorialTrigger;


    private void OnEnable()
    {
        _animator.StartPlayback();
    }

    public void Play()
    {
        _animator.StopPlayback();
        
        if (_animationProperty != string.Empty)
        {
            Debug.Log(_animationProperty + " " + _animationPropertyValue);
	        _animator.SetInteger(_animationProperty, _animationPropertyValue);
        }	

    	// A zero auto-advance leaves completing the tutorial step to other code.
    	if (_autoAdvance != 0)
                StartCoroutine (DelayTutorialTrigger ());
    }




       	private IEnumerator DelayTutorialTrigger()
	{

		// The flag drops a second Play made during the countdown, so StepComplete fires once per
		// countdown rather than once per call.
		if (_delayTutorialTrigger)
			yield break;
		
		_delayTutorialTrigger = true;
		
		float time = _autoAdvance;
		while (time > 0)
		{
			// Unscaled delta time keeps the countdown running even when the time scale is zero.
			time = Mathf.MoveTowards(time, 0, Time.unscaledDeltaTime);
			yield return null;
		}
		
		TutorialSequence.tutorialsequence.StepComplete ();		
		_delayTutorialTrigger = false;
	}
	
	
}
