/*
 * Reads joystick axes and buttons through Unity's Input class and turns them into the flight and
 * navigation values of an InputHandler.PlayerControlState, using a per-parameter Binding of source
 * input, origin and maximum. Awake fills BindingMap with defaults, overlays any values saved in
 * PlayerPrefs, and builds the per-device axis and button name tables. Setting controllerEnabled to
 * true starts the HInput coroutine, which runs once per frame while the flag stays true. Each pass
 * can first scan for the control a user is moving, so it can be rebound, then fills either the
 * standard or the advanced flight fields, and always the navigation flags. SaveMapping writes the
 * bindings back to PlayerPrefs and ClearMapping deletes them and restores the defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake does all setup and Start does nothing; the per-frame work runs in the HInput coroutine
/// rather than in Update, so no input is read while controllerEnabled is false.
/// </summary>
public class HIDInputHandler : MonoBehaviour {

	/// <summary>
	/// The numeric order matters: joyAxis0..joyAxis19 are 0..19, joyButton0..joyButton19 are 20..39
	/// and none is 40. ScanControls and ZeroControls walk the inputs by casting ints,
	/// scanOnlyButtons starts at joyButton0, and PlayerPrefs store the int value, so reordering or
	/// inserting members changes the behaviour and the meaning of saved mappings.
	/// </summary>
	public enum HInput_Index {joyAxis0, joyAxis1, joyAxis2, joyAxis3, joyAxis4, joyAxis5, joyAxis6, joyAxis7, joyAxis8, joyAxis9, joyAxis10, joyAxis11, joyAxis12, joyAxis13, joyAxis14, joyAxis15, joyAxis16, joyAxis17, joyAxis18, joyAxis19, joyButton0, joyButton1, joyButton2, joyButton3, joyButton4, joyButton5, joyButton6, joyButton7, joyButton8, joyButton9, joyButton10, joyButton11, joyButton12, joyButton13, joyButton14, joyButton15, joyButton16, joyButton17, joyButton18, joyButton19, none};	

	/// <summary>
	/// One parameter's mapping: the source input plus the two endpoints that Mathf.InverseLerp uses
	/// to turn the raw reading into a 0..1 value.
	/// </summary>
	[System.Serializable]
	public struct Binding {
		/// <summary>
		/// The axis or button read for this parameter; none always reads 0.
		/// </summary>
		public HInput_Index index;
		/// <summary>
		/// Raw value that maps to 0. It is an int because ScanControls records it as a rounded
		/// resting reading.
		/// </summary>
		public int origin;
		/// <summary>
		/// Raw value that maps to 1; its sign picks the half of the axis that counts, e.g. -1 with
		/// origin 0 reacts only to negative readings.
		/// </summary>
		public float maximum;
		public Binding(HInput_Index index, int origin, float maximum){
			this.index = index;
			this.origin = origin;
			this.maximum = maximum;
		}
	}

	/// <summary>
	/// Set to the instance in Awake so other code can reach the handler statically; if several
	/// instances wake, the last one wins.
	/// </summary>
	public static HIDInputHandler hidinputhandler;
	/// <summary>
	/// Starts false so the first assignment of true through the property starts the coroutine.
	/// </summary>
	private bool _controllerEnabled = false;
	public bool controllerEnabled{
		get {
			return _controllerEnabled;
		}
		set{
			// Only a change of value does anything. A false-to-true change starts a new HInput
			// coroutine; a change to false starts nothing, and the running loop ends at its next
			// while check because it reads this property each frame.
			if(_controllerEnabled != value){
				_controllerEnabled = value;
				if(_controllerEnabled)
					StartCoroutine(HInput());
			}
		}
	}

	/// <summary>
	/// Output written each frame by the input methods below; Awake replaces it with a fresh
	/// instance.
	/// </summary>
	public InputHandler.PlayerControlState playercontrolstate;

	/// <summary>
	/// Public switch for rebinding mode; while true, every HInput pass calls ScanControls.
	/// </summary>
	public bool scanControls = false;
	/// <summary>
	/// The value scanControls had on the previous pass, used to detect the frame on which scanning
	/// is switched on.
	/// </summary>
	private bool scanControls_ = false;
	/// <summary>
	/// When true, ScanControls starts at joyButton0 (20) and ignores all axes.
	/// </summary>
	public bool scanOnlyButtons = false;
	/// <summary>
	/// Result of scanning: the last input found away from its resting value. It stays set after the
	/// control is released and is reset to none when a scan starts.
	/// </summary>
	public HInput_Index controlMoved;
	/// <summary>
	/// Extreme raw value seen for controlMoved during the current scan, measured from 0; e.g. an
	/// axis pushed to 0.7 and then 0.95 leaves 0.95.
	/// </summary>
	public float maximum;
	/// <summary>
	/// Resting value, copied from joyOrigin, of the input in controlMoved.
	/// </summary>
	public int origin;
	/// <summary>
	/// Rounded reading of the input ScanControls examined last.
	/// </summary>
	public int axisValue;

	/// <summary>
	/// Zero-based device number; the Unity names use deviceIndex + 1, so 0 reads "j1x…" axes and
	/// "joystick 1 button …" keys.
	/// </summary>
	public int deviceIndex;

	public Binding scanCalibration;
	/// <summary>
	/// One Binding per PlayerControlParameter. Every key used by the input methods, LoadMapping and
	/// SaveMapping must be present, or the Dictionary indexer throws KeyNotFoundException;
	/// SetDefaultBindingMap is what puts them there.
	/// </summary>
	public Dictionary<InputHandler.PlayerControlParameter, Binding>  BindingMap;
	/// <summary>
	/// True after a scan pass in which no scanned input differs from its recorded resting value.
	/// </summary>
	public bool nothingPressed = false;

	/// <summary>
	/// Rounded resting reading of every input, filled by ZeroControls when a scan starts;
	/// ScanControls compares current readings against it.
	/// </summary>
	private Dictionary<HInput_Index, int> joyOrigin;
	
	/// <summary>
	/// Latest reading of each of the 20 axes, refreshed only when HInput_UpdateControl is asked for
	/// that axis.
	/// </summary>
	private float[] joyAxis;
	/// <summary>
	/// Latest state of each of the 20 buttons as 1 for held and 0 otherwise, refreshed the same
	/// way.
	/// </summary>
	private int[] joyButton;
	/// <summary>
	/// Input Manager axis names for the selected device, built by SetAxesButtonNames.
	/// </summary>
	private string[] joyNames;
	/// <summary>
	/// Key names for the device's buttons, or null entries when deviceIndex is 4 or higher.
	/// </summary>
	private string[] butNames;



	/// <summary>
	/// Standard flight controls. Each field is Mathf.InverseLerp(origin, maximum, reading), clamped
	/// to 0..1 and 0 when origin equals maximum. Paired fields split one axis: with defaults pitch
	/// (origin 0, maximum 1) and pitch_ (origin 0, maximum -1) on joyAxis4, a reading of -0.5 gives
	/// pitch 0 and pitch_ 0.5, and a reading of 0.5 gives pitch 0.5 and pitch_ 0.
	/// </summary>
	private void PitchYawRollInput(){
		playercontrolstate.pitch = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.pitch].origin, BindingMap[InputHandler.PlayerControlParameter.pitch].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.pitch].index));
		playercontrolstate.pitch_ = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.pitch_].origin, BindingMap[InputHandler.PlayerControlParameter.pitch_].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.pitch_].index));

		playercontrolstate.yaw = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.yaw].origin, BindingMap[InputHandler.PlayerControlParameter.yaw].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.yaw].index));
		playercontrolstate.yaw_ = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.yaw_].origin, BindingMap[InputHandler.PlayerControlParameter.yaw_].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.yaw_].index));

		playercontrolstate.roll = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.roll].origin, BindingMap[InputHandler.PlayerControlParameter.roll].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.roll].index));
		playercontrolstate.roll_ = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.roll_].origin, BindingMap[InputHandler.PlayerControlParameter.roll_].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.roll_].index));

		// A single field, so with the default binding (origin 0, maximum 1) only positive readings
		// of joyAxis2 count, e.g. 0.25 gives 0.25 and -0.4 gives 0.
		playercontrolstate.brake = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.brake].origin, BindingMap[InputHandler.PlayerControlParameter.brake].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.brake].index));

		// With button bindings the reading is 0 or 1, so with origin 0 and maximum 1 the value is
		// exactly 0 or 1.
		playercontrolstate.tuckLeft = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.tuckLeft].origin, BindingMap[InputHandler.PlayerControlParameter.tuckLeft].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.tuckLeft].index));
		playercontrolstate.tuckRight = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.tuckRight].origin, BindingMap[InputHandler.PlayerControlParameter.tuckRight].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.tuckRight].index));
	}
	/// <summary>
	/// Advanced flight controls, used in place of PitchYawRollInput when standard controls are off;
	/// it fills only the aileron and airbrake fields, with the same InverseLerp mapping, and leaves
	/// the pitch, yaw, roll, brake and tuck fields as they were.
	/// </summary>
	private void AdvancedInput(){
		playercontrolstate.leftAileron = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.leftAileron].origin, BindingMap[InputHandler.PlayerControlParameter.leftAileron].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAileron].index));
		playercontrolstate.leftAileron_ = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.leftAileron_].origin, BindingMap[InputHandler.PlayerControlParameter.leftAileron_].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAileron_].index));

		playercontrolstate.rightAileron = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.rightAileron].origin, BindingMap[InputHandler.PlayerControlParameter.rightAileron].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAileron].index));
		playercontrolstate.rightAileron_ = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.rightAileron_].origin, BindingMap[InputHandler.PlayerControlParameter.rightAileron_].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAileron_].index));

		// By default leftAirbrake and rightAirbrake share joyAxis2 with opposite maxima, so one
		// physical axis drives the left side in one direction and the right side in the other.
		playercontrolstate.leftAirbrake = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].origin, BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].index));
		playercontrolstate.leftAirbrake2 = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].origin, BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].index));

		playercontrolstate.rightAirbrake = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].origin, BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].index));
		playercontrolstate.rightAirbrake2 = Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].origin, BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].index));
	}
	/// <summary>
	/// Navigation flags are true only when the mapped value rounds to 1, i.e. the reading is more
	/// than halfway from origin to maximum. With default east (joyAxis5, origin 0, maximum 1), 0.8
	/// gives 0.8 which rounds to 1 and sets east, while 0.3 rounds to 0; a negative reading clamps
	/// to 0.
	/// </summary>
	private void NavigationInput(){
		playercontrolstate.north = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.north].origin, BindingMap[InputHandler.PlayerControlParameter.north].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.north].index))) == 1;
		playercontrolstate.south = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.south].origin, BindingMap[InputHandler.PlayerControlParameter.south].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.south].index))) == 1;
		playercontrolstate.east = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.east].origin, BindingMap[InputHandler.PlayerControlParameter.east].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.east].index))) == 1;
		playercontrolstate.west = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.west].origin, BindingMap[InputHandler.PlayerControlParameter.west].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.west].index))) == 1;

		// Button bindings give 0 or 1, so these flags follow the button state directly.
		playercontrolstate.cancel = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.cancel].origin, BindingMap[InputHandler.PlayerControlParameter.cancel].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.cancel].index))) == 1;
		playercontrolstate.confirm = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.confirm].origin, BindingMap[InputHandler.PlayerControlParameter.confirm].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.confirm].index))) == 1;
		playercontrolstate.start = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.start].origin, BindingMap[InputHandler.PlayerControlParameter.start].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.start].index))) == 1;
		playercontrolstate.back = Mathf.RoundToInt(Mathf.InverseLerp(BindingMap[InputHandler.PlayerControlParameter.back].origin, BindingMap[InputHandler.PlayerControlParameter.back].maximum, HInput_GetValue(BindingMap[InputHandler.PlayerControlParameter.back].index))) == 1;
	}


	/// <summary>
	/// Per-frame loop started by the controllerEnabled setter. Scanning runs before the mapping
	/// methods on the same pass, so a rebinding pass still updates playercontrolstate with the
	/// current bindings.
	/// </summary>
	IEnumerator HInput () {
		// StartCoroutine runs the body up to the first yield at once, and LoadMapping can start
		// this coroutine from Awake before joyAxis, joyButton and the name tables exist; yielding
		// first puts all reads after Awake has finished.
		yield return null;
		// The condition is checked once per frame, so turning controllerEnabled off stops input
		// after at most one more pass.
		while(controllerEnabled){
			yield return null;
			
			// On the first pass with scanControls on (it was off on the previous pass),
			// ZeroControls records every input's resting position and controlMoved is cleared;
			// later passes keep those origins and only call ScanControls.
			if(scanControls){
				if(!scanControls_){
					ZeroControls();
					controlMoved = HInput_Index.none;
				}
				ScanControls();
			}
			
			// Remember this pass's flag so the rising-edge test above fires once per scan session.
			scanControls_ = scanControls;
	
			// Reads the InputHandler singleton each pass, so it must exist while this coroutine
			// runs; the choice can change from frame to frame.
			if(InputHandler.inputhandler.useStandardControls){
				PitchYawRollInput();
			} else {
				AdvancedInput();
			}
			// Navigation runs whichever flight mode is active.
			NavigationInput();
		}
	}
	
	/// <summary>
	/// Refreshes the cache slot for one input. Each chain maps the enum to its array slot, with
	/// -255 meaning no match: joyAxisN gives axisIndex N, joyButtonN gives butIndex N, and none
	/// matches neither, so nothing is read.
	/// </summary>
	void HInput_UpdateControl(HInput_Index index){
		// Equivalent to (int)index for values 0..19.
		int axisIndex 	= (index == HInput_Index.joyAxis0 	? 0 :(index == HInput_Index.joyAxis1 	? 1 :(index == HInput_Index.joyAxis2 	? 2 :(index == HInput_Index.joyAxis3 	? 3 :(index == HInput_Index.joyAxis4 	? 4 :(index == HInput_Index.joyAxis5 	? 5 :(index == HInput_Index.joyAxis6 	? 6 :(index == HInput_Index.joyAxis7 	? 7 :(index == HInput_Index.joyAxis8 	? 8 :(index == HInput_Index.joyAxis9 	? 9 :(index == HInput_Index.joyAxis10 	? 10 :(index == HInput_Index.joyAxis11 	? 11 :(index == HInput_Index.joyAxis12 	? 12 :(index == HInput_Index.joyAxis13 	? 13 :(index == HInput_Index.joyAxis14 	? 14 :(index == HInput_Index.joyAxis15 	? 15 :(index == HInput_Index.joyAxis16 	? 16 :(index == HInput_Index.joyAxis17 	? 17 :(index == HInput_Index.joyAxis18 	? 18 :(index == HInput_Index.joyAxis19 	? 19 : -255))))))))))))))))))));
		// Equivalent to (int)index - 20 for values 20..39.
		int butIndex 	= (index == HInput_Index.joyButton0 ? 0 :(index == HInput_Index.joyButton1 ? 1 :(index == HInput_Index.joyButton2 ? 2 :(index == HInput_Index.joyButton3 ? 3 :(index == HInput_Index.joyButton4 ? 4 :(index == HInput_Index.joyButton5 ? 5 :(index == HInput_Index.joyButton6 ? 6 :(index == HInput_Index.joyButton7 ? 7 :(index == HInput_Index.joyButton8 ? 8 :(index == HInput_Index.joyButton9 ? 9 :(index == HInput_Index.joyButton10 ? 10 :(index == HInput_Index.joyButton11 ? 11 :(index == HInput_Index.joyButton12 ? 12 :(index == HInput_Index.joyButton13 ? 13 :(index == HInput_Index.joyButton14 ? 14 :(index == HInput_Index.joyButton15 ? 15 :(index == HInput_Index.joyButton16 ? 16 :(index == HInput_Index.joyButton17 ? 17 :(index == HInput_Index.joyButton18 ? 18 :(index == HInput_Index.joyButton19 ? 19 : -255))))))))))))))))))));
			
		if(axisIndex != -255){
			// Reads the named Input Manager axis; names like "j1x3" must be defined in the
			// project's input settings for the current deviceIndex.
			joyAxis[axisIndex] = Input.GetAxis(joyNames[axisIndex]);
		} else if (butIndex != -255){
			// A null name, as set for deviceIndex 4 and above, skips Input.GetKey and stores 0, so
			// buttons then never read as held.
			joyButton[butIndex] = butNames[butIndex] != null && Input.GetKey(butNames[butIndex]) ? 1 : 0;
		}
		
	}
		
	/// <summary>
	/// Refreshes the input, then returns its cached value: the axis reading, 0 or 1 for a button, 0
	/// for none, and -255 for an int outside the enum, such as a stored index cast from an unknown
	/// number. Buttons come back as floats through the implicit int conversion.
	/// </summary>
	public float HInput_GetValue(HInput_Index index){
		HInput_UpdateControl(index);
		return (index==HInput_Index.joyAxis0 ? joyAxis[0] :
		       (index == HInput_Index.joyAxis1 ? joyAxis[1] :
		       (index == HInput_Index.joyAxis2 ? joyAxis[2] :
		       (index == HInput_Index.joyAxis3 ? joyAxis[3] :
		       (index == HInput_Index.joyAxis4 ? joyAxis[4] :
		       (index == HInput_Index.joyAxis5 ? joyAxis[5] :
		       (index == HInput_Index.joyAxis6 ? joyAxis[6] :
		       (index == HInput_Index.joyAxis7 ? joyAxis[7] :
		       (index == HInput_Index.joyAxis8 ? joyAxis[8] :
		       (index == HInput_Index.joyAxis9 ? joyAxis[9] :
		       (index == HInput_Index.joyAxis10 ? joyAxis[10] :
		       (index == HInput_Index.joyAxis11 ? joyAxis[11] :
		       (index == HInput_Index.joyAxis12 ? joyAxis[12] :
		       (index == HInput_Index.joyAxis13 ? joyAxis[13] :
		       (index == HInput_Index.joyAxis14 ? joyAxis[14] :
		       (index == HInput_Index.joyAxis15 ? joyAxis[15] :
		       (index == HInput_Index.joyAxis16 ? joyAxis[16] :
		       (index == HInput_Index.joyAxis17 ? joyAxis[17] :
		       (index == HInput_Index.joyAxis18 ? joyAxis[18] :
		       (index == HInput_Index.joyAxis19 ? joyAxis[19] :
		       (index == HInput_Index.joyButton0 ? joyButton[0] :
		       (index == HInput_Index.joyButton1 ? joyButton[1] :
		       (index == HInput_Index.joyButton2 ? joyButton[2] :
		       (index == HInput_Index.joyButton3 ? joyButton[3] :
		       (index == HInput_Index.joyButton4 ? joyButton[4] :
		       (index == HInput_Index.joyButton5 ? joyButton[5] :
		       (index == HInput_Index.joyButton6 ? joyButton[6] :
		       (index == HInput_Index.joyButton7 ? joyButton[7] :
		       (index == HInput_Index.joyButton8 ? joyButton[8] :
		       (index == HInput_Index.joyButton9 ? joyButton[9] :
		       (index == HInput_Index.joyButton10 ? joyButton[10] :
		       (index == HInput_Index.joyButton11 ? joyButton[11] :
		       (index == HInput_Index.joyButton12 ? joyButton[12] :
		       (index == HInput_Index.joyButton13 ? joyButton[13] :
		       (index == HInput_Index.joyButton14 ? joyButton[14] :
		       (index == HInput_Index.joyButton15 ? joyButton[15] :
		       (index == HInput_Index.joyButton16 ? joyButton[16] :
		       (index == HInput_Index.joyButton17 ? joyButton[17] :
		       (index == HInput_Index.joyButton18 ? joyButton[18] :
		       (index == HInput_Index.joyButton19 ? joyButton[19] :
		       (index == HInput_Index.none ? 0 :
		       	-255)))))))))))))))))))))))))))))))))))))))));
	}
	
	
	/// <summary>
	/// Removes the stored index, origin and maximum of every bound parameter. The deviceIndex and
	/// controllerEnabled keys are not deleted, so those settings survive.
	/// </summary>
	public void ClearMapping(){
		PlayerPrefs.DeleteKey("hidMapping.leftAileron.index");
		PlayerPrefs.DeleteKey("hidMapping.leftAileron_.index");
		PlayerPrefs.DeleteKey("hidMapping.rightAileron.index");
		PlayerPrefs.DeleteKey("hidMapping.rightAileron_.index");
		PlayerPrefs.DeleteKey("hidMapping.leftAirbrake.index");
		PlayerPrefs.DeleteKey("hidMapping.rightAirbrake.index");
		PlayerPrefs.DeleteKey("hidMapping.leftAirbrake2.index");
		PlayerPrefs.DeleteKey("hidMapping.rightAirbrake2.index");
		PlayerPrefs.DeleteKey("hidMapping.pitch.index");
		PlayerPrefs.DeleteKey("hidMapping.pitch_.index");
		PlayerPrefs.DeleteKey("hidMapping.yaw.index");
		PlayerPrefs.DeleteKey("hidMapping.yaw_.index");
		PlayerPrefs.DeleteKey("hidMapping.roll.index");
		PlayerPrefs.DeleteKey("hidMapping.roll_.index");
		PlayerPrefs.DeleteKey("hidMapping.brake.index");
		PlayerPrefs.DeleteKey("hidMapping.tuckLeft.index");
		PlayerPrefs.DeleteKey("hidMapping.tuckRight.index");
		PlayerPrefs.DeleteKey("hidMapping.start.index");
		PlayerPrefs.DeleteKey("hidMapping.back.index");
		PlayerPrefs.DeleteKey("hidMapping.cancel.index");
		PlayerPrefs.DeleteKey("hidMapping.confirm.index");
		PlayerPrefs.DeleteKey("hidMapping.east.index");
		PlayerPrefs.DeleteKey("hidMapping.south.index");
		PlayerPrefs.DeleteKey("hidMapping.west.index");
		PlayerPrefs.DeleteKey("hidMapping.north.index");
		
		PlayerPrefs.DeleteKey("hidMapping.leftAileron.origin");
		PlayerPrefs.DeleteKey("hidMapping.leftAileron_.origin");
		PlayerPrefs.DeleteKey("hidMapping.rightAileron.origin");
		PlayerPrefs.DeleteKey("hidMapping.rightAileron_.origin");
		PlayerPrefs.DeleteKey("hidMapping.leftAirbrake.origin");
		PlayerPrefs.DeleteKey("hidMapping.rightAirbrake.origin");
		PlayerPrefs.DeleteKey("hidMapping.leftAirbrake2.origin");
		PlayerPrefs.DeleteKey("hidMapping.rightAirbrake2.origin");
		PlayerPrefs.DeleteKey("hidMapping.pitch.origin");
		PlayerPrefs.DeleteKey("hidMapping.pitch_.origin");
		PlayerPrefs.DeleteKey("hidMapping.yaw.origin");
		PlayerPrefs.DeleteKey("hidMapping.yaw_.origin");
		PlayerPrefs.DeleteKey("hidMapping.roll.origin");
		PlayerPrefs.DeleteKey("hidMapping.roll_.origin");
		PlayerPrefs.DeleteKey("hidMapping.brake.origin");
		PlayerPrefs.DeleteKey("hidMapping.tuckLeft.origin");
		PlayerPrefs.DeleteKey("hidMapping.tuckRight.origin");
		PlayerPrefs.DeleteKey("hidMapping.start.origin");
		PlayerPrefs.DeleteKey("hidMapping.back.origin");
		PlayerPrefs.DeleteKey("hidMapping.cancel.origin");
		PlayerPrefs.DeleteKey("hidMapping.confirm.origin");
		PlayerPrefs.DeleteKey("hidMapping.east.origin");
		PlayerPrefs.DeleteKey("hidMapping.south.origin");
		PlayerPrefs.DeleteKey("hidMapping.west.origin");
		PlayerPrefs.DeleteKey("hidMapping.north.origin");
		
		PlayerPrefs.DeleteKey("hidMapping.leftAileron.maximum");
		PlayerPrefs.DeleteKey("hidMapping.leftAileron_.maximum");
		PlayerPrefs.DeleteKey("hidMapping.rightAileron.maximum");
		PlayerPrefs.DeleteKey("hidMapping.rightAileron_.maximum");
		PlayerPrefs.DeleteKey("hidMapping.leftAirbrake.maximum");
		PlayerPrefs.DeleteKey("hidMapping.rightAirbrake.maximum");
		PlayerPrefs.DeleteKey("hidMapping.leftAirbrake2.maximum");
		PlayerPrefs.DeleteKey("hidMapping.rightAirbrake2.maximum");
		PlayerPrefs.DeleteKey("hidMapping.pitch.maximum");
		PlayerPrefs.DeleteKey("hidMapping.pitch_.maximum");
		PlayerPrefs.DeleteKey("hidMapping.yaw.maximum");
		PlayerPrefs.DeleteKey("hidMapping.yaw_.maximum");
		PlayerPrefs.DeleteKey("hidMapping.roll.maximum");
		PlayerPrefs.DeleteKey("hidMapping.roll_.maximum");
		PlayerPrefs.DeleteKey("hidMapping.brake.maximum");
		PlayerPrefs.DeleteKey("hidMapping.tuckLeft.maximum");
		PlayerPrefs.DeleteKey("hidMapping.tuckRight.maximum");
		PlayerPrefs.DeleteKey("hidMapping.start.maximum");
		PlayerPrefs.DeleteKey("hidMapping.back.maximum");
		PlayerPrefs.DeleteKey("hidMapping.cancel.maximum");
		PlayerPrefs.DeleteKey("hidMapping.confirm.maximum");
		PlayerPrefs.DeleteKey("hidMapping.east.maximum");
		PlayerPrefs.DeleteKey("hidMapping.south.maximum");
		PlayerPrefs.DeleteKey("hidMapping.west.maximum");
		PlayerPrefs.DeleteKey("hidMapping.north.maximum");
		
		// The defaults are restored first because LoadMapping uses the current map entries as
		// fallbacks; with the keys deleted, every binding comes back as its default, while
		// deviceIndex and controllerEnabled are read again from their kept keys.
		SetDefaultBindingMap();
		LoadMapping();
	}
	
	
	/// <summary>
	/// Overlays stored bindings on BindingMap. Each PlayerPrefs read falls back to the entry
	/// already in the map, so the map must already hold every parameter (Awake and ClearMapping
	/// call SetDefaultBindingMap first) and parameters without stored keys keep that value.
	/// </summary>
	private void LoadMapping(){
	
		// Only the field is updated here; the joyNames and butNames tables change only when
		// SetAxesButtonNames runs, which Awake does after this call.
		deviceIndex = PlayerPrefs.GetInt("HIDInputHandler.deviceIndex", 0);
		
		// Clears any scan result so a fresh load starts without a detected control.
		controlMoved = HInput_Index.none;
		
		BindingMap[InputHandler.PlayerControlParameter.leftAileron] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.leftAileron.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAileron].index), PlayerPrefs.GetInt("hidMapping.leftAileron.origin", BindingMap[InputHandler.PlayerControlParameter.leftAileron].origin), PlayerPrefs.GetFloat("hidMapping.leftAileron.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAileron].maximum));
		BindingMap[InputHandler.PlayerControlParameter.leftAileron_] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.leftAileron_.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAileron_].index), PlayerPrefs.GetInt("hidMapping.leftAileron_.origin", BindingMap[InputHandler.PlayerControlParameter.leftAileron_].origin), PlayerPrefs.GetFloat("hidMapping.leftAileron_.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAileron_].maximum));
		
		BindingMap[InputHandler.PlayerControlParameter.rightAileron] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.rightAileron.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAileron].index), PlayerPrefs.GetInt("hidMapping.rightAileron.origin", BindingMap[InputHandler.PlayerControlParameter.rightAileron].origin), PlayerPrefs.GetFloat("hidMapping.rightAileron.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAileron].maximum));
		BindingMap[InputHandler.PlayerControlParameter.rightAileron_] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.rightAileron_.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAileron_].index), PlayerPrefs.GetInt("hidMapping.rightAileron_.origin", BindingMap[InputHandler.PlayerControlParameter.rightAileron_].origin), PlayerPrefs.GetFloat("hidMapping.rightAileron_.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAileron_].maximum));
	
		
		BindingMap[InputHandler.PlayerControlParameter.leftAirbrake] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.leftAirbrake.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].index), PlayerPrefs.GetInt("hidMapping.leftAirbrake.origin", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].origin), PlayerPrefs.GetFloat("hidMapping.leftAirbrake.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].maximum));
		BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.leftAirbrake2.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].index), PlayerPrefs.GetInt("hidMapping.leftAirbrake2.origin", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].origin), PlayerPrefs.GetFloat("hidMapping.leftAirbrake2.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].maximum));
		
		BindingMap[InputHandler.PlayerControlParameter.rightAirbrake] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.rightAirbrake.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].index), PlayerPrefs.GetInt("hidMapping.rightAirbrake.origin", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].origin), PlayerPrefs.GetFloat("hidMapping.rightAirbrake.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].maximum));
		BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.rightAirbrake2.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].index), PlayerPrefs.GetInt("hidMapping.rightAirbrake2.origin", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].origin), PlayerPrefs.GetFloat("hidMapping.rightAirbrake2.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].maximum));
	
		BindingMap[InputHandler.PlayerControlParameter.pitch] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.pitch.index", (int)BindingMap[InputHandler.PlayerControlParameter.pitch].index), PlayerPrefs.GetInt("hidMapping.pitch.origin", BindingMap[InputHandler.PlayerControlParameter.pitch].origin), PlayerPrefs.GetFloat("hidMapping.pitch.maximum", BindingMap[InputHandler.PlayerControlParameter.pitch].maximum));
		BindingMap[InputHandler.PlayerControlParameter.pitch_] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.pitch_.index", (int)BindingMap[InputHandler.PlayerControlParameter.pitch_].index), PlayerPrefs.GetInt("hidMapping.pitch_.origin", BindingMap[InputHandler.PlayerControlParameter.pitch_].origin), PlayerPrefs.GetFloat("hidMapping.pitch_.maximum", BindingMap[InputHandler.PlayerControlParameter.pitch_].maximum));
		
		
		BindingMap[InputHandler.PlayerControlParameter.yaw] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.yaw.index", (int)BindingMap[InputHandler.PlayerControlParameter.yaw].index), PlayerPrefs.GetInt("hidMapping.yaw.origin", BindingMap[InputHandler.PlayerControlParameter.yaw].origin), PlayerPrefs.GetFloat("hidMapping.yaw.maximum", BindingMap[InputHandler.PlayerControlParameter.yaw].maximum));
		BindingMap[InputHandler.PlayerControlParameter.yaw_] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.yaw_.index", (int)BindingMap[InputHandler.PlayerControlParameter.yaw_].index), PlayerPrefs.GetInt("hidMapping.yaw_.origin", BindingMap[InputHandler.PlayerControlParameter.yaw_].origin), PlayerPrefs.GetFloat("hidMapping.yaw_.maximum", BindingMap[InputHandler.PlayerControlParameter.yaw_].maximum));
		
		
		BindingMap[InputHandler.PlayerControlParameter.roll] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.roll.index", (int)BindingMap[InputHandler.PlayerControlParameter.roll].index), PlayerPrefs.GetInt("hidMapping.roll.origin", BindingMap[InputHandler.PlayerControlParameter.roll].origin), PlayerPrefs.GetFloat("hidMapping.roll.maximum", BindingMap[InputHandler.PlayerControlParameter.roll].maximum));
		BindingMap[InputHandler.PlayerControlParameter.roll_] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.roll_.index", (int)BindingMap[InputHandler.PlayerControlParameter.roll_].index), PlayerPrefs.GetInt("hidMapping.roll_.origin", BindingMap[InputHandler.PlayerControlParameter.roll_].origin), PlayerPrefs.GetFloat("hidMapping.roll_.maximum", BindingMap[InputHandler.PlayerControlParameter.roll_].maximum));
		
		
		BindingMap[InputHandler.PlayerControlParameter.brake] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.brake.index", (int)BindingMap[InputHandler.PlayerControlParameter.brake].index), PlayerPrefs.GetInt("hidMapping.brake.origin", BindingMap[InputHandler.PlayerControlParameter.brake].origin), PlayerPrefs.GetFloat("hidMapping.brake.maximum", BindingMap[InputHandler.PlayerControlParameter.brake].maximum));
		
		BindingMap[InputHandler.PlayerControlParameter.tuckLeft] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.tuckLeft.index", (int)BindingMap[InputHandler.PlayerControlParameter.tuckLeft].index), PlayerPrefs.GetInt("hidMapping.tuckLeft.origin", BindingMap[InputHandler.PlayerControlParameter.tuckLeft].origin), PlayerPrefs.GetFloat("hidMapping.tuckLeft.maximum", BindingMap[InputHandler.PlayerControlParameter.tuckLeft].maximum));
		BindingMap[InputHandler.PlayerControlParameter.tuckRight] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.tuckRight.index", (int)BindingMap[InputHandler.PlayerControlParameter.tuckRight].index), PlayerPrefs.GetInt("hidMapping.tuckRight.origin", BindingMap[InputHandler.PlayerControlParameter.tuckRight].origin), PlayerPrefs.GetFloat("hidMapping.tuckRight.maximum", BindingMap[InputHandler.PlayerControlParameter.tuckRight].maximum));
		
		
		BindingMap[InputHandler.PlayerControlParameter.start] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.start.index", (int)BindingMap[InputHandler.PlayerControlParameter.start].index), PlayerPrefs.GetInt("hidMapping.start.origin", BindingMap[InputHandler.PlayerControlParameter.start].origin), PlayerPrefs.GetFloat("hidMapping.start.maximum", BindingMap[InputHandler.PlayerControlParameter.start].maximum));
		BindingMap[InputHandler.PlayerControlParameter.back] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.back.index", (int)BindingMap[InputHandler.PlayerControlParameter.back].index), PlayerPrefs.GetInt("hidMapping.back.origin", BindingMap[InputHandler.PlayerControlParameter.back].origin), PlayerPrefs.GetFloat("hidMapping.back.maximum", BindingMap[InputHandler.PlayerControlParameter.back].maximum));
		BindingMap[InputHandler.PlayerControlParameter.cancel] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.cancel.index", (int)BindingMap[InputHandler.PlayerControlParameter.cancel].index), PlayerPrefs.GetInt("hidMapping.cancel.origin", BindingMap[InputHandler.PlayerControlParameter.cancel].origin), PlayerPrefs.GetFloat("hidMapping.cancel.maximum", BindingMap[InputHandler.PlayerControlParameter.cancel].maximum));
		BindingMap[InputHandler.PlayerControlParameter.confirm] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.confirm.index", (int)BindingMap[InputHandler.PlayerControlParameter.confirm].index), PlayerPrefs.GetInt("hidMapping.confirm.origin", BindingMap[InputHandler.PlayerControlParameter.confirm].origin), PlayerPrefs.GetFloat("hidMapping.confirm.maximum", BindingMap[InputHandler.PlayerControlParameter.confirm].maximum));
		BindingMap[InputHandler.PlayerControlParameter.east] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.east.index", (int)BindingMap[InputHandler.PlayerControlParameter.east].index), PlayerPrefs.GetInt("hidMapping.east.origin", BindingMap[InputHandler.PlayerControlParameter.east].origin), PlayerPrefs.GetFloat("hidMapping.east.maximum", BindingMap[InputHandler.PlayerControlParameter.east].maximum));
		BindingMap[InputHandler.PlayerControlParameter.south] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.south.index", (int)BindingMap[InputHandler.PlayerControlParameter.south].index), PlayerPrefs.GetInt("hidMapping.south.origin", BindingMap[InputHandler.PlayerControlParameter.south].origin), PlayerPrefs.GetFloat("hidMapping.south.maximum", BindingMap[InputHandler.PlayerControlParameter.south].maximum));
		BindingMap[InputHandler.PlayerControlParameter.west] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.west.index", (int)BindingMap[InputHandler.PlayerControlParameter.west].index), PlayerPrefs.GetInt("hidMapping.west.origin", BindingMap[InputHandler.PlayerControlParameter.west].origin), PlayerPrefs.GetFloat("hidMapping.west.maximum", BindingMap[InputHandler.PlayerControlParameter.west].maximum));
		BindingMap[InputHandler.PlayerControlParameter.north] = new Binding((HInput_Index)PlayerPrefs.GetInt("hidMapping.north.index", (int)BindingMap[InputHandler.PlayerControlParameter.north].index), PlayerPrefs.GetInt("hidMapping.north.origin", BindingMap[InputHandler.PlayerControlParameter.north].origin), PlayerPrefs.GetFloat("hidMapping.north.maximum", BindingMap[InputHandler.PlayerControlParameter.north].maximum));

	
		
		// Assigned through the property, so a stored 1 starts the HInput coroutine if the handler
		// was not already enabled; a missing key gives 0 and turns it off.
		controllerEnabled = PlayerPrefs.GetInt("HIDInputHandler.hidinputhandler.controllerEnabled", 0) == 1 ? true : false;
	}
	

	/// <summary>
	/// Writes the controller flag, deviceIndex and all three keys of every binding, using the same
	/// key names that LoadMapping reads, so a later LoadMapping restores this exact map.
	/// </summary>
	public void SaveMapping(){
	
		// Stored as 1 or 0 because PlayerPrefs has no boolean type.
		PlayerPrefs.SetInt("HIDInputHandler.hidinputhandler.controllerEnabled", controllerEnabled ? 1 : 0);

		PlayerPrefs.SetInt("HIDInputHandler.deviceIndex", deviceIndex);
	
		// The enum is stored by its int value, so the HInput_Index order must not change between
		// saving and loading.
		PlayerPrefs.SetInt("hidMapping.leftAileron.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAileron].index);
		PlayerPrefs.SetInt("hidMapping.leftAileron.origin", BindingMap[InputHandler.PlayerControlParameter.leftAileron].origin);
		PlayerPrefs.SetFloat("hidMapping.leftAileron.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAileron].maximum);
		
		PlayerPrefs.SetInt("hidMapping.rightAileron.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAileron].index);
		PlayerPrefs.SetInt("hidMapping.rightAileron.origin", BindingMap[InputHandler.PlayerControlParameter.rightAileron].origin);
		PlayerPrefs.SetFloat("hidMapping.rightAileron.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAileron].maximum);
		
		PlayerPrefs.SetInt("hidMapping.leftAileron_.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAileron_].index);
		PlayerPrefs.SetInt("hidMapping.leftAileron_.origin", BindingMap[InputHandler.PlayerControlParameter.leftAileron_].origin);
		PlayerPrefs.SetFloat("hidMapping.leftAileron_.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAileron_].maximum);
		
		PlayerPrefs.SetInt("hidMapping.rightAileron_.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAileron_].index);
		PlayerPrefs.SetInt("hidMapping.rightAileron_.origin", BindingMap[InputHandler.PlayerControlParameter.rightAileron_].origin);
		PlayerPrefs.SetFloat("hidMapping.rightAileron_.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAileron_].maximum);
			
		PlayerPrefs.SetInt("hidMapping.leftAirbrake.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].index);
		PlayerPrefs.SetInt("hidMapping.leftAirbrake.origin", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].origin);
		PlayerPrefs.SetFloat("hidMapping.leftAirbrake.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake].maximum);
		
		PlayerPrefs.SetInt("hidMapping.leftAirbrake2.index", (int)BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].index);
		PlayerPrefs.SetInt("hidMapping.leftAirbrake2.origin", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].origin);
		PlayerPrefs.SetFloat("hidMapping.leftAirbrake2.maximum", BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2].maximum);
		
		PlayerPrefs.SetInt("hidMapping.rightAirbrake.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].index);
		PlayerPrefs.SetInt("hidMapping.rightAirbrake.origin", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].origin);
		PlayerPrefs.SetFloat("hidMapping.rightAirbrake.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake].maximum);
		
		PlayerPrefs.SetInt("hidMapping.rightAirbrake2.index", (int)BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].index);
		PlayerPrefs.SetInt("hidMapping.rightAirbrake2.origin", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].origin);
		PlayerPrefs.SetFloat("hidMapping.rightAirbrake2.maximum", BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2].maximum);
		
		PlayerPrefs.SetInt("hidMapping.pitch.index", (int)BindingMap[InputHandler.PlayerControlParameter.pitch].index);
		PlayerPrefs.SetInt("hidMapping.pitch.origin", BindingMap[InputHandler.PlayerControlParameter.pitch].origin);
		PlayerPrefs.SetFloat("hidMapping.pitch.maximum", BindingMap[InputHandler.PlayerControlParameter.pitch].maximum);
		
		PlayerPrefs.SetInt("hidMapping.pitch_.index", (int)BindingMap[InputHandler.PlayerControlParameter.pitch_].index);
		PlayerPrefs.SetInt("hidMapping.pitch_.origin", BindingMap[InputHandler.PlayerControlParameter.pitch_].origin);
		PlayerPrefs.SetFloat("hidMapping.pitch_.maximum", BindingMap[InputHandler.PlayerControlParameter.pitch_].maximum);
		
		PlayerPrefs.SetInt("hidMapping.yaw.index", (int)BindingMap[InputHandler.PlayerControlParameter.yaw].index);
		PlayerPrefs.SetInt("hidMapping.yaw.origin", BindingMap[InputHandler.PlayerControlParameter.yaw].origin);
		PlayerPrefs.SetFloat("hidMapping.yaw.maximum", BindingMap[InputHandler.PlayerControlParameter.yaw].maximum);
		
		PlayerPrefs.SetInt("hidMapping.yaw_.index", (int)BindingMap[InputHandler.PlayerControlParameter.yaw_].index);
		PlayerPrefs.SetInt("hidMapping.yaw_.origin", BindingMap[InputHandler.PlayerControlParameter.yaw_].origin);
		PlayerPrefs.SetFloat("hidMapping.yaw_.maximum", BindingMap[InputHandler.PlayerControlParameter.yaw_].maximum);
		
		PlayerPrefs.SetInt("hidMapping.roll.index", (int)BindingMap[InputHandler.PlayerControlParameter.roll].index);
		PlayerPrefs.SetInt("hidMapping.roll.origin", BindingMap[InputHandler.PlayerControlParameter.roll].origin);
		PlayerPrefs.SetFloat("hidMapping.roll.maximum", BindingMap[InputHandler.PlayerControlParameter.roll].maximum);
		
		PlayerPrefs.SetInt("hidMapping.roll_.index", (int)BindingMap[InputHandler.PlayerControlParameter.roll_].index);
		PlayerPrefs.SetInt("hidMapping.roll_.origin", BindingMap[InputHandler.PlayerControlParameter.roll_].origin);
		PlayerPrefs.SetFloat("hidMapping.roll_.maximum", BindingMap[InputHandler.PlayerControlParameter.roll_].maximum);
		
		PlayerPrefs.SetInt("hidMapping.brake.index", (int)BindingMap[InputHandler.PlayerControlParameter.brake].index);
		PlayerPrefs.SetInt("hidMapping.brake.origin", BindingMap[InputHandler.PlayerControlParameter.brake].origin);
		PlayerPrefs.SetFloat("hidMapping.brake.maximum", BindingMap[InputHandler.PlayerControlParameter.brake].maximum);
		
		PlayerPrefs.SetInt("hidMapping.tuckLeft.index", (int)BindingMap[InputHandler.PlayerControlParameter.tuckLeft].index);
		PlayerPrefs.SetInt("hidMapping.tuckLeft.origin", BindingMap[InputHandler.PlayerControlParameter.tuckLeft].origin);
		PlayerPrefs.SetFloat("hidMapping.tuckLeft.maximum", BindingMap[InputHandler.PlayerControlParameter.tuckLeft].maximum);
		
		PlayerPrefs.SetInt("hidMapping.tuckRight.index", (int)BindingMap[InputHandler.PlayerControlParameter.tuckRight].index);
		PlayerPrefs.SetInt("hidMapping.tuckRight.origin", BindingMap[InputHandler.PlayerControlParameter.tuckRight].origin);
		PlayerPrefs.SetFloat("hidMapping.tuckRight.maximum", BindingMap[InputHandler.PlayerControlParameter.tuckRight].maximum);	
		
		
		PlayerPrefs.SetInt("hidMapping.start.index", (int)BindingMap[InputHandler.PlayerControlParameter.start].index);
		PlayerPrefs.SetInt("hidMapping.start.origin", BindingMap[InputHandler.PlayerControlParameter.start].origin);
		PlayerPrefs.SetFloat("hidMapping.start.maximum", BindingMap[InputHandler.PlayerControlParameter.start].maximum);
		
		PlayerPrefs.SetInt("hidMapping.back.index", (int)BindingMap[InputHandler.PlayerControlParameter.back].index);
		PlayerPrefs.SetInt("hidMapping.back.origin", BindingMap[InputHandler.PlayerControlParameter.back].origin);
		PlayerPrefs.SetFloat("hidMapping.back.maximum", BindingMap[InputHandler.PlayerControlParameter.back].maximum);
		
		PlayerPrefs.SetInt("hidMapping.confirm.index", (int)BindingMap[InputHandler.PlayerControlParameter.confirm].index);
		PlayerPrefs.SetInt("hidMapping.confirm.origin", BindingMap[InputHandler.PlayerControlParameter.confirm].origin);
		PlayerPrefs.SetFloat("hidMapping.confirm.maximum", BindingMap[InputHandler.PlayerControlParameter.confirm].maximum);
		
		PlayerPrefs.SetInt("hidMapping.cancel.index", (int)BindingMap[InputHandler.PlayerControlParameter.cancel].index);
		PlayerPrefs.SetInt("hidMapping.cancel.origin", BindingMap[InputHandler.PlayerControlParameter.cancel].origin);
		PlayerPrefs.SetFloat("hidMapping.cancel.maximum", BindingMap[InputHandler.PlayerControlParameter.cancel].maximum);
	
		PlayerPrefs.SetInt("hidMapping.east.index", (int)BindingMap[InputHandler.PlayerControlParameter.east].index);
		PlayerPrefs.SetInt("hidMapping.east.origin", BindingMap[InputHandler.PlayerControlParameter.east].origin);
		PlayerPrefs.SetFloat("hidMapping.east.maximum", BindingMap[InputHandler.PlayerControlParameter.east].maximum);
		
		PlayerPrefs.SetInt("hidMapping.south.index", (int)BindingMap[InputHandler.PlayerControlParameter.south].index);
		PlayerPrefs.SetInt("hidMapping.south.origin", BindingMap[InputHandler.PlayerControlParameter.south].origin);
		PlayerPrefs.SetFloat("hidMapping.south.maximum", BindingMap[InputHandler.PlayerControlParameter.south].maximum);
		
		PlayerPrefs.SetInt("hidMapping.west.index", (int)BindingMap[InputHandler.PlayerControlParameter.west].index);
		PlayerPrefs.SetInt("hidMapping.west.origin", BindingMap[InputHandler.PlayerControlParameter.west].origin);
		PlayerPrefs.SetFloat("hidMapping.west.maximum", BindingMap[InputHandler.PlayerControlParameter.west].maximum);
		
		PlayerPrefs.SetInt("hidMapping.north.index", (int)BindingMap[InputHandler.PlayerControlParameter.north].index);
		PlayerPrefs.SetInt("hidMapping.north.origin", BindingMap[InputHandler.PlayerControlParameter.north].origin);
		PlayerPrefs.SetFloat("hidMapping.north.maximum", BindingMap[InputHandler.PlayerControlParameter.north].maximum);
		
	}

	/// <summary>
	/// Built-in bindings. All origins are 0, and most axis parameters come in pairs on the same
	/// axis with maxima of +1 and -1, so each half of the axis drives its own 0..1 value. Every
	/// parameter key used elsewhere is created here.
	/// </summary>
	private void SetDefaultBindingMap()
	{
		// The left aileron pair shares joyAxis1 and the right pair joyAxis4, which the standard
		// pitch pair also uses; only one set is read per frame, depending on useStandardControls.
		BindingMap[InputHandler.PlayerControlParameter.leftAileron] = 		new Binding(HInput_Index.joyAxis1, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.leftAileron_] = 		new Binding(HInput_Index.joyAxis1, 	0, -1f);
		BindingMap[InputHandler.PlayerControlParameter.rightAileron] = 		new Binding(HInput_Index.joyAxis4, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.rightAileron_] = 	new Binding(HInput_Index.joyAxis4, 	0, -1f);
		BindingMap[InputHandler.PlayerControlParameter.leftAirbrake] = 		new Binding(HInput_Index.joyAxis2, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.leftAirbrake2] = 	new Binding(HInput_Index.joyButton4, 0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.rightAirbrake] = 	new Binding(HInput_Index.joyAxis2, 	0, -1f);
		BindingMap[InputHandler.PlayerControlParameter.rightAirbrake2] = 	new Binding(HInput_Index.joyButton5, 0, 1f);		
		BindingMap[InputHandler.PlayerControlParameter.pitch] = 			new Binding(HInput_Index.joyAxis4, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.pitch_] = 			new Binding(HInput_Index.joyAxis4, 	0, -1f);
		// Unlike the other pairs, roll takes the negative half of joyAxis3 and roll_ the positive
		// half.
		BindingMap[InputHandler.PlayerControlParameter.roll] = 				new Binding(HInput_Index.joyAxis3, 	0, -1f);
		BindingMap[InputHandler.PlayerControlParameter.roll_] = 			new Binding(HInput_Index.joyAxis3, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.yaw] = 				new Binding(HInput_Index.joyAxis0, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.yaw_] = 				new Binding(HInput_Index.joyAxis0, 	0, -1f);
		// brake shares joyAxis2 and its positive half with leftAirbrake, and tuckLeft and
		// tuckRight share buttons 4 and 5 with the second airbrakes, since the standard and
		// advanced sets are not read in the same frame.
		BindingMap[InputHandler.PlayerControlParameter.brake] = 			new Binding(HInput_Index.joyAxis2, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.tuckLeft] = 			new Binding(HInput_Index.joyButton4, 0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.tuckRight] = 		new Binding(HInput_Index.joyButton5, 0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.start] = 			new Binding(HInput_Index.joyButton7, 0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.back] = 				new Binding(HInput_Index.joyButton6, 0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.cancel] = 			new Binding(HInput_Index.joyButton1, 0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.confirm] = 			new Binding(HInput_Index.joyButton0, 0, 1f);
		// Navigation uses two axes: joyAxis5 gives east at +1 and west at -1, and joyAxis6 gives
		// north at +1 and south at -1.
		BindingMap[InputHandler.PlayerControlParameter.east] = 				new Binding(HInput_Index.joyAxis5, 	0, 1f);
		BindingMap[InputHandler.PlayerControlParameter.south] = 			new Binding(HInput_Index.joyAxis6, 	0,-1f);
		BindingMap[InputHandler.PlayerControlParameter.west] = 				new Binding(HInput_Index.joyAxis5, 	0,-1f);
		BindingMap[InputHandler.PlayerControlParameter.north] = 			new Binding(HInput_Index.joyAxis6, 	0, 1f);
	}
	
	/// <summary>
	/// Sets up in a fixed order: map, defaults, stored overlay, then the cache arrays and names.
	/// The arrays come after LoadMapping, which is why HInput yields before its first read.
	/// </summary>
	void Awake () {
		// The static reference is set before anything else, so other objects can reach it from
		// their own Start.
		hidinputhandler = this;
		nothingPressed = false;
		// A fresh state object, so values left over from a previous instance are not reused.
		playercontrolstate = new InputHandler.PlayerControlState();
		BindingMap = new Dictionary<InputHandler.PlayerControlParameter, Binding>();
		// Empty until the first scan starts; ZeroControls fills an entry for every input before
		// ScanControls reads any of them.
		joyOrigin = new Dictionary<HInput_Index, int>();
		
		// Both flags start false, so a scan begins only when scanControls is set later, and its
		// first pass counts as the start.
		scanControls = scanControls_ = false;
		scanOnlyButtons = false;
		
		// Defaults must come before LoadMapping, whose fallbacks read the existing entries.
		SetDefaultBindingMap();
		LoadMapping();
		
		// 20 slots each, matching joyAxis0..19 and joyButton0..19; indexes come only from
		// HInput_UpdateControl, which stays in 0..19.
		joyAxis = new float[20];
		joyButton = new int[20];
		
		joyNames = new string[20];
		butNames = new string[20];
		
		// Uses the deviceIndex that LoadMapping just read.
		SetAxesButtonNames();
		
		// Reset again after loading, so no control counts as moved until a scan finds one.
		controlMoved = HInput_Index.none;
	}
	
	/// <summary>
	/// Rebuilds the names for the current deviceIndex; call it again after changing deviceIndex, or
	/// reads keep using the old device. E.g. deviceIndex 2 gives axis names "j3x0".."j3x19" and key
	/// names "joystick 3 button 0".."joystick 3 button 19".
	/// </summary>
	public void SetAxesButtonNames(){
		for(int i = 0; i < 20; i ++){
			joyNames[i] = "j" + (deviceIndex+1) + "x" + i;
			// For deviceIndex 4 and above the button names are null, which HInput_UpdateControl
			// reads as not held.
			butNames[i] = deviceIndex < 4 ? "joystick " + (deviceIndex+1) + " button " + i : null;
		}
	}
	
	/// <summary>
	/// One scan pass: walks the inputs in enum order and stops at the first one whose rounded
	/// reading differs from its rounded resting value, so axes win over buttons and lower numbers
	/// over higher ones when several move. A reading must be more than halfway to the next integer
	/// to count, e.g. an axis resting at 0 is noticed at 0.7 but not at 0.3.
	/// </summary>
	void ScanControls(){
		nothingPressed = true;
		// The bound is the enum size, 41, so the loop reaches none (40); none always reads 0 and
		// ZeroControls recorded 0 for it, so it never counts as moved.
		for(int i = scanOnlyButtons ? (int)HInput_Index.joyButton0 : 0; i < System.Enum.GetValues(typeof(HInput_Index)).Length; i++){
			float value = HInput_GetValue((HInput_Index)i);
			// Rounded so small drift around the resting value is ignored; the unrounded value is
			// still used for the extreme below.
			axisValue = Mathf.RoundToInt(value);
			// Assumes ZeroControls has already filled joyOrigin for every input, which HInput
			// guarantees by zeroing on the first scanning pass.
			if(axisValue - joyOrigin[(HInput_Index)i] != 0){
				nothingPressed = false;
				// A newly detected control restarts the capture; the same control moving again
				// keeps its running extreme, so a slow push to full travel keeps growing maximum.
				if(controlMoved != (HInput_Index)i && i != (int)HInput_Index.none){
					controlMoved = (HInput_Index)i;
					origin = joyOrigin[(HInput_Index)i];
					// maximum restarts at 0 for every new control, whatever its origin, so the
					// extreme is measured from zero; e.g. an input resting at -1 and pushed to 1
					// ends with maximum 1.
					maximum = origin != 0 ? 0 : 0;
				}
				
				// Keeps the furthest reading in the direction of travel: above the origin the
				// larger of maximum and value, below it the smaller. E.g. origin 0 with readings
				// -0.8 and then -1 gives maximum -0.8 and then -1.
				maximum =	axisValue  > origin ? Mathf.Max(maximum, value) :
							axisValue  < origin ? Mathf.Min(maximum, value) :
							maximum;
				// Only one moved input is handled per pass.
				break;
			}
		}
	}
	
	/// <summary>
	/// Records every input's current rounded reading, including none, as its resting value;
	/// whatever the controls read on this pass becomes the origin that ScanControls measures
	/// movement against.
	/// </summary>
	void ZeroControls(){
		for(int i = 0; i < System.Enum.GetValues(typeof(HInput_Index)).Length; i++){
			// HInput_GetValue also refreshes the joyAxis and joyButton caches for each input.
			joyOrigin[(HInput_Index)i] = 	Mathf.RoundToInt(HInput_GetValue((HInput_Index)i));
		}
	}
	
	/// <summary>
	/// Empty; all setup happens in Awake.
	/// </summary>
	void Start () {
	}
}
