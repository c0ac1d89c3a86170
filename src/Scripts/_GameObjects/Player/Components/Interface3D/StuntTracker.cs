/*
 * Detects stunts and risky flying from the player's rigidbody, orientation and proximity readings,
 * and turns them into stunt score, sounds and on-screen chain messages. Awake builds a table of
 * Statistic entries indexed by StuntType, and Start launches TrackStunts. TrackStunts starts one
 * coroutine per distinct tracker; each tracker accumulates fractional progress and calls
 * AddStuntScore when a unit completes. AddStuntScore marks that entry activelyTracked, and
 * TrackStunts reacts by switching the current stunt, keeping the chain alive and paying a chain
 * bonus when the chain breaks. zeroInactiveTrackers and the static collision flags are shared
 * between the coroutines.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Awake fetches _objectPool with GetComponent, so this attribute keeps that lookup from returning
/// null.
/// </summary>
[
RequireComponent(typeof(ObjectPool))
]
public class StuntTracker : MonoBehaviour
{
	/// <summary>
	/// Singleton assigned in Awake; the static ResetScore reaches instance fields through it and
	/// skips them when it is null.
	/// </summary>
	public static StuntTracker stuntTracker = null;
	public static ObjectPool _objectPool;
	#region FlyingMsg enum
	/// <summary>
	/// The value is cast to int and passed to FlyingMessage.Show as an index.
	/// </summary>
	public enum FlyingMsg
	{
		gouranga
	};
	#endregion
	#region StuntType enum
	/// <summary>
	/// The values index _statistics directly, and InitializeStatistics casts the loop index back to
	/// StuntType, so they must stay contiguous from zero. The none entry serves both as "no current
	/// stunt" and as the chain-summary entry.
	/// </summary>
	public enum StuntType
	{
		none,
		LeftRoll,
		RightRoll,
		FrontFlip,
		BackFlip,
		LeftBarrelRoll,
		RightBarrelRoll,
		FrontLeftBarrelRoll,
		FrontRightBarrelRoll,
		Speed,
		Inversion,
		Slide,
		FirstContact,
		NearMiss,
		TightSqueeze,
		BullsEye,
		BoostedBullsEye,
	};
	#endregion
	#region TrackingThread delegate
	/// <summary>
	/// A factory for a tracker coroutine; TrackStunts calls it once per table entry and hands the
	/// result to StartCoroutine.
	/// </summary>
	public delegate IEnumerator TrackingThread();
	#endregion
	#region Statistic struct
	/// <summary>
	/// One row per StuntType. It holds static display data (names, pointValue) and the live state
	/// that the trackers and TrackStunts read and write each frame.
	/// </summary>
	[Serializable]
	public struct Statistic
	{
		public StuntType stuntType;
		public string name;
		public string elementName;
		public string elementSymbol;
		/// <summary>
		/// The number of completions of this stunt in the current streak; it is zeroed whenever
		/// activelyTracked goes from true to false.
		/// </summary>
		public int score;
		/// <summary>
		/// The shown value, usually the completed count plus the fractional progress toward the
		/// next completion. TrackStunts compares it frame to frame to drive the chain timer.
		/// </summary>
		public float displayScore;
		public bool inProgress;
		private bool _activelyTracked;
		public int pointValue;
		public TrackingThread trackingThread;
		/// <summary>
		/// Dropping from true to false wipes score, so deactivating a stunt ends its streak.
		/// Setting the same value is a no-op, so repeated false writes cost nothing.
		/// </summary>
		public bool activelyTracked
		{
			get { return _activelyTracked;	}
			set	
			{
				if (_activelyTracked == value) return;
				if (!value) score = 0;
				_activelyTracked = value;
			}
		}
	};
	#endregion

	/// <summary>
	/// Set by collision handlers outside this file. RiskTracker consumes collision_scrape, and the
	/// chain-break check and resets clear both flags.
	/// </summary>
	public	static bool			collision_headOn;
	public	static bool			collision_scrape;
	/// <summary>
	/// A request for trackers to discard partial progress on stunts that are not active.
	/// TrackStunts zeroes the scores of inactive entries and then clears the flag.
	/// </summary>
	private	bool				zeroInactiveTrackers;
	/// <summary>
	/// Completed stunts in the current chain. It feeds the chain bonus and the award pitch, and
	/// TrackStunts resets it when a chain breaks.
	/// </summary>
	public	static int			stuntsPulled;
	/// <summary>
	/// Accumulated proximity-times-speed risk for the current chain, paid out in the chain bonus.
	/// </summary>
	public	float					dangerPay;

	public	static int 			ach_BurnBullsEyes;
	public	static int 			ach_InvertTen;
	public	static int 			ach_SlideTwentyFive;
	public	static int 			ach_BakersDozen;
	
	[SerializeField]			AudioClip				_aclip_stuntPulled;
	[SerializeField]			AudioClip				_aclip_stuntSlide;
	[SerializeField]			AudioClip				_aclip_stuntChainFail;
	[SerializeField]			FlyingMessage			_flyingMessage;
	
	/// <summary>
	/// Filled in InitializeStatistics with one entry per StuntType, including none.
	/// </summary>
	public	Statistic[]			_statistics;
	/// <summary>
	/// Static guards so that each tracker coroutine runs only once even though several table
	/// entries share the same delegate.
	/// </summary>
	private	static bool			_rollTracker;
	private	static bool			_flipTracker;
	private	static bool			_barrelTracker;
	private	static bool			_riskTracker;
	private	static bool			_inversionTracker;
		/// <summary>
		/// Counts switches between stunt types within a chain. It adds directly to the chain bonus.
		/// </summary>
		public	int								transitionCount;
		/// <summary>
		/// The chain's remaining life, kept between 0 and 3. GUIShade.maxMessageChain is its
		/// ceiling.
		/// </summary>
		public	float							stuntChainLife;
	/// <summary>
	/// While true, the trackers and TrackStunts keep looping. TrackStunts sets it before starting
	/// the trackers.
	/// </summary>
	public	static bool			_trackStunts;

	public void ShowFlyingMessage(FlyingMsg flyingMsg)
	{
		// Shows the message whose index matches the enum value.
		_flyingMessage.Show((int)flyingMsg);
	}

	/// <summary>
	/// Rebuilds the whole table. Entries not listed below keep a null tracker, zero points and an
	/// empty name, which is what none relies on.
	/// </summary>
	private  void InitializeStatistics()
	{
		// Sizes the table by the number of StuntType values, so each enum value has a slot; here
		// that is 17 including none.
		_statistics								= new Statistic[Enum.GetValues(typeof(StuntType)).Length];

		for (int i = 0; i < _statistics.Length; i++)
		{
			_statistics[i].stuntType			= (StuntType)i;
			_statistics[i].name					= String.Empty;
			_statistics[i].trackingThread		= null;
			// On a fresh struct the flag is already false, so the setter returns early and score
			// stays at its default of 0.
			_statistics[i].activelyTracked		= false;
			_statistics[i].pointValue			= 0;
		}
		
		// Several entries share one tracker method. TrackStunts starts it once per entry, and the
		// static guard stops the duplicate starts.
		_statistics[(int)StuntType.LeftRoll].trackingThread					= new TrackingThread(RollTracker);
		_statistics[(int)StuntType.RightRoll].trackingThread				= new TrackingThread(RollTracker);
		
		_statistics[(int)StuntType.LeftBarrelRoll].trackingThread			= new TrackingThread(BarrelTracker);
		_statistics[(int)StuntType.RightBarrelRoll].trackingThread			= new TrackingThread(BarrelTracker);
		_statistics[(int)StuntType.FrontLeftBarrelRoll].trackingThread		= new TrackingThread(BarrelTracker);
		_statistics[(int)StuntType.FrontRightBarrelRoll].trackingThread		= new TrackingThread(BarrelTracker);
		
		_statistics[(int)StuntType.FrontFlip].trackingThread				= new TrackingThread(FlipTracker);
		_statistics[(int)StuntType.BackFlip].trackingThread					= new TrackingThread(FlipTracker);
		
		_statistics[(int)StuntType.Speed].trackingThread					= new TrackingThread(RiskTracker);
		_statistics[(int)StuntType.Slide].trackingThread					= new TrackingThread(RiskTracker);
		_statistics[(int)StuntType.FirstContact].trackingThread				= new TrackingThread(RiskTracker);
		_statistics[(int)StuntType.NearMiss].trackingThread					= new TrackingThread(RiskTracker);
		_statistics[(int)StuntType.TightSqueeze].trackingThread				= new TrackingThread(RiskTracker);
		
		// No tracker here moves the bullseye entries; they are scored only when some other caller
		// passes them to AddStuntScore.
		_statistics[(int)StuntType.BullsEye].trackingThread					= null;
		_statistics[(int)StuntType.BoostedBullsEye].trackingThread			= null;
		
		_statistics[(int)StuntType.Inversion].trackingThread				= new TrackingThread(InversionTracker);
		
		_statistics[(int)StuntType.LeftRoll].pointValue						=  2;
		_statistics[(int)StuntType.RightRoll].pointValue					=  2;
		_statistics[(int)StuntType.LeftBarrelRoll].pointValue				=  5;
		_statistics[(int)StuntType.RightBarrelRoll].pointValue				=  5;
		_statistics[(int)StuntType.FrontLeftBarrelRoll].pointValue			= 10;
		_statistics[(int)StuntType.FrontRightBarrelRoll].pointValue			= 10;
		_statistics[(int)StuntType.FrontFlip].pointValue					= 15;
		_statistics[(int)StuntType.BackFlip].pointValue						= 15;
		// Speed is displayed but worth nothing and is never awarded here; RiskTracker writes its
		// score as the truncated speed.
		_statistics[(int)StuntType.Speed].pointValue						=  0;
		_statistics[(int)StuntType.Slide].pointValue						= 10;
		_statistics[(int)StuntType.FirstContact].pointValue					=  5;
		_statistics[(int)StuntType.NearMiss].pointValue						=  2;
		_statistics[(int)StuntType.TightSqueeze].pointValue					=  5;
		_statistics[(int)StuntType.Inversion].pointValue					=  2;
		_statistics[(int)StuntType.BullsEye].pointValue						=  7;
		_statistics[(int)StuntType.BoostedBullsEye].pointValue				=100;
		
		_statistics[(int)StuntType.LeftRoll].name							= "LEFT AILERON ROLL";
		_statistics[(int)StuntType.RightRoll].name							= "RIGHT AILERON ROLL";
		_statistics[(int)StuntType.LeftBarrelRoll].name						= "LEFT BARREL ROLL";
		_statistics[(int)StuntType.RightBarrelRoll].name					= "RIGHT BARREL ROLL";
		_statistics[(int)StuntType.FrontLeftBarrelRoll].name				= "LEFT DIVE ROLL";
		_statistics[(int)StuntType.FrontRightBarrelRoll].name				= "RIGHT DIVE ROLL";
		_statistics[(int)StuntType.FrontFlip].name							= "FRONT FLIP";
		_statistics[(int)StuntType.BackFlip].name							= "BACK FLIP";
		_statistics[(int)StuntType.Speed].name								= "HIGH SPEED";
		_statistics[(int)StuntType.Slide].name								= "SLIDE";
		_statistics[(int)StuntType.FirstContact].name						= "FIRST CONTACT";
		_statistics[(int)StuntType.NearMiss].name							= "NEAR MISS";
		_statistics[(int)StuntType.TightSqueeze].name						= "TIGHT SQUEEZE";
		_statistics[(int)StuntType.Inversion].name							= "INVERTED";
		_statistics[(int)StuntType.BullsEye].name							= "BULLSEYE";
		_statistics[(int)StuntType.BoostedBullsEye].name					= "BOOSTED BULLSEYE";
		
		_statistics[(int)StuntType.LeftRoll].elementName					= "Lollium";
		_statistics[(int)StuntType.RightRoll].elementName					= "Rollium";
		_statistics[(int)StuntType.LeftBarrelRoll].elementName				= "Barrellium";
		_statistics[(int)StuntType.RightBarrelRoll].elementName				= "Barrellium";
		_statistics[(int)StuntType.FrontLeftBarrelRoll].elementName			= "Divium";
		_statistics[(int)StuntType.FrontRightBarrelRoll].elementName		= "Divium";
		_statistics[(int)StuntType.FrontFlip].elementName					= "Floppium";
		_statistics[(int)StuntType.BackFlip].elementName					= "Flippium";
		_statistics[(int)StuntType.Speed].elementName						= "Speedine";
		_statistics[(int)StuntType.Slide].elementName						= "Slidon";
		_statistics[(int)StuntType.FirstContact].elementName				= "Contactium";
		_statistics[(int)StuntType.NearMiss].elementName					= "Nearine";
		_statistics[(int)StuntType.TightSqueeze].elementName				= "Squeezon";
		_statistics[(int)StuntType.Inversion].elementName					= "Invertium";
		_statistics[(int)StuntType.BullsEye].elementName					= "Buzillium";
		_statistics[(int)StuntType.BoostedBullsEye].elementName				= "Bozillium";
		
		_statistics[(int)StuntType.LeftRoll].elementSymbol					= "Lo";
		_statistics[(int)StuntType.RightRoll].elementSymbol					= "Ro";
		_statistics[(int)StuntType.LeftBarrelRoll].elementSymbol			= "Ba";
		_statistics[(int)StuntType.RightBarrelRoll].elementSymbol			= "Ra";
		_statistics[(int)StuntType.FrontLeftBarrelRoll].elementSymbol		= "Di";
		_statistics[(int)StuntType.FrontRightBarrelRoll].elementSymbol		= "Di";
		_statistics[(int)StuntType.FrontFlip].elementSymbol					= "Fo";
		_statistics[(int)StuntType.BackFlip].elementSymbol					= "Fi";
		_statistics[(int)StuntType.Speed].elementSymbol						= "Sp";
		_statistics[(int)StuntType.Slide].elementSymbol						= "Sl";
		_statistics[(int)StuntType.FirstContact].elementSymbol				= "Co";
		_statistics[(int)StuntType.NearMiss].elementSymbol					= "Ne";
		_statistics[(int)StuntType.TightSqueeze].elementSymbol				= "Ti";
		_statistics[(int)StuntType.Inversion].elementSymbol					= "In";
		_statistics[(int)StuntType.BullsEye].elementSymbol					= "Bu";
		_statistics[(int)StuntType.BoostedBullsEye].elementSymbol			= "Bo";
	}
		
	/// <summary>
	/// Awards one completion of stuntType, or the chain bonus when it is none. It adds the points
	/// to Player.player.stuntScore and records the latest award in LocalData. Setting
	/// activelyTracked is what lets TrackStunts notice the stunt on its next pass.
	/// </summary>
	public void AddStuntScore(StuntType stuntType, bool zeroInactives = false)
	{
		// The multiplier rises quadratically with ring score from 1 to 6. Ring score 333 gives
		// t=0.5, squared 0.25, so the multiplier is 2.25; at 666 or more it reaches 6.
		float pointsMultiplier					= Mathf.Lerp(1.0f, 6.0f, Mathf.Pow(Mathf.InverseLerp(0, 666, Player.player.ringScore), 2.0f));
		int pointsAdded							= 0;
		
		if (stuntType != StuntType.none)
		{
			_statistics[(int)stuntType].score++;
			// For example, FrontFlip (15) at a 2.25 multiplier gives 33.75, which rounds to 34,
			// and becomes 68 when the B side is active.
			pointsAdded							= Mathf.RoundToInt(_statistics[(int)stuntType].pointValue * pointsMultiplier) * (SuperConductor._bSideActive ? 2 : 1);
			
			// Setting this flag is how TrackStunts learns that this stunt happened.
			_statistics[(int)stuntType].activelyTracked = true;
			
			stuntsPulled++;
			
			// The first completion in a streak (score 1) leaves the flag as it was; only repeats
			// apply the caller's request to zero other trackers.
			zeroInactiveTrackers				= _statistics[(int)stuntType].score > 1 
													? zeroInactives
													: zeroInactiveTrackers;
			
			// Bullseye awards play no stunt sound. The four risk types use the slide clip and
			// every other stunt uses the normal clip.
			if (stuntType != StuntType.BullsEye && stuntType != StuntType.BoostedBullsEye)
			{
				audio.clip							= stuntType == StuntType.Slide
														? _aclip_stuntSlide
														: stuntType == StuntType.FirstContact
															? _aclip_stuntSlide
															: stuntType == StuntType.NearMiss
																? _aclip_stuntSlide
																: stuntType == StuntType.TightSqueeze
																	? _aclip_stuntSlide
																	: _aclip_stuntPulled;
				
				// Pitch climbs cubically with chain length, from 0.5 at one stunt to 2.0 at 48 or
				// more; at about 24.5 stunts t=0.5, cubed 0.125, giving about 0.69.
				audio.pitch							= Mathf.Lerp(0.5f, 2.0f, Mathf.Pow(Mathf.InverseLerp(1.0f, 48.0f, (float)stuntsPulled), 3.0f));
				audio.volume						= 0.5f;
				
				audio.Play();
			}
		}
		else
		{
			// Chain bonus: for example dangerPay 4, 9 stunts and 3 transitions give 4 + 2.997 + 3
			// = 9.997, which rounds to 10 at multiplier 1.
			pointsAdded							= Mathf.RoundToInt((dangerPay + (stuntsPulled * 0.333f) + transitionCount) * pointsMultiplier) * (SuperConductor._bSideActive ? 2 : 1);
			zeroInactiveTrackers				= zeroInactives;
		}
		
		Player.player.stuntScore				+= pointsAdded;
		
		// The stuntScore slot gets this single award, not a running total. The high-score slot
		// follows it once tracking is on, and tracking begins when an award beats the stored high
		// score.
		if (LocalData.localData && pointsAdded != 0)
		{
			LocalData.localData.lData[(int)LocalData.DataID.stuntScore].score				= pointsAdded;
			
			if (LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].isTracking)
			{
				LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].score			= pointsAdded;
			}
			else if (LocalData.localData.lData[(int)LocalData.DataID.stuntScore].score > LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].score)
			{
				// Once tracking starts, later awards take the first branch and skip the
				// comparison.
				LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].isTracking	= true;
				LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].score			= 0;
				LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].score			= LocalData.localData.lData[(int)LocalData.DataID.stuntScore].score;
			}
		}
	}

	/// <summary>
	/// Counts aileron rolls from the player's local z angular velocity. CCW revolutions score
	/// LeftRoll and CW revolutions score RightRoll. The outer loop restarts its counters each time
	/// play resumes.
	/// </summary>
	private IEnumerator RollTracker()
	{
		// A second start returns at once, because StartCoroutine runs up to the first yield and
		// the first instance has already set the guard.
		if (_rollTracker) yield break;
		_rollTracker							= true;

		while (_trackStunts)
		{
			// Waits for a player and the running stage; leaving either condition exits the inner
			// loop and brings control back here.
			while (!Player.player || EventManager.gamestage != EventManager.GameStage.running) { yield return null; }
			
			// Clearing activelyTracked also zeroes the roll scores through the setter.
			_statistics[(int)StuntType.LeftRoll].activelyTracked		= false;
			_statistics[(int)StuntType.LeftRoll].inProgress				= false;
			
			_statistics[(int)StuntType.RightRoll].activelyTracked		= false;
			_statistics[(int)StuntType.RightRoll].inProgress			= false;
			
			float currentRotationCW			= 0;
			float currentRotationCCW		= 0;
	
			float axialSpin					= 0;
			
			while (EventManager.gamestage == EventManager.GameStage.running && Player.player)
			{
				// Drops partial progress for a direction that is not the current stunt, so rolls
				// from an earlier streak cannot complete later.
				if (zeroInactiveTrackers)
				{
					if (!_statistics[(int)StuntType.LeftRoll].activelyTracked) currentRotationCCW = 0;
					if (!_statistics[(int)StuntType.RightRoll].activelyTracked) currentRotationCW = 0;
				}
				
				// Revolutions turned this frame: local z angular velocity in rad/s times
				// deltaTime, divided by 2π. At π rad/s that is 0.5 rev/s, so a LeftRoll completes
				// every 2 seconds.
				axialSpin					= Time.deltaTime * Player.player.transform.InverseTransformDirection(Player.player.rigidbody.angularVelocity).z / Mathf.PI / 2.0f;
				
				currentRotationCCW			+= Mathf.Max(axialSpin, 0);
				currentRotationCW			-= Mathf.Min(axialSpin, 0);
				
				// Spinning one way bleeds the opposite counter at a quarter of the spin, so
				// wobbling back and forth does not complete a roll.
				if (axialSpin < 0)
				{
					currentRotationCCW		= Mathf.MoveTowards(currentRotationCCW, 0, Mathf.Abs(axialSpin) * 0.25f);
				}
				else if (axialSpin > 0)
				{
					currentRotationCW		= Mathf.MoveTowards(currentRotationCW, 0, axialSpin * 0.25f);
				}
				
				// Past one full revolution, a roll is awarded and one revolution is subtracted,
				// keeping the overshoot as progress toward the next.
				if (currentRotationCCW > 1.0f)
				{
					AddStuntScore(StuntType.LeftRoll, true);
					currentRotationCCW		= Mathf.MoveTowards(currentRotationCCW, 0, 1.0f);
				}
				
				if (currentRotationCW > 1.0f)
				{
					AddStuntScore(StuntType.RightRoll, true);
					currentRotationCW		= Mathf.MoveTowards(currentRotationCW, 0, 1.0f);
				}
				
				// Shows completed rolls plus current progress, but only after at least one roll
				// this streak; before that it shows 0.
				_statistics[(int)StuntType.LeftRoll].displayScore = _statistics[(int)StuntType.LeftRoll].score < 1 ? 0 : _statistics[(int)StuntType.LeftRoll].score + currentRotationCCW;
				_statistics[(int)StuntType.RightRoll].displayScore = _statistics[(int)StuntType.RightRoll].score < 1 ? 0 : _statistics[(int)StuntType.RightRoll].score + currentRotationCW;
				
				_statistics[(int)StuntType.LeftRoll].inProgress		= axialSpin > 0.0f;
				_statistics[(int)StuntType.RightRoll].inProgress	= axialSpin < 0.0f;
				
				yield return null;
			}
		}
		
		// Clearing the guard lets a later TrackStunts start this tracker again.
		_rollTracker						= false;
	}

	/// <summary>
	/// Same scheme as RollTracker, but on local x (pitch) spin: positive spin scores FrontFlip and
	/// negative spin scores BackFlip.
	/// </summary>
	private IEnumerator FlipTracker()
	{
		if (_flipTracker) yield break;
		_flipTracker						= true;

		while (_trackStunts)
		{
			while (!Player.player || EventManager.gamestage != EventManager.GameStage.running) { yield return null; }
			
			_statistics[(int)StuntType.FrontFlip].activelyTracked	= false;
			
			_statistics[(int)StuntType.BackFlip].activelyTracked	= false;
			
			_statistics[(int)StuntType.FrontFlip].inProgress		= false;
			
			_statistics[(int)StuntType.BackFlip].inProgress			= false;
			
			float currentRotationCW		= 0;
			float currentRotationCCW	= 0;
			
			float axialSpin				= 0;
			float sidewaysLerp			= 0;
			
			while (EventManager.gamestage == EventManager.GameStage.running && Player.player)
			{
				if (zeroInactiveTrackers)
				{
					if (!_statistics[(int)StuntType.FrontFlip].activelyTracked) currentRotationCCW	= 0;
					if (!_statistics[(int)StuntType.BackFlip].activelyTracked)	currentRotationCW	= 0;
				}
				
				// Weight is 1 minus the absolute dot of the right axis with world up. It is 1 with
				// wings level and 0 with wings vertical, so pitching while on edge adds no flip
				// progress.
				sidewaysLerp		= Mathf.Pow(Mathf.InverseLerp(1.0f, 0.0f, Mathf.Abs(Vector3.Dot(Player.player.transform.right, Vector3.up))), 1.0f);
				
				axialSpin			= sidewaysLerp * Time.deltaTime * Player.player.transform.InverseTransformDirection(Player.player.rigidbody.angularVelocity).x / Mathf.PI / 2.0f;
				
				currentRotationCCW	+= Mathf.Max(axialSpin, 0);
				currentRotationCW	-= Mathf.Min(axialSpin, 0);
				
				if (axialSpin < 0)
				{
					currentRotationCCW = Mathf.MoveTowards(currentRotationCCW, 0, Mathf.Abs(axialSpin) * 0.25f);
				}
				else if (axialSpin > 0)
				{
					currentRotationCW = Mathf.MoveTowards(currentRotationCW, 0, axialSpin * 0.25f);
				}
				
				if (currentRotationCCW > 1.0f)
				{
					AddStuntScore(StuntType.FrontFlip, true);
					currentRotationCCW = Mathf.MoveTowards(currentRotationCCW, 0, 1.0f);
				}
				
				if (currentRotationCW > 1.0f)
				{
					AddStuntScore(StuntType.BackFlip, true);
					currentRotationCW = Mathf.MoveTowards(currentRotationCW, 0, 1.0f);
				}
				
				_statistics[(int)StuntType.FrontFlip].displayScore	= _statistics[(int)StuntType.FrontFlip].score < 1 ? 0 : _statistics[(int)StuntType.FrontFlip].score + currentRotationCCW;
				_statistics[(int)StuntType.BackFlip].displayScore	= _statistics[(int)StuntType.BackFlip].score < 1 ? 0 : _statistics[(int)StuntType.BackFlip].score + currentRotationCW;
				
				_statistics[(int)StuntType.FrontFlip].inProgress	= axialSpin > 0.0f;
				_statistics[(int)StuntType.BackFlip].inProgress		= axialSpin < 0.0f;
				
				yield return null;
			}
		}
		
		_flipTracker						= false;
	}

	/// <summary>
	/// Counts combined pitch and roll spin in four quadrants chosen by their signs. Unlike the roll
	/// and flip trackers, opposite spin does not bleed any counter, and the same z spin also feeds
	/// RollTracker.
	/// </summary>
	private IEnumerator BarrelTracker()
	{
		if (_barrelTracker) yield break;
		_barrelTracker												= true;

		while (_trackStunts)
		{
			while (!Player.player || EventManager.gamestage != EventManager.GameStage.running) { yield return null; }
			
			_statistics[(int)StuntType.LeftBarrelRoll].activelyTracked	= false;
			
			_statistics[(int)StuntType.RightBarrelRoll].activelyTracked		= false;
			
			_statistics[(int)StuntType.FrontLeftBarrelRoll].activelyTracked	= false;
			
			_statistics[(int)StuntType.FrontRightBarrelRoll].activelyTracked	= false;
			
			float pitchSpin												= 0;
			float rollSpin												= 0;
			float barrelDot												= 0;
			Vector2 barrelVector										= Vector2.zero;
			
			float currentRotationPitchLeft								= 0;
			float currentRotationPitchRight								= 0;
			float currentRotationDiveLeft								= 0;
			float currentRotationDiveRight								= 0;
	
			while (EventManager.gamestage == EventManager.GameStage.running && Player.player)
			{
				if (zeroInactiveTrackers)
				{
					if (!_statistics[(int)StuntType.LeftBarrelRoll].activelyTracked) currentRotationPitchLeft = 0;
					if (!_statistics[(int)StuntType.RightBarrelRoll].activelyTracked) currentRotationPitchRight = 0;
					if (!_statistics[(int)StuntType.FrontLeftBarrelRoll].activelyTracked) currentRotationDiveLeft = 0;
					if (!_statistics[(int)StuntType.FrontRightBarrelRoll].activelyTracked) currentRotationDiveRight = 0;
				}
				
				pitchSpin									= Time.deltaTime * Player.player.transform.InverseTransformDirection(Player.player.rigidbody.angularVelocity).x / Mathf.PI / 2.0f;
				rollSpin									= Time.deltaTime * Player.player.transform.InverseTransformDirection(Player.player.rigidbody.angularVelocity).z / Mathf.PI / 2.0f;
				
				barrelVector								= new Vector2(Mathf.Abs(pitchSpin), Mathf.Abs(rollSpin));
				// The dot of the unit vector with the unit diagonal, times the magnitude, equals
				// (|pitch|+|roll|)/√2. For pitch -0.01 and roll 0.01 that is 0.02/1.414 ≈ 0.014
				// revolutions, added to PitchLeft.
				barrelDot									= Vector2.Dot(barrelVector.normalized, new Vector2(1, 1).normalized) * barrelVector.magnitude;
				
				// Only the quadrant matching both signs gains progress. If either spin is exactly
				// zero, no counter moves.
				currentRotationPitchLeft					+= pitchSpin < 0 && rollSpin > 0 ? barrelDot : 0;
				currentRotationPitchRight					+= pitchSpin < 0 && rollSpin < 0 ? barrelDot : 0;
				currentRotationDiveLeft						+= pitchSpin > 0 && rollSpin > 0 ? barrelDot : 0;
				currentRotationDiveRight					+= pitchSpin > 0 && rollSpin < 0 ? barrelDot : 0;
				
				if (currentRotationPitchLeft > 1.0f)
				{
					AddStuntScore(StuntType.LeftBarrelRoll, true);
					currentRotationPitchLeft				= Mathf.MoveTowards(currentRotationPitchLeft, 0, 1.0f);
				}
				
				if (currentRotationPitchRight > 1.0f)
				{
					AddStuntScore(StuntType.RightBarrelRoll, true);
					currentRotationPitchRight				= Mathf.MoveTowards(currentRotationPitchRight, 0, 1.0f);
				}
				
				if (currentRotationDiveLeft > 1.0f)
				{
					AddStuntScore(StuntType.FrontLeftBarrelRoll, true);
					currentRotationDiveLeft					= Mathf.MoveTowards(currentRotationDiveLeft, 0, 1.0f);
				}
				
				if (currentRotationDiveRight > 1.0f)
				{
					AddStuntScore(StuntType.FrontRightBarrelRoll, true);
					currentRotationDiveRight				= Mathf.MoveTowards(currentRotationDiveRight, 0, 1.0f);
				}
				
				_statistics[(int)StuntType.LeftBarrelRoll].inProgress		= pitchSpin < 0.0f && rollSpin > 0.0f;
				_statistics[(int)StuntType.RightBarrelRoll].inProgress		= pitchSpin < 0.0f && rollSpin < 0.0f;
				_statistics[(int)StuntType.FrontLeftBarrelRoll].inProgress	= pitchSpin > 0.0f && rollSpin > 0.0f;
				_statistics[(int)StuntType.FrontRightBarrelRoll].inProgress	= pitchSpin > 0.0f && rollSpin < 0.0f;
				
				_statistics[(int)StuntType.LeftBarrelRoll].displayScore				= _statistics[(int)StuntType.LeftBarrelRoll].score < 1 ? 0 : _statistics[(int)StuntType.LeftBarrelRoll].score + currentRotationPitchLeft;
				_statistics[(int)StuntType.RightBarrelRoll].displayScore			= _statistics[(int)StuntType.RightBarrelRoll].score < 1 ? 0 : _statistics[(int)StuntType.RightBarrelRoll].score + currentRotationPitchRight;
				_statistics[(int)StuntType.FrontLeftBarrelRoll].displayScore		= _statistics[(int)StuntType.FrontLeftBarrelRoll].score < 1 ? 0 : _statistics[(int)StuntType.FrontLeftBarrelRoll].score + currentRotationDiveLeft;
				_statistics[(int)StuntType.FrontRightBarrelRoll].displayScore		= _statistics[(int)StuntType.FrontRightBarrelRoll].score < 1 ? 0 : _statistics[(int)StuntType.FrontRightBarrelRoll].score + currentRotationDiveRight;
				
				yield return null;
			}
		}
		
		_barrelTracker								= false;
	}

	/// <summary>
	/// Scores speed, slides after scrapes, first contacts, near misses and tight squeezes, and
	/// builds dangerPay. It steps once per physics update and consumes collision_scrape.
	/// </summary>
	private IEnumerator RiskTracker()
	{
		if (_riskTracker) yield break;
		_riskTracker						= true;

		while (_trackStunts)
		{
			while (!Player.player || EventManager.gamestage != EventManager.GameStage.running) { yield return null; }
			
			_statistics[(int)StuntType.Speed].score				= 0;
			_statistics[(int)StuntType.Speed].inProgress		= false;
			
			_statistics[(int)StuntType.Slide].score				= 0;
			_statistics[(int)StuntType.Slide].activelyTracked	= false;
			_statistics[(int)StuntType.Slide].inProgress		= false;
			
			_statistics[(int)StuntType.FirstContact].score				= 0;
			_statistics[(int)StuntType.FirstContact].activelyTracked	= false;
			_statistics[(int)StuntType.FirstContact].inProgress			= false;
			
			float slideDistance				= 0.0f;
			// A positive value means sliding. Values from 0 down to -1 are a cooldown that keeps
			// counting down; once below -1 it stops changing, and proximity scoring is allowed.
			float slideLifeTimer			= -1.0f;
			float playerSpeed				= 0.0f;
			// Peak proximity since the last proximity award; the near-miss and squeeze tests look
			// for a fall from this peak.
			float maxProximityRating		= 0.0f;
			// A hold-off timer. Each scrape sets it to 0.35 s, and FirstContact is awarded only
			// when it has run out, so continuous scraping scores once.
			float firstContact				= 0.0f;
			
			while (EventManager.gamestage == EventManager.GameStage.running && Player.player)
			{
				if (zeroInactiveTrackers)
				{
					if (!_statistics[(int)StuntType.Slide].activelyTracked)
					{
						slideLifeTimer		= -1;
						slideDistance 		= 0;
					}
				}
				
				// Speed also sets Speed.score, which TrackStunts reads for the chain decay rate
				// and for the slow-scrape break.
				playerSpeed					= Player.player.rigidbody.velocity.magnitude;
				
				_statistics[(int)StuntType.Speed].displayScore	= playerSpeed;
				_statistics[(int)StuntType.Speed].inProgress	= _statistics[(int)StuntType.Speed].displayScore >= 30.0f;
				_statistics[(int)StuntType.Speed].score			= (int)(_statistics[(int)StuntType.Speed].displayScore);
				
				// The flag is cleared here so that each scrape is handled once.
				if (collision_scrape)
				{
					collision_scrape		= false;
					
					if (playerSpeed > 1.0f)
					{
						if (firstContact == 0.0f)
						{
							AddStuntScore(StuntType.FirstContact, false);
							_statistics[(int)StuntType.FirstContact].displayScore = _statistics[(int)StuntType.FirstContact].score;
						}
						
						// Each scrape faster than 1 unit/s keeps the slide alive for five physics
						// steps.
						slideLifeTimer		= Time.fixedDeltaTime * 5.0f;
					}
					
					firstContact			= 0.35f;
				}
				else
				{
					firstContact			= Mathf.MoveTowards(firstContact, 0, Time.deltaTime);
				}
				
				if (slideLifeTimer > 0.0f)
				{
					slideLifeTimer			-= Time.deltaTime;
					_statistics[(int)StuntType.Slide].inProgress = true;
					
					// Slide distance grows at a fifth of speed per second. At 25 units/s for 0.2 s
					// it reaches 1.0, and one more step is needed to pass the threshold.
					slideDistance			+= playerSpeed * Time.deltaTime * 0.2f;
					
					// While burning, fuel refills in proportion to slide distance travelled, as a
					// fraction of maxFuel.
					if (Player.player.engine.burn)
					{
						Player.player.engine.fuel	= Mathf.MoveTowards(Player.player.engine.fuel, Player.player.engine.maxFuel, Player.player.engine.maxFuel * (playerSpeed * Time.deltaTime * 0.2f * 0.25f));
					}
					
					// Each unit of slide distance awards a Slide, bumps two achievement counters
					// and, when not burning, refills 20% of maxFuel at once.
					if (slideDistance > 1.0f)
					{
						slideDistance--;
						AddStuntScore(StuntType.Slide, false);
						ach_SlideTwentyFive++;
						ach_BakersDozen++;

						if (!Player.player.engine.burn)
						{
							Player.player.engine.fuel	= Mathf.MoveTowards(Player.player.engine.fuel, Player.player.engine.maxFuel, Player.player.engine.maxFuel * 0.2f);
						}
						// Written directly rather than through activelyTracked, so the
						// FirstContact count resets without deactivating that entry.
						_statistics[(int)StuntType.FirstContact].score = 0;
					}
				}
				else if (slideLifeTimer >= -1.0f)
				{
					// After a slide ends, the timer keeps falling until it passes -1; until then
					// proximity scoring stays off.
					slideLifeTimer			-= Time.deltaTime;
					_statistics[(int)StuntType.Slide].inProgress = false;
				}
				
				_statistics[(int)StuntType.Slide].displayScore			= _statistics[(int)StuntType.Slide].score + slideDistance;
				
				// Proximity stunts count only when not sliding or cooling down and faster than 20
				// units/s. Otherwise any proximity resets the peak and forces a 0.75 s cooldown.
				if (slideLifeTimer <= -1.0f && playerSpeed > 20.0f)
				{
					maxProximityRating	= Mathf.Max(maxProximityRating, ProximityManager.proximitymanager.collisionProximity);
				
					// For example, a peak of 1.5 falling to 0.4 scores TightSqueeze and lowers the
					// peak to 0.4. Falling further to 0 then scores no NearMiss, because 0.4 is
					// not above 0.5.
					if (maxProximityRating > 1.2f && ProximityManager.proximitymanager.collisionProximity < 0.5f)
					{
						maxProximityRating	= ProximityManager.proximitymanager.collisionProximity;
						AddStuntScore(StuntType.TightSqueeze, false);
						_statistics[(int)StuntType.TightSqueeze].displayScore = _statistics[(int)StuntType.TightSqueeze].score;
					}
					else if (maxProximityRating > 0.5f && ProximityManager.proximitymanager.collisionProximity <= 0)
					{
						maxProximityRating	= 0.0f;
						AddStuntScore(StuntType.NearMiss, false);
						_statistics[(int)StuntType.NearMiss].displayScore = _statistics[(int)StuntType.NearMiss].score;
					}
				}
				else if (ProximityManager.proximitymanager.collisionProximity > 0)
				{
					// Setting the timer to -0.25 restarts the cooldown, which lasts until it falls
					// below -1.
					maxProximityRating	= 0;
					slideLifeTimer		= -0.25f;
				}
				
				// Risk integrates proximity weighted from 0 at 20 units/s to 1 at 30 units/s.
				// Proximity 1 at 30 units/s for 2 s adds 2.
				dangerPay				+= ProximityManager.proximitymanager.collisionProximity * Mathf.InverseLerp(20.0f, 30.0f, playerSpeed) * Time.deltaTime;
				
				// Waits for the next physics step instead of the next frame.
				yield return new WaitForFixedUpdate();
			}
		}
	}

	/// <summary>
	/// Scores time spent upside down, with less credit when banked onto an edge. The first award
	/// needs 2 weighted seconds; each later one needs 1 more, because progress drops back to about
	/// 1.
	/// </summary>
	private IEnumerator InversionTracker()
	{
		if (_inversionTracker) yield break;
		_inversionTracker						= true;

		while (_trackStunts)
		{
			while (!Player.player || EventManager.gamestage != EventManager.GameStage.running) { yield return null; }

			_statistics[(int)StuntType.Inversion].activelyTracked	= false;
			_statistics[(int)StuntType.Inversion].inProgress		= false;
		
			float currentInversion			= 0.0f;
			
			while (EventManager.gamestage == EventManager.GameStage.running && Player.player)
			{
				if (zeroInactiveTrackers)
				{
					if (!_statistics[(int)StuntType.Inversion].activelyTracked) currentInversion = 0.0f;
				}
				
				float absoluteInversionDot		= Vector3.Dot(Player.player.transform.up, Vector3.up);
				
				// Inversion is the negated dot of up with world up when below the horizon, so it
				// is 1 fully inverted. It is scaled down by how vertical the right axis is,
				// reaching 0 on edge.
				float inversion					= (absoluteInversionDot < 0.0f ? -absoluteInversionDot : 0.0f) * Mathf.Lerp(1, 0, Mathf.Abs(Vector3.Dot(Player.player.transform.right, Vector3.up)));
				
				currentInversion				+= inversion * Time.deltaTime;
				
				// For example, 2.01 moved 1 toward 1 becomes 1.01, so each further Inversion needs
				// about one more fully inverted second.
				if (currentInversion > 2.0f)
				{
					AddStuntScore(StuntType.Inversion, false);
					ach_InvertTen++;
					
					currentInversion			= Mathf.MoveTowards(currentInversion, 1.0f, 1.0f);
					
				}
				
				// Subtracting 1 matches the reset point after an award: one award with progress
				// 1.01 shows 1.01. Before any award the shown value can fall to -1.
				_statistics[(int)StuntType.Inversion].displayScore	= _statistics[(int)StuntType.Inversion].score + currentInversion - 1.0f;
				_statistics[(int)StuntType.Inversion].inProgress	= inversion > 0.0f;
				
				yield return null;
			}
		}
	}

	/// <summary>
	/// Drives the stunt chain. It starts the trackers, follows which entry became active, decays
	/// and refreshes the chain life, and breaks the chain with a bonus. Each frame it also pushes
	/// the current stunt to the GUI shade and the ScoreCard.
	/// </summary>
	private IEnumerator TrackStunts()
	{
		if (_trackStunts) yield break;
		// Set before the trackers start, because their loops exit immediately while this flag is
		// false.
		_trackStunts									= true;

		for (int i = 0; i < _statistics.Length; i++)
		{
			// Entries that share a method start it again, but the guard inside the method ends
			// those extra starts immediately.
			if (_statistics[i].trackingThread != null) StartCoroutine(_statistics[i].trackingThread());
		}
		
		while (_trackStunts)
		{
			// Chain counters reset each time play is about to resume.
			if (Player.player) Player.player.gudSkrub	= 0;
			
			stuntsPulled						= 0;
			dangerPay							= 0;
			
			transitionCount						= 0;
			collision_scrape					= false;

			while (!Player.player || EventManager.gamestage != EventManager.GameStage.running) { yield return null; }
			
			StuntType currentStuntType			= StuntType.none;
			GUIShade guiShade					= null;
			GameObject newGUIShade_obj			= null;
			float oldScore						= 0.0f;
			string message						= null;
			
			// Keeps running while a player exists even outside the running stage; maxMessageChain
			// is forced to 0 then.
			while (Player.player)
			{
				// Serves requests from AddStuntScore or a stunt switch. Inactive entries lose
				// their streak counts, and the flag is cleared after this pass.
				if (zeroInactiveTrackers)
				{
					for (int i = 0; i < _statistics.Length; i++)
					{
						if (!_statistics[i].activelyTracked) _statistics[i].score = 0;
					}
					zeroInactiveTrackers		= false;
				}
				
				// With no growth, the chain drains at 1/s below speed 25 and 0.75/s at 30 or more,
				// so a full chain lasts 3 s slow and 4 s fast.
				if (_statistics[(int)currentStuntType].displayScore <= oldScore)
				{
					stuntChainLife				= Mathf.MoveTowards(
														stuntChainLife,
														0,
														Time.deltaTime * Mathf.Lerp(1.0f, 0.75f, Mathf.InverseLerp(25.0f, 30.0f, (float)_statistics[(int)StuntType.Speed].score))
													);
				}
				else if ((int)_statistics[(int)currentStuntType].displayScore > (int)oldScore)
				{
					// Only a new whole completion adds life, +1 capped at 3. Fractional progress
					// neither adds nor drains.
					stuntChainLife				= Mathf.Min(3.0f, stuntChainLife + 1.0f);
				}
				
				// Any active entry that is not current becomes current. If several are active,
				// each switch happens in turn, and the last one in enum order ends up current.
				for (int i = 0; i < _statistics.Length; i++)
				{
					if (_statistics[i].activelyTracked && _statistics[i].stuntType != currentStuntType)
					{
						// Deactivating the old stunt wipes its streak score through the setter.
						_statistics[(int)currentStuntType].activelyTracked = false;
						
						// Leaving none, the proximity stunts or the bullseyes does not count as a
						// transition.
						if
						(
							currentStuntType != StuntType.none &&
							currentStuntType != StuntType.TightSqueeze &&
							currentStuntType != StuntType.NearMiss &&
							currentStuntType != StuntType.BullsEye &&
							currentStuntType != StuntType.BoostedBullsEye
						)
						{
							transitionCount++;
						}
						
						currentStuntType				= _statistics[i].stuntType;
						
						_statistics[(int)StuntType.none].activelyTracked = false;
						
						// Each switch takes a fresh pooled shade, which then shows this stunt's
						// name and score.
						newGUIShade_obj					= _objectPool.GetPooledObject(new Vector3(), new Quaternion());
						guiShade						= newGUIShade_obj.GetComponent<GUIShade>();
						
						if (guiShade)
						{
							guiShade.visible = true;
						}
						
						stuntChainLife					= 3.0f;
						message							= _statistics[(int)currentStuntType].name;
						
						// Requests that the trackers and the loop above drop stale progress on the
						// stunts just left.
						zeroInactiveTrackers			= true;
						oldScore						= _statistics[(int)currentStuntType].displayScore;
					}
				}
				
				// A value of 0 means the chain has run out or play is not running.
				GUIShade.maxMessageChain				= EventManager.gamestage != EventManager.GameStage.running ? 0 : Mathf.CeilToInt(stuntChainLife);
				
				// The chain breaks on a head-on hit, on a scrape below speed 1, or when it has run
				// out and fuel is empty. Running out with fuel left does not break it.
				if (currentStuntType != StuntType.none && stuntsPulled > 0)
				{
					if
					(
						collision_headOn ||
						(collision_scrape && _statistics[(int)StuntType.Speed].score < 1) ||
						(GUIShade.maxMessageChain == 0 && Player.player.engine.fuel <= 0.0f)
					)
					{
						// Activating none makes the next pass switch to it, showing this summary
						// in a new shade.
						_statistics[(int)StuntType.none].activelyTracked = true;
						_statistics[(int)StuntType.none].name		= string.Format("LENGTH {0}, COMPLEXITY {1}, RISK {2:0}", stuntsPulled, transitionCount, dangerPay);
						_statistics[(int)StuntType.none].displayScore = stuntsPulled;
						ach_InvertTen								= 0;
						// The bonus reads dangerPay, stuntsPulled and transitionCount, so it must
						// be paid before they are zeroed below.
						AddStuntScore(StuntType.none, true);
						ach_BakersDozen								= 0;
						collision_scrape							= false;
						collision_headOn							= false;
						transitionCount								= 0;
						stuntsPulled								= 0;
						dangerPay									= 0;
						stuntChainLife								= 3.0f;
						
						audio.clip									= _aclip_stuntChainFail;
						audio.pitch									= 1.0f;
						audio.volume								= 0.5f;
						
						audio.Play();
					}
				}
				
				// The baseline for next frame's decay-or-refresh test.
				oldScore										= _statistics[(int)currentStuntType].displayScore;
				
				if (guiShade)
				{
					guiShade.message							= message;
					guiShade.score								= _statistics[(int)currentStuntType].displayScore;
				}
				
				// For example, FrontFlip with displayScore 2.4 shows stuntValue 15 × 2 = 30.
				if (ScoreCard.scorecard)
				{
					if (currentStuntType == StuntType.none)
					{
						ScoreCard.scorecard._visible			= false;
					}
					else
					{
						ScoreCard.scorecard.stuntCount			= _statistics[(int)currentStuntType].pointValue;
						ScoreCard.scorecard.stuntName			= _statistics[(int)currentStuntType].elementName;
						ScoreCard.scorecard.stuntSymbol			= _statistics[(int)currentStuntType].elementSymbol;
						ScoreCard.scorecard.stuntValue			= _statistics[(int)currentStuntType].pointValue * (int)_statistics[(int)currentStuntType].displayScore;
					}
				}
				
				// Decays toward 0 at 1/s with the B side active, otherwise at 0.1/s.
				Player.player.gudSkrub							= Mathf.MoveTowards(Player.player.gudSkrub, 0.0f, Time.deltaTime * (SuperConductor._bSideActive ? 1 : 0.1f));
				yield return null;
			}
			
			yield return null;
		}
		
		_trackStunts = false;
	}
	
	/// <summary>
	/// Clears the score and the chain state for a new run. It does nothing without a player, and
	/// instance fields are cleared only when the singleton exists.
	/// </summary>
	public static void ResetScore()
	{
		if (Player.player)
		{
			if (LocalData.localData)
			{
				// In betaMode, ring score starts from betaScoreCheat instead of 0.
				LocalData.localData.lData[(int)LocalData.DataID.ringScore].score	= SteamStrato.betaMode ? SteamStrato.betaScoreCheat : 0;
				LocalData.localData.lData[(int)LocalData.DataID.stuntScore].score	= 0;
				LocalData.localData.lData[(int)LocalData.DataID.ringHiScore].isTracking	= false;
				LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].isTracking	= false;
			}
			
			Player.player.ringScore				= SteamStrato.betaMode ? SteamStrato.betaScoreCheat : 0;
			Player.player.stuntScore			= 0;
			Player.player.burnBonus				= 0;
			
			collision_scrape					= false;
			collision_headOn					= false;
			
			if (stuntTracker)
			{
				stuntsPulled					= 0;
				stuntTracker.transitionCount	= 0;
				stuntTracker.dangerPay			= 0.0f;
				stuntTracker.stuntChainLife		= 0.0f;
			}
		}
	}

	/// <summary>
	/// Registers the singleton and builds the table before Start launches the coroutines.
	/// </summary>
	private void Awake()
	{
		stuntTracker			= this;
		
		// Static guards outlive a scene reload; left true, a new instance's trackers and
		// TrackStunts would exit immediately.
		_rollTracker			= false;
		_flipTracker			= false;
		_barrelTracker			= false;
		_riskTracker			= false;
		_inversionTracker		= false;
		_trackStunts			= false;
		_objectPool				= GetComponent<ObjectPool>();
		
		InitializeStatistics();
	}
	/// <summary>
	/// Starts the chain loop, which in turn starts every tracker.
	/// </summary>
	private void Start()
	{
		StartCoroutine(TrackStunts());
	}
}
