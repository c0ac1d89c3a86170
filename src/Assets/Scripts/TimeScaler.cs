/*
 * Eases EventManager.scriptedEventTimeScale toward this component's timeScale at transitionSpeed
 * per real second, clamped to 0–1. Going from 1 to 0 at speed 2 takes half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimeScaler : MonoBehaviour {

    [SerializeField]
    float timeScale = 1f;
    [SerializeField]
    float transitionSpeed = 1f;

    bool _adjustTime;
	
	// -----------------------------------
    public void SetTimeScale()
    {
        StartCoroutine(AdjustTime());
    }

    IEnumerator AdjustTime()
    {
        // A run already in progress makes repeat calls return at once.
        if (_adjustTime) yield break;
        _adjustTime = true;

        while (EventManager.scriptedEventTimeScale != timeScale)
        {
            // Unscaled delta keeps the easing moving even when the game's time scale is zero.
            EventManager.scriptedEventTimeScale = Mathf.Clamp(
                Mathf.MoveTowards(
                EventManager.scriptedEventTimeScale,
                    timeScale,
                    Time.unscaledDeltaTime * transitionSpeed),
            0f, 1f);
            yield return null;
        }

        _adjustTime = false;
    }
}
