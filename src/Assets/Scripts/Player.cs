/*
 * Simulates a winged rigidbody by applying custom aerodynamic forces. Start sets up the rigidbody,
 * gives it a forward impulse and starts PlanePhysicsThread, which runs once per physics step and
 * turns control-surface values (aileron pitch, airbrake actuation, wing tuck) plus
 * ProximityManager's surface data into forces and torques. It then calls AfterBurner, a
 * beat-scheduled boost state machine. Collision callbacks write shared state that this loop reads
 * and clears: _hitThisFrame, lastCollisionPos, engine flags and StuntTracker collision flags.
 * Update records oldVelocity and oldPosition for those callbacks, and also drives gauges, audio
 * and slow motion. The score properties save new highs to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour {
	/// <summary>
	/// Best survival time, stored as whole milliseconds: a survival time of 12.3456 s is kept as
	/// 12345.
	/// </summary>
	public static int bSideSurvivalTimeHiscore;
	public float bSideSurvivalTime {
		get {
			return _bSideSurvivalTime;
		}
		set {
			_bSideSurvivalTime = value;
			// Both sides are truncated to ints before the compare, so a gain of under a
			// millisecond never counts as a new high.
			if((int)(_bSideSurvivalTime*1000f)>bSideSurvivalTimeHiscore){
				bSideSurvivalTimeHiscore = (int)(_bSideSurvivalTime*1000f);
				// The PlayerPrefs key depends on SteamStrato.betaMode, so each mode keeps its own
				// saved best. A write happens only when a new high is set.
				PlayerPrefs.SetInt(SteamStrato.betaMode?"betaBSideSurvivalTimeHiscore":"bSideSurvivalTimeHiscore",bSideSurvivalTimeHiscore);
			}
		}
	}
	public static int ringHiScore;
	public int ringScore {
		get {
			return _ringScore;
		}
		set {
			// The high score can only rise: setting a lower value changes _ringScore but leaves
			// ringHiScore alone.
			_ringScore = value;
			if(_ringScore > ringHiScore) {
				ringHiScore = _ringScore;
				PlayerPrefs.SetInt(SteamStrato.betaMode?"betaRingHiScore":"ringHiScore",ringHiScore);
			}
			// Flagged on every set, even when the value is unchanged, whenever a ChaseCamera
			// instance exists.
			if(ChaseCamera.chasecamera){ChaseCamera.chasecamera.colorSchemeChanged = true;}
		}
	}
	public static int stuntHiScore;
	public int stuntScore {
		get {
			return _stuntScore;
		}
		set {
			_stuntScore = value;
			// Compares through the getter, which returns the field just written, so this works the
			// same as the ring-score check.
			if(stuntScore>stuntHiScore){
				stuntHiScore = stuntScore;
				PlayerPrefs.SetInt(SteamStrato.betaMode?"betaStuntHiScore":"stuntHiScore",stuntHiScore);
			}
		}
	}
	//MODELS////
	public Transform Wing_Left;
	public Transform Wing_Right;
	
	/// <summary>
	/// As a wing tucks, the point where drag and lift are applied slides from the central
	/// Aerodynamics offset to these per-wing transforms (see dragPoint and liftPoint in
	/// PlanePhysicsThread).
	/// </summary>
	public Transform Wing_Left_DragPoint;
	public Transform Wing_Right_DragPoint;
	public Transform Wing_Left_LiftPoint;
	public Transform Wing_Right_LiftPoint;
	
	public Transform Aileron_Left;
	public Transform Aileron_Right;
	
	public Transform Airbrake_Left;
	public Transform Airbrake_Right;

	public Transform SubShell;

	public Transform FuelGauge;
	/// <summary>
	/// Gauge alpha from 0 to 1. Update ramps these on unscaled time, so they keep animating when
	/// timeScale changes.
	/// </summary>
	private float fuelGaugeFade = 0;
	private float magGaugeFade = 0;
	
	///////////////////////
	///Collision Effects///
	/////////////////////
	
	[SerializeField]
	private PhysicMaterial _physicMaterial;
	
	[SerializeField]
	private Transform ShockCone;
	[SerializeField]
	private Color ShockConeColor;
	
	[SerializeField]
	private Transform ThrusterJet;
	[SerializeField]
	private Transform BoosterCone;
	
	//Paper Sounds
	[SerializeField]
	private AudioClip PaperRustle;
	[SerializeField]
	private AudioSource PaperStrike;
	[SerializeField]
	private ParticleSystem PaperSpark;
	
	//Gravel Sounds
	[SerializeField]
	private AudioClip GravelRustle;
	[SerializeField]
	private Transform GravelBlaster;
	/// <summary>
	/// Volume of the gravel loop. After scraping stops it fades to zero, and only then does the
	/// clip switch back to the paper rustle.
	/// </summary>
	private float _gravelSound;

	public bool updateFlapColors = true;
	/// <summary>
	/// When OptionColorBlind._isColorBlind is set, the CB pair of colours is used in place of this
	/// pair.
	/// </summary>
	public Color flapBaseColor = new Color(0f,0.5f,0f,1f);
	public Color flapMaxColor = new Color(0.75f,1f,0f,1f);
	public Color flapBaseColorCB = new Color(0f,0.5f,0f,1f);
	public Color flapMaxColorCB = new Color(0.75f,1f,0f,1f);

	//Slide Sparks
	[SerializeField]
	private Transform ScrapeTrail;
	
	///////////////////////
	///Alternate Physics///
	/////////////////////
	private float _gravityBoost = 0f;
	/// <summary>
	/// When set, Start skips rigidbody setup and the physics coroutine, and Update skips gauges,
	/// audio and time-scale handling.
	/// </summary>
	[SerializeField]
	private bool NoPhysics;
	/// <summary>
	/// Filled from oldPosition on every obstacle contact. PlanePhysicsThread uses the distance from
	/// it to scale collisionAttract.
	/// </summary>
	private Vector3 lastCollisionPos = Vector3.zero;
	
	[SerializeField]
	private ParticleSystem Contrail_Left;
	[SerializeField]
	private ParticleSystem Contrail_Right;
	public int 	trailLength = 16;
	[System.Serializable]
	public struct FlightOptions{
		public bool leftAileron,rightAileron,leftAirbrake,rightAirbrake;
	}
	public FlightOptions flightoptions;
	[System.Serializable]
	public struct Aerodynamics{
		public bool AeroDesignMode;
		public float Wing_Drag_Strength;
		public float Wing_Accel_Strength;
		public Vector3 Wing_Drag_DragPoint;
		public float Wing_Lift_Strength;
		public Vector3 Wing_Lift_DragPoint;
		public float Keel_Drag_Strength;
		public Vector3 Keel_Drag_Position;
		public float Keel_Deflection_Strength;
		public Vector3 Keel_Deflection_DragPoint;
		public float Aileron_Deflection_Strength;
		public Vector3 Aileron_Left_DragPoint;
		public Vector3 Aileron_Right_DragPoint;
		public float Airbrake_Deflection_Strength;
		public Vector3 Airbrake_Left_DragPoint;
		public Vector3 Airbrake_Right_DragPoint;
		public float Autolevel_Torque_Strength;
		public float Overall_Drag_Strength;
		public float Overall_Angular_Drag_Strength;
		public float Ground_Effect_Strength;
		/// <summary>
		/// Used as 1/x for the end of the range in the wing-drag fade. A value of 1 gives a
		/// zero-width range, and Mathf.InverseLerp then returns 0, which removes main-wing drag.
		/// </summary>
		public float Ground_Effect_AntiDrag_Strength;
	}
	public Aerodynamics aerodynamics;
	/// <summary>
	/// The tuck values act as 0..1 blend factors. The aileron and airbrake values set mesh angles
	/// at 90 degrees per unit. Their absolute values set flap colour and deflection strength.
	/// </summary>
	public float leftAileronPitch;
	public float rightAileronPitch;
	public float leftAirbrakeActuation;
	public float rightAirbrakeActuation;
	public float leftWingTuck;
	public float rightWingTuck;
	public float averageWingTuck;
	public float averageAileron;
	/// <summary>
	/// Rebuilt at the start of each physics step and set back to zero at the end of it.
	/// </summary>
	public Vector3 groundEffect;
	/// <summary>
	/// Follows averageWingTuck only while the nose points below the horizon; otherwise its rate is
	/// zero and it holds its value.
	/// </summary>
	private float swoopBoostLerp;
	/// <summary>
	/// World-space positions rebuilt from the Aerodynamics offsets by UpdateDeflectionVectors
	/// before each use.
	/// </summary>
	private Vector3 MainWingDragPos;
	private Vector3 MainWingLiftPos;
	private Vector3 KeelDragPos;
	private Vector3 KeelDeflectionPos;
	private Vector3 AileronLeftDeflectionPos;
	private Vector3 AileronRightDeflectionPos;
	private Vector3 AirbrakeLeftDeflectionPos;
	private Vector3 AirbrakeRightDeflectionPos;
	[SerializeField]
	private Transform TrajectoryRing;
	[SerializeField]
	private Transform PlayerRing;
	[SerializeField]
	private Transform RollPointer;	
	public Material trailMaterial;
	[System.Serializable]
	public struct Engine{
		public bool hold;
		public bool ignition;
		public bool burn;
		public float fuel;
		public float maxFuel;
		/// <summary>
		/// Target value of SuperConductor's _scoreTime._timeSixteenth at which ignition becomes
		/// burn.
		/// </summary>
		public int nextBoost;
	}
	public Engine engine;
	
	//////////////////////
	///Various Tracking///
	////////////////////
	private bool _hitThisFrame = false;
	/// <summary>
	/// Moves toward 1 at one unit per second while resting contact is detected without burning, and
	/// toward 0 otherwise.
	/// </summary>
	public float timeInContact = 0;
	private float _bSideSurvivalTime;
	private int _ringScore;
	private int _stuntScore;
	public static bool NewGame = true;
	
	public int burnBonus;
	/// <summary>
	/// Captured in Update, so the collision callbacks see the velocity and position from before the
	/// physics response to the impact.
	/// </summary>
	private Vector3 oldVelocity = Vector3.zero;
	private Vector3 oldPosition = Vector3.zero;
	private float _gudSkrub;
	/// <summary>
	/// The branch tests use the stored value from before this set, not the incoming one. Example:
	/// stored 10, set to 10.5 while running with _bSideActive false, so _bSide turns on and the
	/// stored value is clamped to 10.
	/// </summary>
	public float gudSkrub {
		get {
			return _gudSkrub;
		}
		set {
			if(SuperConductor._superConductor){
				if(_gudSkrub >= 10 && !SuperConductor._bSideActive && EventManager.gamestage == EventManager.GameStage.running){
					SuperConductor._superConductor._bSide = true;
				}else{
					if(value > _gudSkrub && SuperConductor._bSideActive && EventManager.gamestage == EventManager.GameStage.running){
						SuperConductor._superConductor._bSide = true;
						SuperConductor._bSideActive = true;
					}else{
						// Resets happen only when the stored value is already zero or the stage is
						// not running. A raise after that still goes through the clamp below.
						if(_gudSkrub <= 0 || EventManager.gamestage != EventManager.GameStage.running){
							_gudSkrub = 0;
							SuperConductor._superConductor._bSide = false;
						}
					}
				}
			}
			// On an increase, the pulse starts at one tenth of the previous stored value. That
			// stored value may just have been reset to 0.
			if(value > _gudSkrub){
				_bSidePulse = _gudSkrub*0.1f;
			}
			_gudSkrub = Mathf.Clamp(value,0,10);
		}
	}
	/// <summary>
	/// Decays toward zero in Update.
	/// </summary>
	public float _bSidePulse = 0;
	/// <summary>
	/// Update sets this back to zero whenever it is non-zero.
	/// </summary>
	public Vector3 FloatingOriginOffset = Vector3.zero;
	
	/// <summary>
	/// Static handle set in Awake. If several instances exist, the last one awakened wins.
	/// </summary>
	public static Player player;
	
	/// <summary>
	/// The gudSkrub assignment goes through its setter, so it can already switch off
	/// SuperConductor's _bSide when a conductor exists.
	/// </summary>
	void Awake () {
		player = this;
		
		updateFlapColors = true;

		NewGame = true;
		
		flightoptions.leftAileron = true;
		flightoptions.rightAileron = true;
		flightoptions.leftAirbrake = true;
		flightoptions.rightAirbrake = true;
		gudSkrub = 0;
		
		fuelGaugeFade = 0f;
		magGaugeFade = 0f;
	}
	/// <summary>
	/// The OnBeat subscription lasts only while the component is enabled, so Tempo never calls into
	/// a disabled instance.
	/// </summary>
	private void OnEnable(){
		Tempo.onBeat += OnBeat;
	}
	private void OnDisable(){
		Tempo.onBeat -= OnBeat;
	}
	[SerializeField]
	private Gradient _boosterConeGradient;
	
	/// <summary>
	/// Handles impacts on the Obstacle layer only. Near-stationary contact (speed under 1 with low
	/// spin) counts as resting contact for timeInContact.
	/// </summary>
	void OnCollisionEnter (Collision col) {
		if(col.gameObject.layer==LayerMask.NameToLayer("Obstacle")){
			if(oldVelocity.magnitude<1){
				if(rigidbody.angularVelocity.magnitude<2){					
					_hitThisFrame = true;
				}
			}
			// A hit counts as head-on when the nose points almost straight into the surface (dot
			// below -0.8) and the velocity is not moving away from it. Other hits are scrapes,
			// which are counted only while the game stage is running.
			if(Vector3.Dot(transform.forward,col.contacts[0].normal)<-0.8f && Vector3.Dot(oldVelocity.normalized,col.contacts[0].normal)<0.1f){
				// Volume rises linearly from 0 at speed 10 to 1 at speed 40; a 25-unit impact
				// plays at 0.5.
				PaperStrike.volume = Mathf.InverseLerp(10,40,oldVelocity.magnitude);
				PaperStrike.pitch = VMath.Remap(10,40,0.5f,1.5f,oldVelocity.magnitude);
				PaperStrike.Play();
				
				PaperSpark.startSpeed = oldVelocity.magnitude;
				PaperSpark.Emit((int)VMath.Remap(10,40,5,30,oldVelocity.magnitude));
				
				StuntTracker.collision_headOn = true;
			}else{
				if(EventManager.gamestage == EventManager.GameStage.running) {
					StuntTracker.collision_scrape = true;
				}
			}
			ScrapeTrail.position = col.contacts[0].point;
			
			// Any obstacle contact cancels pending ignition and hold. A head-on hit during burn
			// also empties the fuel, and the next AfterBurner call then ends the burn.
			engine.ignition = false;
			if(engine.burn && StuntTracker.collision_headOn){
				engine.fuel = 0f;
			}
			engine.hold = false;
			lastCollisionPos = oldPosition;
			if(GravelBlaster){GravelBlaster.LookAt(transform.position+col.contacts[0].normal);}
			
			// Pillars are found by object name. slamDirection is the positive part of the dot
			// product between the contact normal and the body's forward axis times the sign of
			// slamForce. The push goes along the pillar's own forward axis.
			if(col.gameObject.name=="Pillar"){
				Pillar pillar = col.gameObject.GetComponent<Pillar>();
				float slamDirection = Mathf.Max(0f, Vector3.Dot(col.contacts[0].normal, (transform.forward * pillar.slamForce).normalized));
				rigidbody.AddForceAtPosition(slamDirection * pillar.transform.forward * pillar.slamForce,col.contacts[0].point,ForceMode.Impulse);
			}
		}
		
	}
	/// <summary>
	/// Repeats the contact logic for as long as contact lasts. It always marks a scrape while
	/// running, lifts the scrape trail 0.125 off the surface, and uses acceleration rather than
	/// impulse for the pillar push, since it runs every step.
	/// </summary>
	private void OnCollisionStay(Collision col){
		if(col.gameObject.layer==LayerMask.NameToLayer("Obstacle")){
			if(oldVelocity.magnitude<1){
				if(rigidbody.angularVelocity.magnitude<2){					
					_hitThisFrame = true;
				}
			}
			if(EventManager.gamestage == EventManager.GameStage.running) {
				StuntTracker.collision_scrape = true;
			}
			
			ScrapeTrail.position = col.contacts[0].point+col.contacts[0].normal*0.125f;
			
			engine.ignition = false;
			if(engine.burn && StuntTracker.collision_headOn){
				engine.fuel = 0f;
			}
			engine.hold = false;
			lastCollisionPos = oldPosition;
			if(GravelBlaster){GravelBlaster.LookAt(transform.position+col.contacts[0].normal);}
			
			if(col.gameObject.name=="Pillar"){
				Pillar pillar = col.gameObject.GetComponent<Pillar>();
				float slamDirection = Mathf.Max(0f, Vector3.Dot(col.contacts[0].normal, (transform.forward * pillar.slamForce).normalized));
				rigidbody.AddForceAtPosition(slamDirection * pillar.transform.forward * pillar.slamForce,col.contacts[0].point,ForceMode.Acceleration);
			}
		}
	}
	/// <summary>
	/// Gates are found by object name and handle the touch themselves.
	/// </summary>
	void OnTriggerEnter(Collider col){
		if(col.gameObject.name=="Gate"){
			Gate gate = col.gameObject.GetComponent<Gate>();
			gate.OnPlayerTouch(this);
		}
	}
	/// <summary>
	/// ScrapeTrail is unparented so it stays in world space at contact points instead of moving
	/// with the body.
	/// </summary>
	void Start () {
		if(ScrapeTrail){ScrapeTrail.parent = null;}
		StuntTracker.ResetScore();
		if(!NoPhysics){
			// A zero centre of mass and a unit inertia tensor make rotation respond equally on
			// every axis, so the custom torques act as intended.
			rigidbody.centerOfMass = Vector3.zero;
			rigidbody.inertiaTensor = Vector3.one;
			rigidbody.inertiaTensorRotation = Quaternion.identity;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

			// Initial launch impulse.
			rigidbody.AddForce(transform.forward * 15, ForceMode.Impulse);

			StartCoroutine(PlanePhysicsThread());
		}
		StartCoroutine(ControlSurfaceUpdate());
		// Ends at once unless AeroDesignMode is already set, and nothing here starts it again.
		StartCoroutine(AeroDesignEdit());
		if(audio){
			audio.clip = PaperRustle;
			audio.loop = true;
			audio.Play();
		}
	}
	
	/// <summary>
	/// Rest rotations are cached once. Each frame the wings are reset to them before rotating, so
	/// tuck angles never pile up. The left and right wings turn in opposite directions (±80 degrees
	/// at full tuck), and so do the airbrakes.
	/// </summary>
	IEnumerator ControlSurfaceUpdate () {
		Quaternion LeftWingRotation = Wing_Left.localRotation;
		Quaternion RightWingRotation = Wing_Right.localRotation;
		while(true) {
			yield return null;
			float leftAileronTilt = 90f * leftAileronPitch;
			float rightAileronTilt = 90f * rightAileronPitch;
			float leftAirbrakeTilt = 90f * leftAirbrakeActuation;
			float rightAirbrakeTilt = -90f * rightAirbrakeActuation;
			
			Wing_Left.localRotation = LeftWingRotation;
			Wing_Left.Rotate(Vector3.right,-80f * leftWingTuck,Space.Self);
			
			Wing_Right.localRotation = RightWingRotation;
			Wing_Right.Rotate(Vector3.right,80f * rightWingTuck,Space.Self);
			
			Aileron_Left.localRotation = Quaternion.Euler(new Vector3(leftAileronTilt,0f,0f));
			Aileron_Right.localRotation = Quaternion.Euler(new Vector3(rightAileronTilt,0f,0f));
			
			Airbrake_Left.localRotation = Quaternion.Euler(new Vector3(0f,leftAirbrakeTilt,0f));
			Airbrake_Right.localRotation = Quaternion.Euler(new Vector3(0f,rightAirbrakeTilt,0f));
			if(updateFlapColors){
				// Colour blends from base to max by the absolute deflection, so a full up or down
				// aileron both show the max colour.
				Aileron_Left.renderer.material.color = Color.Lerp(OptionColorBlind._isColorBlind?flapBaseColorCB:flapBaseColor,OptionColorBlind._isColorBlind?flapMaxColorCB:flapMaxColor,Mathf.Abs(leftAileronPitch));
				Aileron_Right.renderer.material.color = Color.Lerp(OptionColorBlind._isColorBlind?flapBaseColorCB:flapBaseColor,OptionColorBlind._isColorBlind?flapMaxColorCB:flapMaxColor,Mathf.Abs(rightAileronPitch));
				Airbrake_Left.renderer.material.color = Color.Lerp(OptionColorBlind._isColorBlind?flapBaseColorCB:flapBaseColor,OptionColorBlind._isColorBlind?flapMaxColorCB:flapMaxColor,Mathf.Abs(leftAirbrakeActuation));
				Airbrake_Right.renderer.material.color = Color.Lerp(OptionColorBlind._isColorBlind?flapBaseColorCB:flapBaseColor,OptionColorBlind._isColorBlind?flapMaxColorCB:flapMaxColor,Mathf.Abs(rightAirbrakeActuation));
			}
		}
	}
	/// <summary>
	/// While design mode is on, keeps EventManager.paused set every frame and draws the body's
	/// axes. Mode is checked once per loop, and after it turns off the coroutine ends.
	/// </summary>
	IEnumerator AeroDesignEdit () {
		while(aerodynamics.AeroDesignMode){
			yield return null;
			EventManager.paused = true;
			Debug.DrawRay(transform.position,transform.forward,Color.blue);
			Debug.DrawRay(transform.position,transform.up,Color.green);
			Debug.DrawRay(transform.position,transform.right,Color.red);
		}
	}
	
	/// <summary>
	/// Rebuilds the deflection points first, so gizmos follow edits to the offsets even outside
	/// play mode. Shape sizes scale with their strengths.
	/// </summary>
	void OnDrawGizmosSelected () {
		UpdateDeflectionVectors();
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(MainWingDragPos,transform.position);
		Gizmos.DrawWireCube(MainWingDragPos,new Vector3(1f,1f,0.01f)*0.01f*aerodynamics.Wing_Drag_Strength);
		
		Gizmos.DrawLine(transform.position,transform.position+transform.forward);
		Gizmos.DrawSphere(transform.position+transform.forward,(aerodynamics.Wing_Accel_Strength)*0.005f);
		
		Gizmos.DrawLine(MainWingLiftPos,transform.position);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(MainWingLiftPos,MainWingLiftPos+transform.up*(aerodynamics.Wing_Lift_Strength));
		Gizmos.DrawCube(MainWingLiftPos+transform.up*(aerodynamics.Wing_Lift_Strength),Vector3.one*aerodynamics.Wing_Lift_Strength*0.025f);

		Gizmos.color = Color.red;
		Gizmos.DrawLine(KeelDragPos,transform.position);
		Gizmos.DrawWireCube(KeelDragPos,new Vector3(0.01f,1f,1f)*0.25f*aerodynamics.Keel_Drag_Strength);

		Gizmos.DrawLine(KeelDeflectionPos,KeelDeflectionPos+(transform.right*(aerodynamics.Keel_Deflection_Strength)));

		Gizmos.color = Color.green;
		Gizmos.DrawLine(AileronLeftDeflectionPos,transform.position);
		Gizmos.DrawLine(AileronLeftDeflectionPos,AileronLeftDeflectionPos+(Aileron_Left.forward*aerodynamics.Aileron_Deflection_Strength));
		Gizmos.DrawLine(AileronRightDeflectionPos,transform.position);
		Gizmos.DrawLine(AileronRightDeflectionPos,AileronRightDeflectionPos+(Aileron_Right.forward*aerodynamics.Aileron_Deflection_Strength));
		
		Gizmos.color = Color.red;
		Gizmos.DrawLine(AirbrakeLeftDeflectionPos,transform.position);
		Gizmos.DrawLine(AirbrakeLeftDeflectionPos,AirbrakeLeftDeflectionPos+(Airbrake_Left.forward*aerodynamics.Airbrake_Deflection_Strength));
		Gizmos.DrawLine(AirbrakeRightDeflectionPos,transform.position);
		Gizmos.DrawLine(AirbrakeRightDeflectionPos,AirbrakeRightDeflectionPos+(Airbrake_Right.forward*aerodynamics.Airbrake_Deflection_Strength));
	}
	/// <summary>
	/// Each point is base position + right*x + up*y + forward*z, a local-to-world offset that
	/// ignores scale. Wing and keel points start from the body, aileron points from the aileron in
	/// body axes, and airbrake points from the airbrake in its own axes.
	/// </summary>
	void UpdateDeflectionVectors () {
		MainWingDragPos = transform.position+transform.right*aerodynamics.Wing_Drag_DragPoint.x+transform.up*aerodynamics.Wing_Drag_DragPoint.y+transform.forward*aerodynamics.Wing_Drag_DragPoint.z;
		MainWingLiftPos = transform.position+transform.right*aerodynamics.Wing_Lift_DragPoint.x+transform.up*aerodynamics.Wing_Lift_DragPoint.y+transform.forward*aerodynamics.Wing_Lift_DragPoint.z;
		KeelDragPos = transform.position+transform.right*aerodynamics.Keel_Drag_Position.x+transform.up*aerodynamics.Keel_Drag_Position.y+transform.forward*aerodynamics.Keel_Drag_Position.z;
		KeelDeflectionPos = transform.position+transform.right*aerodynamics.Keel_Deflection_DragPoint.x+transform.up*aerodynamics.Keel_Deflection_DragPoint.y+transform.forward*aerodynamics.Keel_Deflection_DragPoint.z;
		
		AileronLeftDeflectionPos = Aileron_Left.position+transform.right*aerodynamics.Aileron_Left_DragPoint.x+transform.up*aerodynamics.Aileron_Left_DragPoint.y+transform.forward*aerodynamics.Aileron_Left_DragPoint.z;
		AileronRightDeflectionPos = Aileron_Right.position+transform.right*aerodynamics.Aileron_Right_DragPoint.x+transform.up*aerodynamics.Aileron_Right_DragPoint.y+transform.forward*aerodynamics.Aileron_Right_DragPoint.z;
		
		AirbrakeLeftDeflectionPos = Airbrake_Left.position+Airbrake_Left.right*aerodynamics.Airbrake_Left_DragPoint.x+Airbrake_Left.up*aerodynamics.Airbrake_Left_DragPoint.y+Airbrake_Left.forward*aerodynamics.Airbrake_Left_DragPoint.z;
		AirbrakeRightDeflectionPos = Airbrake_Right.position+Airbrake_Right.right*aerodynamics.Airbrake_Right_DragPoint.x+Airbrake_Right.up*aerodynamics.Airbrake_Right_DragPoint.y+Airbrake_Right.forward*aerodynamics.Airbrake_Right_DragPoint.z;
	}
	/// <summary>
	/// Runs after each physics step, so the forces queued here act on the next simulation step.
	/// WakeUp stops the rigidbody sleeping while forces are computed from zero.
	/// </summary>
	IEnumerator PlanePhysicsThread () {
		if(ThrusterJet){ThrusterJet.renderer.enabled = false;}
		if(BoosterCone){BoosterCone.renderer.enabled = false;}
		Vector3 mainWingDragForce=Vector3.zero;
		Vector3 mainWingRedirectForce=Vector3.zero;
		Vector3 mainWingLiftForce=Vector3.zero;
		Vector3 tuckDeflectionDragForce = Vector3.zero;
		Vector3 tuckRedirectionForce = Vector3.zero;
		Vector3 SkidAlignTorqueForce=Vector3.zero;
		while(true){
			yield return new WaitForFixedUpdate();
			rigidbody.WakeUp();
			UpdateDeflectionVectors();
			
			///////////////////
			/// Collect Vectors ///
			////////////////////
			Vector3 airVelocity = Vector3.zero;
			// Only the velocity along the nose counts toward airSpeed.
			Vector3 forwardVelocity = Vector3.Project(rigidbody.velocity,transform.forward);
			float airSpeed = forwardVelocity.magnitude;
			// Points along the nearest surface normal. It is scaled by how squarely the underside
			// faces the surface and by distance: full at 1 unit or closer, zero at 5 or more, half
			// at 3.
			groundEffect = ProximityManager.collisionNormalVect.normalized*Mathf.Abs(Vector3.Dot(transform.up,-ProximityManager.collisionNormalVect.normalized))*Mathf.InverseLerp(5f,1f,ProximityManager.nearestPlane)*aerodynamics.Ground_Effect_Strength;
			// Always negative, since Lerp clamps to -1..-3 (-1 at distance 0, -3 at 1 or more). It
			// pulls toward the surface and is scaled by the distance travelled from the last
			// contact point.
			float collisionAttract = 15f*VMath.Remap(0f,0.1f,0f,1f,(lastCollisionPos-transform.position).magnitude)*Mathf.Lerp(-1f,-3f,ProximityManager.nearestPlane);
			// The pull limit grows with speed along the normal and with how far the normal points
			// downward, as under a ceiling.
			float attractLimit = 1f+Vector3.Project(rigidbody.velocity,ProximityManager.collisionNormalVect.normalized).magnitude+VMath.Remap(0f,1f,1f,4f,Vector3.Dot(ProximityManager.collisionNormalVect.normalized,Vector3.down));
			float attractForce = collisionAttract*VMath.Remap(-1f,-0.25f,1f,attractLimit,Vector3.Dot(rigidbody.velocity.normalized,ProximityManager.collisionNormalVect.normalized));
			// Zero unless averageAileron times the up-to-normal alignment passes 0.5, full at
			// 0.75. For example, averageAileron 0.7 with up along the normal gives 0.8.
			float aileronPullAway = Mathf.InverseLerp(0.5f,0.75f,averageAileron*Vector3.Dot(transform.up,ProximityManager.collisionNormalVect.normalized));
			////////////////////
			/// Ground Swoop ///
			////////////////////
			swoopBoostLerp = Mathf.MoveTowards(swoopBoostLerp,averageWingTuck,Time.deltaTime*VMath.Remap(0.5f,1f,0.25f,3f,averageWingTuck,1f,true)*Mathf.Max(Vector3.Dot(Vector3.down,transform.forward),0f));
			// groundEffect is scaled by a VMath.Remap over averageWingTuck 0.5..0.75. Its end
			// values are a speed-based push, which swoopBoostLerp times aileronPullAway can
			// multiply up to 15, and attractForce.
			Vector3 groundEffectForce = groundEffect*VMath.Remap(0.5f,0.75f,airSpeed*Mathf.Lerp(1f,15f,swoopBoostLerp*aileronPullAway),attractForce,averageWingTuck,1f,true);
			///////////////////////////
			/// Largest Wing Drag Force ///
			///////////////////////////
			airVelocity = rigidbody.GetPointVelocity(transform.position-transform.forward*0.5f);
			float mainWingDeflection = (Vector3.Dot(airVelocity.normalized,-Wing_Left_DragPoint.forward)+Vector3.Dot(airVelocity.normalized,-Wing_Right_DragPoint.forward))*0.5f;
			// Each side slides from the central drag point to that wing's own point as it tucks.
			// The two sides are then blended by tuck difference: equal tuck gives the midpoint,
			// and left 1 / right 0 gives the left wing's point alone.
			Vector3 dragPoint = Vector3.Lerp(Vector3.Lerp(MainWingDragPos,Wing_Left_DragPoint.position,leftWingTuck),Vector3.Lerp(MainWingDragPos,Wing_Right_DragPoint.position,rightWingTuck),Mathf.InverseLerp(-1f,1f,rightWingTuck-leftWingTuck));
			// Opposes air motion and is gone at full tuck. The last factor removes drag near the
			// ground: with AntiDrag 2 the range is 1..0.5, so a ground-effect magnitude of 0.5 or
			// less keeps full drag and 1 or more gives none.
			mainWingDragForce = Mathf.Lerp(1f,0f,averageWingTuck)*-airVelocity*Mathf.Abs(mainWingDeflection)*aerodynamics.Wing_Drag_Strength*Mathf.InverseLerp(1f,1f/aerodynamics.Ground_Effect_AntiDrag_Strength,groundEffect.magnitude);
			/////////////////////////////
			/// Largest Wing Redirect Force ///
			///////////////////////////////
			Vector3 liftPoint = Vector3.Lerp(Vector3.Lerp(MainWingLiftPos,Wing_Left_LiftPoint.position,leftWingTuck),Vector3.Lerp(MainWingLiftPos,Wing_Right_LiftPoint.position,rightWingTuck),Mathf.InverseLerp(-1f,1f,rightWingTuck-leftWingTuck));
			// Turns deflected air into push along the nose, scaled by how well the nose lines up
			// with travel. It reverses when moving tail-first.
			mainWingRedirectForce = (Mathf.Lerp(1f,0f,averageWingTuck)*transform.forward*Vector3.Dot(transform.forward,rigidbody.velocity.normalized)*Mathf.Abs(mainWingDeflection))*rigidbody.velocity.magnitude*aerodynamics.Wing_Accel_Strength;
			//////////////////////////
			/// Largest Wing Lift Force ///
			//////////////////////////
			Vector3 FrontWingVelocity = rigidbody.GetPointVelocity(transform.position+transform.forward*0.5f);
			// Positive when the front of the body moves downward through the air, which gives an
			// upward lift force.
			float FrontWingDeflection = Vector3.Dot(FrontWingVelocity.normalized,-transform.up);
			mainWingLiftForce = Mathf.Lerp(1f,0f,averageWingTuck)*FrontWingVelocity.magnitude*FrontWingDeflection*transform.up*aerodynamics.Wing_Lift_Strength;
			
			
			/////////////////////////
			/// Tail Drag Force Vector ///
			////////////////////////
			airVelocity = rigidbody.GetPointVelocity(transform.position-transform.forward*0.5f);
			float keelDeflection = Vector3.Dot(airVelocity.normalized,transform.right);
			Vector3 keelDragForce = Mathf.Lerp(1f,0f,averageWingTuck)*-airVelocity*Mathf.Abs(keelDeflection)*aerodynamics.Keel_Drag_Strength;
			// All forces use Acceleration mode and build up until the next simulation step, so
			// applying this one early does not change the result.
			if(keelDragForce.magnitude>0f){rigidbody.AddForceAtPosition(keelDragForce,KeelDragPos,ForceMode.Acceleration);}
			
			/////////////////////////////
			/// Tail Deflection Thrust Vec ///
			///////////////////////////////
			Vector3 keelDeflectionThrustForce = (Mathf.Lerp(1f,0f,averageWingTuck)*transform.forward*Vector3.Dot(transform.forward,rigidbody.velocity.normalized)*Mathf.Abs(keelDeflection))*rigidbody.velocity.magnitude*aerodynamics.Keel_Drag_Strength;
			/////////////////////////
			/// Tail Deflection Vector ///
			////////////////////////
			Vector3 FrontKeelVelocity = rigidbody.GetPointVelocity(transform.position+transform.forward*0.5f);
			float FrontKeelDeflection = Vector3.Dot(FrontKeelVelocity.normalized,-transform.right);
			// Side force from the keel's front sample, along the body's right axis.
			Vector3 KeelDeflectionForce = Mathf.Lerp(1f,0f,averageWingTuck)*FrontKeelVelocity.magnitude*FrontKeelDeflection*transform.right*aerodynamics.Keel_Deflection_Strength;
			
			///////////////////////////////
			/// Wing Aileron Deflection Vec ///
			/////////////////////////////
			Vector3 leftAileronVelocity = rigidbody.GetPointVelocity(Aileron_Left.position);
			Vector3 rightAileronVelocity = rigidbody.GetPointVelocity(Aileron_Right.position);
			// Deflection is the absolute pitch times how much the air meets the aileron's up face.
			float leftAileronDeflection = Mathf.Abs(leftAileronPitch)*Vector3.Dot(rigidbody.GetPointVelocity(Aileron_Left.position).normalized,Aileron_Left.up);
			float rightAileronDeflection = Mathf.Abs(rightAileronPitch)*Vector3.Dot(rigidbody.GetPointVelocity(Aileron_Right.position).normalized,Aileron_Right.up);
			// Each aileron gives a quarter-strength drag plus a push along its forward axis,
			// scaled by how well the nose lines up with travel.
			Vector3	leftAileronDeflectionForce = (-leftAileronVelocity*Mathf.Abs(leftAileronDeflection)*0.25f + Aileron_Left.forward*Mathf.Abs(leftAileronDeflection)*leftAileronVelocity.magnitude*Vector3.Dot(transform.forward,rigidbody.velocity.normalized))*aerodynamics.Aileron_Deflection_Strength;
			Vector3	rightAileronDeflectionForce = (-rightAileronVelocity*Mathf.Abs(rightAileronDeflection)*0.25f + Aileron_Right.forward*Mathf.Abs(rightAileronDeflection)*rightAileronVelocity.magnitude*Vector3.Dot(transform.forward,rigidbody.velocity.normalized))*aerodynamics.Aileron_Deflection_Strength;
			
			////////////////////////////////
			/// Wing Airbrake Deflection Vec ///
			//////////////////////////////
			Vector3	leftAirbrakeVelocity = rigidbody.GetPointVelocity(Airbrake_Left.position-Airbrake_Left.right);
			Vector3	rightAirbrakeVelocity = rigidbody.GetPointVelocity(Airbrake_Right.position+Airbrake_Right.right);
			float leftAirbrakeDeflection = leftAirbrakeActuation*Vector3.Dot(leftAirbrakeVelocity.normalized,-Airbrake_Left.right);
			float rightAirbrakeDeflection = rightAirbrakeActuation*Vector3.Dot(rightAirbrakeVelocity.normalized,Airbrake_Right.right);
			// The signed deflection sets the direction of the push along -forward; the drag term
			// uses its absolute value.
			Vector3	leftAirbrakeDeflectionForce = (-leftAirbrakeVelocity*Mathf.Abs(leftAirbrakeDeflection) + -Airbrake_Left.forward*leftAirbrakeDeflection*leftAirbrakeVelocity.magnitude)*aerodynamics.Airbrake_Deflection_Strength;
			Vector3	rightAirbrakeDeflectionForce = (-rightAirbrakeVelocity*Mathf.Abs(rightAirbrakeDeflection) + -Airbrake_Right.forward*rightAirbrakeDeflection*rightAirbrakeVelocity.magnitude)*aerodynamics.Airbrake_Deflection_Strength;
			
			//////////////////////////////
			/// Roll Autolevel Torque Vec ///
			////////////////////////////
			Vector3 RollAutoLevelTorqueForce = transform.forward*Vector3.Dot(Vector3.Slerp(transform.right,transform.up*(rightWingTuck-leftWingTuck),Mathf.InverseLerp(0f,1f,Mathf.Abs(rightWingTuck-leftWingTuck))),Vector3.down)*Mathf.InverseLerp(1f,0f,Mathf.Abs(Vector3.Dot(transform.forward,Vector3.down)))*aerodynamics.Autolevel_Torque_Strength*30f;
			//////////////////////////////
			/// Skid Alignment Torque Vec ///
			////////////////////////////
			if(ProximityManager.collisionNormalVect != Vector3.zero && ProximityManager.nearestPlane<1f && averageWingTuck > 0.75f){
				float stability = 0.3f;
				float speed = 2f;
				Vector3 idealSkidDirection = ProximityManager.collisionNormalVect.normalized;
				// Predicts the up axis 0.15 s ahead (stability/speed) by rotating it along the
				// angular velocity: at 2 rad/s that is about 17 degrees. It is flipped to the
				// normal's side so either face can align.
				Vector3 predictedUp = Quaternion.AngleAxis((rigidbody.angularVelocity.magnitude*Mathf.Rad2Deg) * stability/speed,rigidbody.angularVelocity) * transform.up * Mathf.Sign(Vector3.Dot(transform.up,ProximityManager.collisionNormalVect.normalized));
				Vector3 torqueVector = Vector3.Cross(predictedUp,idealSkidDirection);
				// The torque fades as the body moves away from the surface: SmoothStep gives 1 for
				// a velocity along or into the surface and 0 when moving straight out.
				SkidAlignTorqueForce = torqueVector*VMath.Remap(1f,0f,0f,speed*speed,ProximityManager.nearestPlane)*VMath.Remap(0.75f,1f,0f,100f,averageWingTuck)*Mathf.SmoothStep(1f,0f,Vector3.Dot(rigidbody.velocity.normalized,ProximityManager.collisionNormalVect.normalized));
					// The second term yaws the nose toward the velocity flattened onto the
					// surface. Projecting onto up keeps it a pure yaw, and it weakens as the
					// aileron sum rises toward 1.
					idealSkidDirection = Vector3.ProjectOnPlane(rigidbody.velocity,ProximityManager.collisionNormalVect.normalized).normalized;
					predictedUp = Quaternion.AngleAxis((rigidbody.angularVelocity.magnitude*Mathf.Rad2Deg) * stability/speed,rigidbody.angularVelocity)*transform.forward;
					torqueVector = Vector3.Cross(predictedUp,idealSkidDirection);
					torqueVector = Vector3.Project(torqueVector,transform.up);
					SkidAlignTorqueForce += torqueVector*VMath.Remap(1f,0f,0f,speed*speed,ProximityManager.nearestPlane)*VMath.Remap(0f,15f,0f,1.5f,rigidbody.velocity.magnitude)*VMath.Remap(0.75f,1f,0f,100f,averageWingTuck)*Mathf.InverseLerp(1f,0f,leftAileronPitch+rightAileronPitch)*Mathf.SmoothStep(1f,0f,Vector3.Dot(rigidbody.velocity.normalized,ProximityManager.collisionNormalVect.normalized));
			}else{
				SkidAlignTorqueForce = Vector3.zero;
			}		
			
			/////////////////////
			/// Physics Actions ///
			//////////////////// 
			
			rigidbody.centerOfMass = engine.burn?Vector3.zero:Vector3.Lerp(Vector3.zero,Vector3.forward*0.125f,averageWingTuck*Mathf.InverseLerp(1f,0f,groundEffectForce.magnitude));
			
			if(!engine.burn && StuntTracker.collision_scrape == false)
			{
				// Extra downward pull only when the nose points down and tuck is above 0.75. Nose
				// straight down at full tuck adds 20; nose up adds none, since Lerp clamps.
				_gravityBoost = Mathf.Lerp(0f,1f,Vector3.Dot(Vector3.down,transform.forward)*Mathf.InverseLerp(0.75f,1f,averageWingTuck));
				rigidbody.AddForce(Vector3.down*_gravityBoost*20f,ForceMode.Acceleration);
			}
			
			// Swoop thrust needs tuck under 0.75 (full at 0.5 or less) plus aileron pull-away and
			// built-up swoopBoostLerp.
			Vector3 groundSwoopForwardThrust = Mathf.InverseLerp(0.75f,0.5f,averageWingTuck)*aileronPullAway*groundEffectForce.magnitude*transform.forward*Mathf.Lerp(0f,1f,swoopBoostLerp);
			rigidbody.AddForce(groundSwoopForwardThrust,ForceMode.Acceleration);
			
			////////////////////
			/// Ground Flap Drag ///
			//////////////////// 
			if(rigidbody.velocity.magnitude>=(StuntTracker.collision_scrape?0:20)||engine.burn){
				float deflectionDot = Mathf.Pow(1f-Mathf.Max(0f,Vector3.Dot(transform.forward,rigidbody.velocity.normalized)),1f)*Mathf.InverseLerp((StuntTracker.collision_scrape?0:20),30f,rigidbody.velocity.magnitude);
				// Momentum lost to this drag is returned along the nose. Example: speed 25 while
				// not scraping, velocity 60 degrees off the nose, full tuck gives deflectionDot
				// 0.25 and a force magnitude of 156.25 in both terms.
				tuckDeflectionDragForce = -rigidbody.velocity * deflectionDot*averageWingTuck*25f;
				tuckRedirectionForce = transform.forward*tuckDeflectionDragForce.magnitude;
			}else{
				tuckDeflectionDragForce = Vector3.zero;
				tuckRedirectionForce = Vector3.zero;
			}
			
			// The magnitude checks skip zero forces.
			if(mainWingDragForce.magnitude>0f){rigidbody.AddForceAtPosition(mainWingDragForce,dragPoint,ForceMode.Acceleration);}
			if(mainWingRedirectForce.magnitude>0f){rigidbody.AddForce(mainWingRedirectForce,ForceMode.Acceleration);}
			if(mainWingLiftForce.magnitude>0f){rigidbody.AddForceAtPosition(mainWingLiftForce,liftPoint,ForceMode.Acceleration);}
			
			if(groundEffectForce.magnitude>0f){ rigidbody.AddForce(groundEffectForce,ForceMode.Acceleration); }
			if(keelDeflectionThrustForce.magnitude>0f){rigidbody.AddForce(keelDeflectionThrustForce,ForceMode.Acceleration);}
			if(KeelDeflectionForce.magnitude>0f){rigidbody.AddForceAtPosition(KeelDeflectionForce,KeelDeflectionPos,ForceMode.Acceleration);}
			if(leftAileronDeflectionForce.magnitude>0f){rigidbody.AddForceAtPosition(leftAileronDeflectionForce,AileronLeftDeflectionPos,ForceMode.Acceleration);}
			if(rightAileronDeflectionForce.magnitude>0f){rigidbody.AddForceAtPosition(rightAileronDeflectionForce,AileronRightDeflectionPos,ForceMode.Acceleration);}
			if(leftAirbrakeDeflectionForce.magnitude>0f){rigidbody.AddForceAtPosition(leftAirbrakeDeflectionForce,Airbrake_Left.position-transform.right,ForceMode.Acceleration);}
			if(rightAirbrakeDeflectionForce.magnitude>0f){rigidbody.AddForceAtPosition(rightAirbrakeDeflectionForce,Airbrake_Right.position+transform.right,ForceMode.Acceleration);}
			
			if(RollAutoLevelTorqueForce.magnitude>0f){rigidbody.AddTorque(RollAutoLevelTorqueForce,ForceMode.Acceleration);}
			if(SkidAlignTorqueForce.magnitude>0f){rigidbody.AddTorque(SkidAlignTorqueForce,ForceMode.Acceleration);}
			
			if(tuckDeflectionDragForce.magnitude>0f){rigidbody.AddForce(tuckDeflectionDragForce,ForceMode.Acceleration);}
			if(tuckRedirectionForce.magnitude>0f){rigidbody.AddForce(tuckRedirectionForce,ForceMode.Acceleration);}
			
			// Base drag runs from 1 untucked to 0.1 tucked and blends toward 3 as travel turns
			// sideways. The whole value is scaled by speed times Overall_Drag_Strength, clamped at
			// 1.
			rigidbody.drag = Mathf.Lerp(VMath.Remap(1f,0f,0.1f,1f,averageWingTuck),3f,Mathf.InverseLerp(1f,0f,Mathf.Abs(Vector3.Dot(rigidbody.velocity.normalized,transform.forward))))*Mathf.Lerp(0f,1f,rigidbody.velocity.magnitude*aerodynamics.Overall_Drag_Strength);
			// Angular drag rises when sliding off-nose, at speed, and when spinning fast. During
			// burn it is multiplied up to 5 by tuck.
			rigidbody.angularDrag = VMath.Remap(1f,0f,1f,4f,Vector3.Dot(rigidbody.velocity.normalized,transform.forward))*VMath.Remap(0f,30f,1f,5f,rigidbody.velocity.magnitude)*VMath.Remap(0f,rigidbody.maxAngularVelocity,1f,25f,rigidbody.angularVelocity.magnitude,0.5f)*(engine.burn?Mathf.SmoothStep(1f,5f,averageWingTuck):1f)*aerodynamics.Overall_Angular_Drag_Strength;
			
			// Boost logic runs once per physics step, after this step's forces are queued.
			AfterBurner();
			
			if(rigidbody.velocity.magnitude<15f){
				Contrail_Left.emissionRate = Contrail_Right.emissionRate = 0f;
			}else{
				// Trail alpha rises from 0.025 at speed 15 to 1 at speed 40.
				Color trailColor = OptionColorBlind._isColorBlind?new Color(0f,0.25f,1f,Mathf.Lerp(0.025f,1f,Mathf.InverseLerp(15f,40f,rigidbody.velocity.magnitude))):new Color(0f,1f,0.25f,Mathf.Lerp(0.025f,1f,Mathf.InverseLerp(15f,40f,rigidbody.velocity.magnitude)));
				Contrail_Left.startColor = Contrail_Right.startColor = trailColor;
				Contrail_Left.emissionRate = Contrail_Right.emissionRate = 60f;
			}
			
			///SHOCK CONE///
			float shockSpeed = Mathf.Pow(Mathf.InverseLerp(30f,50f,Vector3.Dot(rigidbody.velocity.normalized,transform.forward)*rigidbody.velocity.magnitude),2f);
			if(ShockCone){
				ShockCone.renderer.material.SetColor("_Color",Color.Lerp(Color.clear,ShockConeColor,shockSpeed));
				ShockCone.Rotate(Vector3.forward,UnityEngine.Random.Range(0,360),Space.Self);
				ShockCone.localScale = Vector3.one*UnityEngine.Random.Range(0.95f,1.05f)*Mathf.Lerp(0.75f,1.25f,shockSpeed);
			}
			// While scraping in the running stage, the gravel loop replaces the rustle. Its volume
			// runs 0..1 over speeds 5..25.
			if(StuntTracker.collision_scrape && EventManager.gamestage == EventManager.GameStage.running) {
				if(audio.clip!=GravelRustle){
					audio.clip = GravelRustle;
					audio.Play();
					audio.loop = true;
				}
				_gravelSound = Mathf.InverseLerp(5f,25f,rigidbody.velocity.magnitude);
				audio.volume = _gravelSound;
				if(GravelBlaster){
					GravelBlaster.particleSystem.emissionRate = Mathf.Lerp(0f,100f,Mathf.InverseLerp(5f,15f,rigidbody.velocity.magnitude));
					GravelBlaster.particleSystem.startSpeed = rigidbody.velocity.magnitude*0.25f;
				}
			}else{
				if(!NoPhysics){
					if(audio.clip==GravelRustle){
						// Fades at 2 per second. The clip switches back to the paper rustle only
						// when the volume reaches exactly zero.
						_gravelSound = Mathf.MoveTowards(_gravelSound,0,Time.deltaTime * 2);
						audio.volume = _gravelSound;
						if(audio.volume == 0) {
							audio.clip = PaperRustle;
							audio.Play();
							audio.loop = true;
						}
					}
					if(GravelBlaster){
						GravelBlaster.particleSystem.emissionRate = 0f;
					}
				}
			}
			// _hitThisFrame is cleared after use, so it reflects only resting contacts since the
			// last physics step.
			timeInContact = Mathf.MoveTowards(timeInContact,(_hitThisFrame && !engine.burn)?1f:0f ,Time.deltaTime);
			_hitThisFrame = false;
			
			groundEffect = Vector3.zero;
		}
	}
	/// <summary>
	/// Input runs first. With ignition pending and fuel left, both full airbrakes move the boost to
	/// hold. From hold, both airbrake2 inputs schedule ignition for the next beat. The state chain
	/// below then acts on the result in the same call.
	/// </summary>
	void AfterBurner () {
		if(!ThrusterJet){return;}
		if(!BoosterCone){return;}
		if(engine.ignition && engine.fuel > 0f && InputHandler.inputhandler.playercontrolstate.leftAirbrake==1f && InputHandler.inputhandler.playercontrolstate.rightAirbrake==1f){
			engine.ignition = false;
			engine.hold = true;
			BoosterCone.renderer.enabled = false;
		}else if(engine.hold && InputHandler.inputhandler.playercontrolstate.leftAirbrake2==1f && InputHandler.inputhandler.playercontrolstate.rightAirbrake2==1f){
			engine.nextBoost = SuperConductor._superConductor._scoreTime.GetNextBeat();
			engine.hold = false;
			engine.ignition=true;
		}
		// An idle engine with fuel, clear of surfaces, arms itself for the next bar. If that bar
		// is 8 or fewer _timeSixteenth units away, it moves 8 later (now 100, bar 104, target
		// 112), which leaves room for the full countdown.
		if(!engine.hold && !engine.ignition && !engine.burn && engine.fuel > 0f && ProximityManager.minimumProximity > 1f/4f){
			engine.nextBoost = SuperConductor._superConductor._scoreTime.GetNextBar();
			if(engine.nextBoost <= SuperConductor._superConductor._scoreTime._timeSixteenth+8){
				engine.nextBoost = SuperConductor._superConductor._scoreTime.GetNextBar()+8;
			}
			engine.ignition=true;
		}else if(engine.burn){
			
			ThrusterJet.Rotate(Vector3.forward,UnityEngine.Random.Range(-30,60));
			
			float thrusterSize = Mathf.Lerp(0.5f,1f,engine.fuel/engine.maxFuel);
			float boosterSize = engine.fuel/engine.maxFuel;
			
			ThrusterJet.localScale = Vector3.one*UnityEngine.Random.Range(0.75f,1f)*thrusterSize;
			BoosterCone.localScale = Vector3.Lerp(new Vector3(1f,1f,0.25f),new Vector3(0.25f,0.25f,2f),boosterSize)*UnityEngine.Random.Range(boosterSize,1f)*Mathf.Lerp(0.1f,0.25f,Mathf.Pow(thrusterSize,0.5f));
			BoosterCone.Rotate(Vector3.forward,UnityEngine.Random.Range(-30,60));
			BoosterCone.renderer.material.SetColor("_Color",_boosterConeGradient.Evaluate(boosterSize));
			
			ChaseCamera.chasecamera.rumbleQueue += thrusterSize*0.5f;
			ChaseCamera.chasecamera.vibrationQueue += thrusterSize*0.5f;
			
			// Thrust is 25..35, with fuel clamped to 0..1 by Lerp, and is doubled at full tuck by
			// SmoothStep.
			rigidbody.AddForce(transform.forward*Mathf.Lerp(25f,35f,engine.fuel)*Mathf.SmoothStep(1f,2f,averageWingTuck),ForceMode.Acceleration);
			if(engine.fuel > 0f){
				// During burn, fuel drains one unit per second of delta time. When it runs out,
				// bonuses reset, burn ends and the effects hide.
				engine.fuel = Mathf.MoveTowards(engine.fuel,0f,Time.deltaTime);
			}else{
				burnBonus = 0;
				StuntTracker.ach_BurnBullsEyes = 0;
				StuntTracker.ach_SlideTwentyFive = 0;
				engine.burn = false;
				ScoreHUD.displayRingScore = ScoreHUD.displayRingScore;
				ThrusterJet.renderer.enabled = false;
				BoosterCone.renderer.enabled = false;
				ThrusterJet.audio.time = 2f;
			}
		}else if(engine.hold){
			if(engine.fuel > 0f){
				// Hold drains 20% of maxFuel per second, so a full tank empties in 5 s and hold
				// then ends.
				engine.fuel = Mathf.MoveTowards(engine.fuel,0f,Time.deltaTime*(engine.maxFuel*0.2f));
			}else{
				engine.hold = false;
			}
			engine.ignition=false;
		}else if(engine.ignition){
			// A countdown in _timeSixteenth units. At zero or below, burn starts; within 8 the
			// wind-up plays.
			float diff = engine.nextBoost - SuperConductor._superConductor._scoreTime._timeSixteenth;
			if(diff <= 0){
				engine.ignition=false;
				engine.burn = true;
				BoosterCone.renderer.enabled = true;
				ThrusterJet.renderer.enabled = true;
				ThrusterJet.audio.time = 0f;
				ThrusterJet.audio.Play();
				BoosterCone.audio.Stop();
			}else if(diff <= 8){
				//activate burn fan
				if(!BoosterCone.audio.isPlaying && diff <= 8){
					BoosterCone.audio.time = 0f;
					BoosterCone.audio.Play();
				}
				// ratio goes from 1 to 0 as the countdown ends. The cone fades from clear to
				// white, and the added rumble shrinks.
				float ratio = Mathf.InverseLerp(0f,8f,diff);
				BoosterCone.renderer.enabled = true;
				BoosterCone.localScale = new Vector3(1f,1f,ratio)*(UnityEngine.Random.Range(0.75f,1f))*Mathf.Lerp(0.1f,0.25f,Mathf.Pow(ratio,0.5f));
				BoosterCone.Rotate(Vector3.forward,UnityEngine.Random.Range(-30,60));
				BoosterCone.renderer.material.SetColor("_Color",Color.Lerp(Color.white,Color.clear,ratio));
				ChaseCamera.chasecamera.rumbleQueue+=ratio*0.1f;
				ChaseCamera.chasecamera.vibrationQueue+=ratio*0.1f;
			}
		}else{
			BoosterCone.renderer.enabled = false;
		}
	}
	void Update () {
		// Exponential decay alone never reaches zero; the added linear step makes the pulse reach
		// zero exactly.
		_bSidePulse = Mathf.Lerp(_bSidePulse,0f,Time.deltaTime*2f);
		_bSidePulse = Mathf.MoveTowards(_bSidePulse,0,Time.deltaTime*0.1f);

		if(!NoPhysics){
			// The shell and ring are 1.1 scale untucked and 1.0 fully tucked.
			PlayerRing.localScale = SubShell.localScale = Vector3.one*Mathf.Lerp(1.1f,1f,averageWingTuck);
			SubShell.renderer.material.SetFloat("_HighlightThresholdMax",Mathf.Lerp(1f,3f,averageWingTuck));
			SubShell.renderer.material.SetFloat("_HighlightPower",Mathf.Lerp(3f,6f, averageWingTuck));

			if(FuelGauge){
				// The gauge fades in at 3 per second while fuel remains and out at 1 per second.
				// Colour is a yellow/magenta flicker in burn, white during ignition, green when
				// idle and red when empty.
				fuelGaugeFade = Mathf.MoveTowards(fuelGaugeFade,engine.fuel>0?1:0,Time.unscaledDeltaTime*(engine.fuel>0?3:1));
				FuelGauge.renderer.material.SetColor("_Color",engine.fuel>0?Color.Lerp(Color.clear,(engine.burn?Color.Lerp(Color.yellow,Color.magenta,Mathf.InverseLerp(-1,1,Mathf.Sin(Time.unscaledTime*90f))):(engine.ignition?Color.white:Color.green)),fuelGaugeFade):Color.Lerp(Color.clear,Color.red,fuelGaugeFade));
				FuelGauge.renderer.material.SetFloat("_DialValue",Mathf.InverseLerp(0f,engine.maxFuel,engine.fuel));
				FuelGauge.rotation = Quaternion.LookRotation(transform.forward,Camera.main.transform.up);

				const float GLOW_FADE_END_SPEED = 10;
				const float GLOW_FADE_START_SPEED = 20;

				// Start and end are swapped, so the glow is full at speed 10 or less and gone at
				// 20 or more; speed 15 gives 0.5.
				float glow = Mathf.InverseLerp(GLOW_FADE_START_SPEED, GLOW_FADE_END_SPEED, rigidbody.velocity.magnitude);
				float flicker = VMath.Remap(-1, 1, 0.5f, 1, Mathf.Sin(Time.realtimeSinceStartup * 15), 1);
				Color color = new Color(flicker, Mathf.Pow(flicker, 5), Mathf.Pow(flicker, 10), glow);
				FuelGauge.renderer.material.SetColor("_OverlayTint",color);
				if(rigidbody.velocity.magnitude<5){
					FuelGauge.renderer.material.SetFloat("_DialValue",Mathf.InverseLerp(0f,engine.maxFuel,engine.fuel));
				}
				FuelGauge.renderer.material.SetFloat("_LowSegmentValue",Mathf.InverseLerp(0.75f,1f,averageWingTuck));
				// The low-segment tint shows once tuck reaches 0.75.
				magGaugeFade = Mathf.MoveTowards(magGaugeFade,averageWingTuck>=0.75f?1:0,Time.unscaledDeltaTime*(averageWingTuck>=0.75f?3:1));
				Color magColor = new Color(1f,1f,1f,magGaugeFade);
				FuelGauge.renderer.material.SetColor("_LowSegmentTint",magColor);
			}
		}
		if(rigidbody){
			// LookRotation cannot take a zero vector, so a body at rest uses its own rotation.
			TrajectoryRing.rotation = rigidbody.velocity == Vector3.zero?transform.rotation: Quaternion.LookRotation(rigidbody.velocity,Vector3.up);
			//Trajectory Fan UP vector workaround to avoid "gimbal lock"
			Vector3 upRollProjection = Vector3.ProjectOnPlane(TrajectoryRing.InverseTransformVector(transform.up),-Vector3.forward).normalized;
			float upRollAngle = (-Mathf.Atan2(upRollProjection.x,upRollProjection.y));
			TrajectoryRing.renderer.material.SetFloat("_SubTilt",upRollAngle);
			// 1 when travelling straight down, -1 straight up.
			TrajectoryRing.renderer.material.SetFloat("_DialSpread",Vector3.Dot(TrajectoryRing.forward,Vector3.down));
		}
		if(!NoPhysics){
			// Velocity change since the last Update, fully weighted when it is sideways or
			// backward and not at all when it lies along the nose (Lerp clamps).
			float jolt = (rigidbody.velocity-oldVelocity).magnitude*Mathf.Lerp(1f,0f,Vector3.Dot((rigidbody.velocity-oldVelocity).normalized,transform.forward));
			
			if(FloatingOriginOffset != Vector3.zero){
				//Floating Origin
				FloatingOriginOffset = Vector3.zero;
			}
			
			// Stored after jolt uses it and read by the collision callbacks before the next
			// Update.
			oldVelocity = rigidbody.velocity;
			oldPosition = transform.position;
			
			if(audio.clip == PaperRustle ){
				audio.pitch = Time.timeScale*Mathf.Lerp(1f,5f,Mathf.InverseLerp(5f,40f,rigidbody.velocity.magnitude));
				// Cubic volume curve. Speed 40 with no jolt gives 0.75 before the cube, about 0.42
				// after.
				audio.volume = Mathf.Pow(Mathf.Lerp(0f,1f,(rigidbody.velocity.magnitude*1.5f+jolt*20f)*0.0125f),3f);
			}else{
				audio.pitch = Time.timeScale*Mathf.Lerp(0.5f,3f,Mathf.InverseLerp(5f,15f,rigidbody.velocity.magnitude));
			}
			ThrusterJet.audio.pitch = Time.timeScale;
			BoosterCone.audio.pitch = Time.timeScale;

			// While burning and not resting in contact, time slows from 1 toward 0.25 as
			// collisionProximity rises. Otherwise it returns to 1 on unscaled time, taking about 3
			// s from 0.
			if(ProximityManager.proximitymanager && engine.burn && timeInContact<0.25f){
				EventManager.playerTimeScale = Mathf.SmoothStep(1f,0.25f,ProximityManager.proximitymanager.collisionProximity);
			}else{
				EventManager.playerTimeScale = Mathf.MoveTowards(EventManager.playerTimeScale,1f,Time.unscaledDeltaTime*0.333f);
			}
		}
	}
	void OnBeat(){
		// A forward impulse only on beat index 0.
		if(Tempo.timing.beat == 0) {
			rigidbody.AddForce(transform.forward * 25, ForceMode.Impulse);
		}
	}
}
