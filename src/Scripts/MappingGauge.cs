/*
 * Shows the control binding currently being mapped as a gauge: a label naming the bound key,
 * button or axis (or a prompt while remapping), an indicator bar sized by the control's live
 * value, and a frame whose texture frame marks which parameter is selected. The single instance
 * registers itself in a static field in Awake. Drags and clicks drive ControlHUD's drag state and
 * start or stop ControlRemapper; UpdateGauge is called to refresh the text, bar and frame, and
 * UpdateGUI starts the fade-and-slide animations.
 */
using UnityEngine;
using System.Collections;

public class MappingGauge : GUITile {
	public static MappingGauge mappinggauge;
	[SerializeField] private GUIText _text;
    [SerializeField] private Color _textColor;
    [SerializeField] private GUITexture _frame;
    [SerializeField] private Color _frameColor;
    [SerializeField] private GUITexture _indicator;
    [SerializeField] private Color _indicatorColor;
	[SerializeField] private GUITexture _timeoutTexture;
	public float _labelHeight;
	
	private Vector3 _endPosition;
	private Vector3 _startPosition;
	private float _mappingTimeout;
	
	private int _textFontSize;
	
	/// <summary>
	/// Stores the unscaled font size so later rescaling always starts from it; starts hidden, with
	/// the slide-in origin 0.3 units below the resting position.
	/// </summary>
	public override void Awake () {
		base.Awake();
		MappingGauge.mappinggauge = this;
		
		_textFontSize = _text.fontSize;
		_text.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);
		
		_text.color = Color.clear;
		_frame.color = Color.clear;
		_indicator.color = Color.clear;
		
		_labelHeight = screenRect.height;
		
		_endPosition = transform.localPosition;
		_startPosition = _endPosition + Vector3.down * 0.3f;
	}
	
	/// <summary>
	/// While not remapping, pointer drags accumulate into ControlHUD.dragOffset and d-pad input
	/// sets the anchor directly. Example: label height 40, UI scale 1, dragOffset 25 gives 0.625,
	/// rounded to anchor 1; the clamp keeps it within -1..1.
	/// </summary>
	public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if(!ControlRemapper.controlremapper.isRemapping) {
			ControlHUD.dragOffset += dPadInput != 0 ? 0 : dragRelative.y;
	    	ControlHUD.dragAnchor = dPadInput != 0 ? -dPadInput : Mathf.Clamp(Mathf.RoundToInt(ControlHUD.dragOffset / (_labelHeight * GUIMain.UIScale)), -1, 1);
			ControlHUD.dragging = dPadInput == 0;
		}
    	base.OnDrag(dragAbsolute, dragRelative, dPadInput);
    }
    
    public override void OnClick (Vector2 clickPosition, bool mouseClick = false) {
    	//Turn on Mapping Mode if ControlHUD tiles are clicked
    	if(mouseClick || !hacks.ignoreNextClick && !ControlRemapper.controlremapper.isRemapping && !OptionControl.optioncontrol._testMode) {
    		ControlRemapper.controlremapper.ToggleRemap();
    	}
    	
    	base.OnClick(clickPosition);
    	// While remapping is on, the next non-mouse click is flagged to be ignored.
    	hacks.ignoreNextClick = ControlRemapper.controlremapper.isRemapping;
    }
    
    public override void OnHidden () {
    	// Hiding the gauge ends any remap in progress.
    	if(ControlRemapper.controlremapper.isRemapping) {
    		ControlRemapper.controlremapper.EndRemap();
    	}
    	base.OnHidden();
    }
    
    public override void OnRelease () {
    	ControlHUD.dragging = false;
    	base.OnRelease();
    }
	    
	public void UpdateGUI () {
		StartCoroutine(AnimateVisibility());
    	StartCoroutine(AnimateOrnamentVisibility());
    	// Frame extends 8 pixels past the scaled rect on the left, top and bottom, and 23 pixels
    	// past it on the right.
    	_frame.pixelInset = new Rect(UIScaledRect.x-8, UIScaledRect.y-8, UIScaledRect.width+31, UIScaledRect.height+16);
	}
    
    public void UpdateGauge () {
    	OptionControl optioncontrol = OptionControl.optioncontrol;
    	
    	_text.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);
    	// While remapping, shows a prompt for the current step; otherwise the bound key or button
    	// name, or for HID the binding index, plus a + or - sign (whether maximum exceeds origin)
    	// for index values up to 19.
    	_text.text = ControlRemapper.controlremapper.isRemapping ?
	    	ControlRemapper.controlremapper._isMappingHIDAxis ? "Move axis to neutral" : ControlRemapper.controlremapper._remapKeyPressed ? "Release the control" : "Move/Press a control"
	    	: (
	    		InputHandler.inputhandler.controller == InputHandler.Controller.keyboard ?
	    		KeyInputHandler.keyinputhandler.BindingMap[optioncontrol.currentBindingParameter].ToString()
	    		:
	    		(
	    			InputHandler.inputhandler.controller == InputHandler.Controller.xbox ?
	    			XboxInputHandler.xboxinputhandler.BindingMap[optioncontrol.currentBindingParameter].ToString()
	    			:
	    			HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].index.ToString() + 
	    			((int)HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].index > 19 ? string.Empty : " " + 
	    			(HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].maximum > HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].origin ? "+" : "-") )
	    		)
	    	);
		// Text shifts 16 pixels left while waiting for input and follows the vertical drag.
		_text.pixelOffset = new Vector2(ControlRemapper.controlremapper.isRemapping && !ControlRemapper.controlremapper._remapKeyPressed ? -16 : 0, ControlHUD.dragOffset);
    	
    	// Alpha is 1 with no drag and 0 once the drag reaches a third of the label height; a drag
    	// of 0.165 label heights gives 0.5.
    	float textAlpha = Mathf.InverseLerp(0.33f, 0, Mathf.Abs(ControlHUD.dragOffset / _labelHeight));
    	_text.color = new Color(_textColor.r, _textColor.g, _textColor.b, textAlpha * visibility);
    	
    	if(ControlRemapper.controlremapper.isRemapping && !ControlRemapper.controlremapper._remapKeyPressed) {
    		// Progress ring shows the remap timeout across a 0–3 range.
    		_timeoutTexture.texture = GUIMain.guimain.GetProgressRingTexture(Mathf.InverseLerp(0f,3f,ControlRemapper.controlremapper._remapTimeout));
    		_timeoutTexture.enabled = true;
    	} else {
    		_timeoutTexture.enabled = false;
    	}
    	
    	//Configure the dial label knob
    	float indicatorWidth = 320f;
    	
    	if(InputHandler.inputhandler.controller != InputHandler.Controller.keyboard && InputHandler.inputhandler.controller != InputHandler.Controller.xbox) {
			float maxValue = Mathf.Abs(HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].origin - HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].maximum);
			// HID axes whose origin-to-maximum span is at most 1 get a shorter bar: origin 0,
			// maximum 1 gives 168, origin -1, maximum 1 gives 320.
			indicatorWidth = maxValue > 1f ? 320 : 168;
		}

		float indicatorDialValue = Mathf.Lerp(16f, indicatorWidth * GUIMain.UIScale, InputHandler.inputhandler.getPlayerControlValue(optioncontrol.currentBindingParameter));
    	// Chooses the bar's anchor: from the left edge for keyboard, Xbox or origin -1; from the
    	// right edge for origin 1; otherwise from the centre, growing right when origin is below
    	// maximum and left when not.
    	float offsetX = InputHandler.inputhandler.controller == InputHandler.Controller.keyboard || InputHandler.inputhandler.controller == InputHandler.Controller.xbox ?
    	-160 : HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].origin == -1 ?
    			-160 : HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].origin == 1 ?
    				160-indicatorDialValue : HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].origin < HIDInputHandler.hidinputhandler.BindingMap[optioncontrol.currentBindingParameter].maximum ?
    					-8 : -indicatorDialValue + 8;
    					
		_indicator.pixelInset = new Rect(offsetX * GUIMain.UIScale, -24 * GUIMain.UIScale, indicatorDialValue, 48 * GUIMain.UIScale);
    	
    	//Configure the background frame for which dial this is
    	int parametercount = System.Enum.GetValues(typeof(InputHandler.PlayerControlParameter)).Length - (InputHandler.inputhandler.useStandardControls ? 8 : 7) - 1;
    	int parameterindex = InputHandler.inputhandler.useStandardControls ? (int)optioncontrol.currentBindingParameter - 8 : (int)optioncontrol.currentBindingParameter - ((int)optioncontrol.currentBindingParameter > 17 ? 9 : 0);
		float mappingframenormalized = (float)parameterindex / (float)parametercount;
		MultiTexture _mappinggaugetexture = mappinggauge._frame.GetComponent<MultiTexture>();
		_mappinggaugetexture.UpdateFrames(Mathf.RoundToInt(Mathf.Lerp(0f, _mappinggaugetexture.frames.Length-1, mappingframenormalized)));
	}
	
	public IEnumerator PulsateFrame () {
		// Pulses the frame toward the invalid-focus colour each frame while remapping, then
		// restores it.
		while(ControlRemapper.controlremapper.isRemapping) {
			yield return null;
			_frame.color = Color.Lerp(_frameColor, GUIMain.guimain.invalidFocusedColor, EventManager.UIFastPulse);
		}
		_frame.color = visible ? _frameColor : Color.clear;
	}
	
	private IEnumerator AnimateOrnamentVisibility () {
		// Loops until visibility equals exactly 1 when visible or 0 when hidden; the cube root
		// eases it, so visibility 0.125 already gives 0.5 alpha and position.
		while(visibility != (visible ? 1 : 0)) {
			yield return null;
			float easedVisibility = Mathf.Pow(visibility, 0.333f);
			_text.color = new Color(_textColor.r, _textColor.g, _textColor.b, easedVisibility);
			_frame.color = new Color(_frameColor.r, _frameColor.g, _frameColor.b, easedVisibility);
			_indicator.color = new Color(_indicatorColor.r, _indicatorColor.g, _indicatorColor.b, easedVisibility);
			transform.localPosition = _frame.transform.localPosition = _indicator.transform.localPosition = _text.transform.localPosition = Vector3.Lerp(_startPosition, _endPosition, easedVisibility);
		}
		// Snaps colours, font size and positions to their final state once the loop ends.
		_text.color = visible ? _textColor : Color.clear;
		_frame.color = visible ? _frameColor : Color.clear;
		_indicator.color = visible ? _indicatorColor : Color.clear;
		_text.enabled = visible;
		_text.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);
		transform.localPosition = _frame.transform.localPosition = _indicator.transform.localPosition = _text.transform.localPosition = visible ? _endPosition : _startPosition;
	}

	public override void OnUIScaleChanged () {
		base.OnUIScaleChanged();
		// Reapplies the stored texture rect after the base class has rescaled.
		guiTexture.pixelInset = textureRect;
	}
}
