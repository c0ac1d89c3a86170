using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the control-mapping label, gauge and effigy preview. While visible, it also works out
/// which input device the player is using.
/// </summary>
public class ControlHUD : MonoBehaviour {
	
	public bool visible;
	
	[SerializeField]
	private GUITile _mappingLabelTile;
	public MappingLabel _mappingLabel;
	
	[SerializeField]
	private GUITile _mappingGaugeTile;
	[SerializeField]
	private MappingGauge _mappingGauge;
	
	[SerializeField]
	private GUITexture _mappingPreviewRenderTexture;
	[SerializeField]
	private Light _effigySunLight;
	
	private float _effigySunLightIntensity;
	
	public static ControlHUD controlhud;
	
	public static float dragOffset;
	public static int dragAnchor;
	public static bool dragging;
	
	private bool _updateGadgets;
	private float _mappingPreviewAlpha;
	
	private void Awake() {
		controlhud = this;
		visible = false;
		// The preview texture is screen-sized at wake. OnLayoutChange replaces it with one
		// matching the new screen size.
		_mappingPreviewRenderTexture.texture = new RenderTexture(Screen.width, Screen.height, 24);
		if (_effigySunLight) {
			// The light's starting intensity is cached so the preview can dim it to half and
			// restore it when the HUD hides.
			_effigySunLightIntensity = _effigySunLight.intensity;
		}
	}
	
	private void OnEnable() {
		EventManager.onLayoutChange += OnLayoutChange;
	}
	
	private void OnDisable() {
		EventManager.onLayoutChange -= OnLayoutChange;
		// Clearing the guard lets the next UpdateHUD start a fresh gadget loop.
		_updateGadgets = false;
	}
	
	private void Start() {
		OnLayoutChange();
		UpdateHUD();
	}
	
	private void UpdateMappingPreviewRenderTexture() {
		if (_mappingPreviewRenderTexture) {
			// Lerp alone only approaches 1. The MoveTowards adds a fixed step, so alpha reaches 1
			// within a third of a second. At 60 fps each frame moves about 5% of the gap plus
			// 0.05.
			_mappingPreviewAlpha = Mathf.Lerp(_mappingPreviewAlpha, 1f, Time.unscaledDeltaTime * 3f);
			_mappingPreviewAlpha = Mathf.MoveTowards(_mappingPreviewAlpha, 1f, Time.unscaledDeltaTime * 3f);
			// At full alpha the preview is half-white with half opacity.
			_mappingPreviewRenderTexture.color = Color.Lerp(Color.clear, Color.white * 0.5f, _mappingPreviewAlpha);
			if (_effigySunLight) {
				_effigySunLight.intensity = Mathf.Lerp(_effigySunLightIntensity, _effigySunLightIntensity * 0.5f, _mappingPreviewAlpha);
			}
		}
	}
	
	/// <summary>
	/// Only one loop may run at a time. Repeated UpdateHUD calls return here while _updateGadgets
	/// is set.
	/// </summary>
	private IEnumerator UpdateGadgets() {
		if (_updateGadgets) {
			yield break;
		}
		_updateGadgets = true;
		
		// These are snapshots of each handler's counter. A change since the last frame marks that
		// device as the one in use.
		KeyInputHandler.KInput_Index keyControlMoved = KeyInputHandler.keyinputhandler.controlMoved;
		XboxInputHandler.XInput_Index xboxControlMoved = XboxInputHandler.xboxinputhandler.controlMoved;
		HIDInputHandler.HInput_Index hidControlMoved = HIDInputHandler.hidinputhandler.controlMoved;
		
		while (visible) {
			yield return null;
			
			_mappingGauge.UpdateGauge();
			_mappingLabel.UpdateLabel();
			
			UpdateMappingPreviewRenderTexture();
			
			// Device switching and drag stepping pause while a remap is in progress.
			if (!ControlRemapper.controlremapper.isRemapping) {
				CheckDragSwitch();
				if (!dragging) {
					InputHandler.Controller oldController = InputHandler.inputhandler.controller;
					// If several devices moved in the same frame, keyboard wins over xbox, and
					// xbox over hid. If none moved, the current controller stays.
					InputHandler.inputhandler.controller = keyControlMoved != KeyInputHandler.keyinputhandler.controlMoved ? InputHandler.Controller.keyboard :
														   xboxControlMoved != XboxInputHandler.xboxinputhandler.controlMoved ? InputHandler.Controller.xbox :
														   hidControlMoved != HIDInputHandler.hidinputhandler.controlMoved ? InputHandler.Controller.hid :
														   InputHandler.inputhandler.controller;
					// Re-snapshot every frame so only new movement counts.
					keyControlMoved = KeyInputHandler.keyinputhandler.controlMoved;
					xboxControlMoved = XboxInputHandler.xboxinputhandler.controlMoved;
					hidControlMoved = HIDInputHandler.hidinputhandler.controlMoved;
					if (oldController != InputHandler.inputhandler.controller) {
						OptionControl.optioncontrol.RefreshControllerStatusIndicators();
					}
				}
			}
		}
		
		// Runs once visible turns false, undoing the dimming.
		if (_effigySunLight) {
			_effigySunLight.intensity = _effigySunLightIntensity;
		}
		
		_updateGadgets = false;
	}
	
	private void OnLayoutChange() {
		if (!_mappingPreviewRenderTexture || !Effigy_Camera.effigy_camera)
			return;
		
		// The camera loses its target first. Effigy_Camera disables itself while it has no target
		// texture, so nothing renders into the destroyed texture.
		if (Effigy_Camera.effigy_camera.GetComponent<Camera>().targetTexture) {
			Destroy(Effigy_Camera.effigy_camera.GetComponent<Camera>().targetTexture);
			Effigy_Camera.effigy_camera.GetComponent<Camera>().targetTexture = null;
		}
		
		StartCoroutine(RecreateRenderTexture());
	}
	
	private IEnumerator RecreateRenderTexture() {
		// The new texture waits one frame and takes the Screen size read at that point.
		yield return null;
		Destroy(_mappingPreviewRenderTexture.texture);
		RenderTexture mappingPreviewRenderTextureTexture = new RenderTexture(Screen.width, Screen.height, 24);
		Effigy_Camera.effigy_camera.GetComponent<Camera>().targetTexture = mappingPreviewRenderTextureTexture;
		_mappingPreviewRenderTexture.texture = mappingPreviewRenderTextureTexture;
		_mappingPreviewRenderTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
	}
	
	/// <summary>
	/// A nonzero dragAnchor steps the selected binding by -dragAnchor. The offset shifts one label
	/// height so the list doesn't jump.
	/// </summary>
	private void CheckDragSwitch() {
		if (dragAnchor != 0) {
			OptionControl _optioncontrol = OptionControl.optioncontrol;
			
			GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenStoppedClick, true);
			
			_optioncontrol.currentBindingParameter = _optioncontrol.currentBindingParameter - dragAnchor;
			EventManager.dragOrigin += new Vector3(dragAnchor * _mappingLabel.labelHeight, 0, 0);
			if (_optioncontrol.currentBindingParameter == 0) {// has the dragging backwrapped parameter categories?
				_optioncontrol.currentBindingParameter = InputHandler.PlayerControlParameter.cancel;
			}
			else if (_optioncontrol.currentBindingParameter == InputHandler.PlayerControlParameter._END) {
				_optioncontrol.currentBindingParameter = InputHandler.PlayerControlParameter.leftAileron;
			}
			// Standard controls skip leftAileron..rightAirbrake2. A negative anchor lands on
			// pitch, a positive one on cancel.
			if (InputHandler.inputhandler.useStandardControls && _optioncontrol.currentBindingParameter >= InputHandler.PlayerControlParameter.leftAileron && _optioncontrol.currentBindingParameter <= InputHandler.PlayerControlParameter.rightAirbrake2) {
				_optioncontrol.currentBindingParameter = dragAnchor < 0 ? InputHandler.PlayerControlParameter.pitch : InputHandler.PlayerControlParameter.cancel;
			}
			else if (!InputHandler.inputhandler.useStandardControls && _optioncontrol.currentBindingParameter >= InputHandler.PlayerControlParameter.pitch && _optioncontrol.currentBindingParameter <= InputHandler.PlayerControlParameter.tuckRight) {
				_optioncontrol.currentBindingParameter = dragAnchor < 0 ? InputHandler.PlayerControlParameter.start : InputHandler.PlayerControlParameter.rightAirbrake2;
			}
			
			dragOffset -= dragAnchor * _mappingLabel.labelHeight;
			dragAnchor = 0;
		}
		else if (!dragging) {
			// This branch has dragAnchor 0, so the offset eases back to zero, clamped to
			// ±labelHeight. With labelHeight 40 at 60 fps, one step is 0.67 + 1 = 1.67.
			dragOffset = Mathf.Clamp(Mathf.MoveTowards(dragOffset, dragAnchor * _mappingLabel.labelHeight, Time.unscaledDeltaTime * _mappingLabel.labelHeight + 1), -_mappingLabel.labelHeight, _mappingLabel.labelHeight);
		}
	}
	
	/// <summary>
	/// Pushes visible to every part. Showing rebinds the camera to the preview texture and restarts
	/// the fade from clear.
	/// </summary>
	public void UpdateHUD() {
		
		_mappingLabelTile.visible = visible;
		_mappingLabel.UpdateGUI();
		
		_mappingGaugeTile.visible = visible;
		_mappingGauge.UpdateGUI();
		
		if (_mappingPreviewRenderTexture) {
			_mappingPreviewRenderTexture.enabled = visible;
			if (_mappingPreviewRenderTexture.enabled && Effigy_Camera.effigy_camera) {
				Effigy_Camera.effigy_camera.GetComponent<Camera>().targetTexture = (RenderTexture)_mappingPreviewRenderTexture.texture;
				
				_mappingPreviewAlpha = 0f;
				_mappingPreviewRenderTexture.color = Color.clear;
				_mappingPreviewRenderTexture.pixelInset = new Rect(0, 0, _mappingPreviewRenderTexture.texture.width, _mappingPreviewRenderTexture.texture.height);
			}
		}
		
		// Started even when hiding. The loop body is skipped and the light is restored.
		StartCoroutine(UpdateGadgets());
	}
}
