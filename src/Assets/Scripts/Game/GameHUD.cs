/*
 * Hooks OnLayoutChange to EventManager.onLayoutChange while enabled, unhooks it on disable, and
 * also calls it once from Start.
 */
using System.Collections;
using UnityEngine;

public class GameHUD : MonoBehaviour
{
	public Font mainFont;
	public GUIText quitmessage;
	
	void OnEnable ()
	{
		EventManager.onLayoutChange += OnLayoutChange;
	}
	
	void OnDisable()
	{
		EventManager.onLayoutChange -= OnLayoutChange;
	}
	
	void OnLayoutChange()
	{

	}
	
	void Start ()
	{
		OnLayoutChange();
	}
	
	IEnumerator GameHUDUpdate()
	{
		yield break;
	}
}
