/*
 * Holds game-wide static state and events: game stage, pause, time scales, UI pulse values, the
 * mouse idle timer and drag state. Each Update recomputes Time.timeScale, refreshes the pulses and
 * mouse values, and raises onLayoutChange, onColorBlindChange or onBSideChange when the screen
 * size or either flag differs from the copy kept in the instance.
 */
using UnityEngine;

public class EventManager : MonoBehaviour
{
	public enum GameStage { intro, running, outro, cleanup, transition }
	public delegate void OnLayoutChange();
	public delegate void OnGameStateChanged();

	public static EventManager eventmanager;
	public static GameStage gamestage;
	public static event OnLayoutChange onLayoutChange;
	public static event OnGameStateChanged onGameStageChanged, onPause, onUnPause, onColorBlindChange, onBSideChange;

	public static float playerTimeScale = 1f;
	public static float scriptedEventTimeScale = 1f;
	public static float gameTimeScale = 1f;
	public static float UIPulse;
	public static float UIFastPulse;
	public static float showMouseTime;
	public static float hideMouseDelay = 3f;
	public static bool isInForeground = true;
	public static bool isDragging;
	public static Vector3 dragOrigin;

	static bool _paused;
	public static bool paused
	{
		get { return _paused; }
		set
		{
			// Handlers run only on a real change, so setting paused to its current value raises
			// nothing.
			if (_paused == value)
				return;
			_paused = value;
			OnGameStateChanged handler = value ? onPause : onUnPause;
			if (handler != null)
				handler();
		}
	}

	int _width, _height;
	Vector3 _mousePosition;
	bool _colorBlind, _bSide;

	void Awake()
	{
		eventmanager = this;
		_mousePosition = Input.mousePosition;
		_colorBlind = OptionColorBlind._isColorBlind;
		_bSide = SuperConductor._bSideActive;
	}

	void Start()
	{
		// Forced so onGameStageChanged fires on start even when the static stage, which outlives
		// the instance, is unchanged.
		SetGameStage(gamestage, true);
	}

	public void SetGameStage(GameStage stage, bool force = false)
	{
		if (gamestage == stage && !force)
			return;
		gamestage = stage;
		if (onGameStageChanged != null)
			onGameStageChanged();
	}

	void OnApplicationFocus(bool focused)
	{
		isInForeground = focused;
	}

	void Update()
	{
		// Example: playerTimeScale 0.5 and scriptedEventTimeScale 0.5 give 0.25; paused gives 0.
		gameTimeScale = paused ? 0f : playerTimeScale * scriptedEventTimeScale;
		Time.timeScale = gameTimeScale;

		// Unscaled time keeps the pulses running while paused: UIPulse goes 0 to 1 and back once a
		// second, UIFastPulse four times a second.
		UIPulse = 0.5f - 0.5f * Mathf.Cos(Time.unscaledTime * Mathf.PI * 2f);
		UIFastPulse = 0.5f - 0.5f * Mathf.Cos(Time.unscaledTime * Mathf.PI * 8f);

		// Any mouse movement resets the timer to hideMouseDelay; otherwise it counts down to 0.
		showMouseTime = Input.mousePosition != _mousePosition ? hideMouseDelay : Mathf.Max(0f, showMouseTime - Time.unscaledDeltaTime);
		_mousePosition = Input.mousePosition;

		if (Input.GetMouseButtonDown(0))
			dragOrigin = Input.mousePosition;
		isDragging = Input.GetMouseButton(0) && Input.mousePosition != dragOrigin;

		// _width and _height start at 0, so the first Update always raises onLayoutChange.
		if (Screen.width != _width || Screen.height != _height)
		{
			_width = Screen.width;
			_height = Screen.height;
			if (onLayoutChange != null)
				onLayoutChange();
		}
		if (_colorBlind != OptionColorBlind._isColorBlind)
		{
			_colorBlind = OptionColorBlind._isColorBlind;
			if (onColorBlindChange != null)
				onColorBlindChange();
		}
		if (_bSide != SuperConductor._bSideActive)
		{
			_bSide = SuperConductor._bSideActive;
			if (onBSideChange != null)
				onBSideChange();
		}
	}
}
