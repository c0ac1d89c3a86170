/*
 * Pops a callout open over a target transform, wobbles and scrolls it while its tint fades in and
 * out, then completes the tutorial step and destroys itself. Start hides both renderers and
 * shrinks the target. Show starts UpdatePosition, which copies the target's pose every frame until
 * the visible time and then the opacity have both run out.
 */
using UnityEngine;
using System.Collections;

public class Callout : MonoBehaviour {
   
    [SerializeField]
    float visibilityTime = 3f;
    [SerializeField]
    Transform target;
    [SerializeField]
    bool scrollHorizontal;
    [SerializeField]
    bool additiveEffect;

	bool _isUpdatingPosition;
	Vector3 _baseScale = Vector3.one;
	
	// -----------------------------------
    public void Show()
    {
        StartCoroutine(UpdatePosition());
    }

    void Start()
    {
        if (target)
        {
            // With additiveEffect the target's authored scale becomes the base; otherwise the base
            // is unit scale.
            _baseScale = additiveEffect ? target.localScale : Vector3.one;
            target.localScale = _baseScale * 0.1f;
            target.renderer.enabled = false;
        }
        if (renderer)
        {
            renderer.enabled = false;
            renderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
        }
    }

    IEnumerator UpdatePosition()
    {
		// return without starting another coroutine if we are
        // currently in the middle of one
        if( _isUpdatingPosition ) yield break;
        _isUpdatingPosition = true;
        
        float visTime = visibilityTime;
        float opacity = 0f;
        float popOpenScale = 0.1f;
        float popWobbleScale = 0.25f;
        target.renderer.enabled = true;
        if (renderer) renderer.enabled = true;
        while (target && (visTime > 0f || opacity > 0f))
        {
            transform.position = target.position;
            transform.rotation = target.rotation;
            popOpenScale = Mathf.Lerp(popOpenScale, 1f, Time.deltaTime * 10f);
            popWobbleScale = Mathf.Lerp(popWobbleScale, 0f, Time.deltaTime * 5f);
            // The lerp factor is the remaining visible time, so below 1 second the pop and wobble
            // give way to the plain base scale, which is reached exactly at zero.
            target.localScale = _baseScale * Mathf.Lerp(1f, popOpenScale + Mathf.Sin(Time.time * Mathf.PI * 9f) * popWobbleScale, visTime);
            transform.localScale = target.localScale;
            if (renderer) renderer.material.mainTextureOffset = scrollHorizontal ? new Vector2(Time.time * 0.2f, 0f) : new Vector2(0f, Time.time * 0.2f);

            if (visTime > 0f) visTime -= Time.deltaTime;
            // Opacity moves 0.5 per second, so a full fade in or out takes two seconds.
            opacity = Mathf.MoveTowards(opacity, visTime > 0f ? 1 : 0, Time.deltaTime * 0.5f);
            if (renderer) renderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f * opacity));
            yield return null;
        }
        if (target) target.localScale = _baseScale;
        if (renderer) renderer.enabled = false;

        _isUpdatingPosition = false;
        // The tutorial step is reported before the object destroys itself.
        TutorialSequence.tutorialsequence.StepComplete();

        Destroy(gameObject);
    }
}
