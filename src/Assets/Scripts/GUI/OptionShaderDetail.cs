/*
 * Swaps each listed material between its high- and low-quality shader according to one flag stored
 * in PlayerPrefs. A click flips the flag. A drag or d-pad step sets it by direction, and any
 * change is saved and applied at once. Low quality also turns on the tile's override texture.
 */
using UnityEngine;

public class OptionShaderDetail : GUITile {
	[SerializeField] MaterialShaderQualityGroup[] materialShaderQualityGroups;
	[System.Serializable] public struct MaterialShaderQualityGroup {
		public Material _targetMaterial;
		public Shader _lowQualityShader;
		public Shader _highQualityShader;
	}
	
	/// <summary>
	/// Static, so every instance and any other code read one shared flag; each instance's LoadPrefs
	/// rewrites it from the same key.
	/// </summary>
	public static bool _shaderHQenabled;
	
	public override void Awake() {
		base.Awake();
		LoadPrefs();
	}
	
	void UpdateShader() {
		hacks.useOverrideTexture = !_shaderHQenabled;
		
		for (int i = 0; i < materialShaderQualityGroups.Length; i++) {
			// Every group needs its target material assigned. Setting Material.shader changes the
			// shared material asset, so all renderers using it switch together.
			materialShaderQualityGroups[i]._targetMaterial.shader = _shaderHQenabled ? materialShaderQualityGroups[i]._highQualityShader : materialShaderQualityGroups[i]._lowQualityShader;
		}
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.shaderHQenabled", _shaderHQenabled ? 1 : 0);
	}
	
	void LoadPrefs() {
		_shaderHQenabled = PlayerPrefs.GetInt("options.shaderHQenabled", 1) > 0;
		UpdateShader();
	}
	
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false) {
		_shaderHQenabled = !_shaderHQenabled;
		GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
		SavePrefs();
		UpdateShader();
		base.OnClick(clickPosition);
	}
	
	float _dragOffset = 0;
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		// Positive steps (dragging with positive y, or negated d-pad input) select high quality;
		// repeated steps the same way are ignored by the change check.
		int delta = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24);
		
		if (delta != 0) {
			_dragOffset = 0;
			bool oldMat = _shaderHQenabled;
			_shaderHQenabled = (delta > 0) ? true : false;
			if (oldMat != _shaderHQenabled) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
				SavePrefs();
				UpdateShader();
			}
		}
		
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
	}
}
