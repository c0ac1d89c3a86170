/*
 * A GUI tile that sets the glow level by enabling at most one of the FastBloom or Bloom components
 * on the main camera. Low quality enables only FastBloom, high enables only Bloom, and off enables
 * neither. Each drag step applies the mode at once and saves it under "options.glowmode", with
 * high quality as the default.
 */
using UnityEngine;

public class OptionGlow : GUITile {

	public static OptionGlow _optionGlow;

	public enum GlowMode {
		off,
		lowQuality,
		highQuality
	}

	public FastBloom _fastbloom;
	public Bloom _bloom;
	
	public GlowMode glowmode;

	public override void Awake ()
	{
		base.Awake ();
		_optionGlow = this;
		// Either component may be absent, and UpdateGlow skips any that is missing.
		_fastbloom = Camera.main.GetComponent<FastBloom>();
		_bloom = Camera.main.GetComponent<Bloom>();
		LoadPrefs ();
	}

	public override void Start ()
	{
		base.Start ();
		UpdateGlow ();
	}
	
	void UpdateGlow()
	{
		if (_fastbloom) _fastbloom.enabled = (glowmode == GlowMode.lowQuality);
		if (_bloom) _bloom.enabled = (glowmode == GlowMode.highQuality);
	}
	
	void SavePrefs ()
	{
		PlayerPrefs.SetInt ("options.glowmode", (int)glowmode);
	}
	
	void LoadPrefs ()
	{
		{
			glowmode = (GlowMode)PlayerPrefs.GetInt ("options.glowmode", (int)GlowMode.highQuality);
		}
		hacks.overrideTextureIndex = (int)glowmode;
	}
	
	float _dragOffset = 0;
	public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		
		// The d-pad direction is inverted relative to drag.
		int indexOffset = dPadInput != 0? -dPadInput : Mathf.RoundToInt(_dragOffset / 24f);
		
		if (indexOffset != 0) {
			_dragOffset = 0;
			GlowMode oldMode = glowmode;
			int enumLength = System.Enum.GetValues(typeof(GlowMode)).Length;
			// Clamped, not wrapped: from highQuality (2) a step of +1 stays at 2, so nothing
			// plays, saves or updates.
			int tempIndex = Mathf.Clamp((int)glowmode + indexOffset,0, enumLength-1);
			glowmode = (GlowMode)tempIndex;
			
			if (oldMode != glowmode) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
				hacks.overrideTextureIndex = (int)glowmode;
				SavePrefs ();
				UpdateGlow();
			}
		}
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}
}
