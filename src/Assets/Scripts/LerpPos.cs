/*
 * Moves the object from backSlideAmount behind its placed position back to it as t goes from 0 to
 * 1, and switches its renderers only when t crosses zero.
 */
using System;
using UnityEngine;

[Serializable]
public class LerpPos : MonoBehaviour
{

	Vector3 endPos;
	Vector3 startPos;

	[SerializeField] Renderer[] rendererList;

	[SerializeField] float backSlideAmount;

	bool _visible;
	public bool hideRenderers;

	void Awake()
	{
		endPos = transform.position;
		startPos = endPos - (transform.forward * backSlideAmount);
		transform.position = startPos;
	}
	
	public void SetRenderers(bool visible)
	{
		foreach (Renderer renderer in rendererList)
			renderer.enabled = hideRenderers ? false : visible;
	}
	
	public void SetLerpPos(float t)
	{
		// The fourth root front-loads motion: t = 0.0625 already lands halfway.
		transform.position = Vector3.Lerp(startPos, endPos, Mathf.Pow(t, .25f));
		
		bool visible = t > 0;
		if (visible != _visible)
		{
			SetRenderers(visible);
			_visible = visible;
		}
	}
}
