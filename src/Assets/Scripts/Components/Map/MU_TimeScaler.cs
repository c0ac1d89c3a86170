/*
 * Eases the shared EventManager.scriptedEventTimeScale toward timeScale while enabled and back to
 * 1 when disabled, at transitionSpeed per unscaled second, clamped to the range 0 to 1.
 */
using UnityEngine;
using System.Collections;

public class MU_TimeScaler : MapUtil
{
	bool _adjustTime;
	[SerializeField]
	float timeScale = 1.0f;
	[SerializeField]
	float transitionSpeed = 1.0f;
	float _targetTimeScale = 1.0f;
	
	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		Gizmos.DrawIcon(transform.position, ("MU_SlowTime.psd"), false);
	}
	
	public override void OnEnable ()
	{
		_targetTimeScale = timeScale;
		StartCoroutine(AdjustTime());
		base.OnEnable ();
	}
	
	public override void OnDisable ()
	{
		_targetTimeScale = 1.0f;
		_adjustTime = _adjustTime && gameObject.activeInHierarchy;	// deactivation stops AdjustTime
		base.OnDisable();
	}
	
	IEnumerator AdjustTime()
	{
		if (_adjustTime)
		{
			yield break;
		}
		_adjustTime = true;
		// The loop ends only once the scale is back at 1 with a target of 1, so while enabled it
		// keeps holding the target; going from 1 to 0.25 at speed 1 takes 0.75 s.
		while (EventManager.scriptedEventTimeScale != _targetTimeScale || EventManager.scriptedEventTimeScale != 1.0f)
		{
			EventManager.scriptedEventTimeScale = Mathf.Clamp(Mathf.MoveTowards(EventManager.scriptedEventTimeScale, _targetTimeScale, Time.unscaledDeltaTime * transitionSpeed), 0.0f, 1.0f);
			yield return null;
		}
		_adjustTime = false;
	}
}
