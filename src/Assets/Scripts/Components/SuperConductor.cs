/*
 * Drives the game music through MusicChannel objects and keeps a musical clock. Awake registers
 * the instance in the static _superConductor and creates _scoreTime, which the mainThread
 * coroutine started in Start needs. mainThread waits for level loading and starts channel 0 on the
 * current score's main loop, plus channel 2 muted when present. Each frame after that it schedules
 * score and B-side changes on beat boundaries, adjusts volumes to the player's time scale and
 * calls _scoreTime.UpdateTime. UpdateTime also chooses currentScoreIndex, which mainThread notices
 * on the next frame and queues.
 */
using UnityEngine;
using System.Collections;

public class SuperConductor : MonoBehaviour
{
	public int currentScoreIndex;
	
	/// <summary>
	/// Reads channel 0's position and expresses times as sixteenth counts using the current score's
	/// signature; with signature_bar and signature_beatUnit both 4, a measure is 64 sixteenths, a
	/// bar 16 and a beat 4.
	/// </summary>
	public class ScoreTime
	{
		public int _measure;
		public int _bar;
		public int _beat;
		public int _sixteenth;
		public int _timeSixteenth;
		
		public SuperConductor me {
			get {return SuperConductor._superConductor;}
		}
		
		public void UpdateTime()
		{
			this._measure = currentMeasure;
			this._bar = currentBar;
			this._beat = currentBeat;
			this._sixteenth = currentSixteenth;
			
			// For example, measure 2, bar 1, beat 3 and sixteenth 2 give 128 + 16 + 12 + 2 = 158.
			this._timeSixteenth = this._measure * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4 + 
						this._bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4 + 
						this._beat * 4 + 
						this._sixteenth;
			
			 
			// Score 1 is chosen while the game is running and the player's ringScore is above 500,
			// otherwise score 0.
			SuperConductor._superConductor.currentScoreIndex = (EventManager.gamestage == EventManager.GameStage.running && Player.player.ringScore > 500) ? 1 : 0;
			
		}
		
		public int TimeAdd(int timeSixteenth, int measure, int bar, int beat, int sixteenth)
		{
			return timeSixteenth + measure * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4 + 
						bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4 + 
						beat * 4 + 
						sixteenth;
		}
		
		public int GetNextMeasure(int measures)
		{
			return (this._measure + measures) * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4;
		}
		
		public int GetNextBar(int bars = 1)
		{
			return this._measure * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4 + 
						(this._bar + bars) * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4;
		}
		
		public int GetNextBeat(int beats = 1)
		{
			return this._measure * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4 + 
						this._bar * me.scores[SuperConductor._superConductor.currentScoreIndex].timeInfo.signature_beatUnit * 4 + 
						(this._beat + beats) * 4;
		}
		
		public int currentMeasure
		{
			get {return (int) me.channels[0].measure;}
		}
		
		public int currentBar
		{
			get {return (int) me.channels[0].bar;}
		}
		
		public int currentBeat
		{
			get {return (int) me.channels[0].beat;}
		}
		
		public int currentSixteenth
		{
			// The fractional part of the beat becomes the sixteenth, so beat 2.75 gives 3.
			get {return (int) ((me.channels[0].beat % 1) * 4);}
		}
	}
	
	public ScoreTime _scoreTime;
	
	public MusicalScore[] scores;
	[SerializeField]
	private MusicChannel[] channels;
	
	public static SuperConductor _superConductor = null;
	
	bool _mainThread = false;
	
	public bool _testNearMiss = false;
	public bool _bSide;
	/// <summary>
	/// Static, so the playing B-side state is shared by every SuperConductor; mainThread copies
	/// _bSide into it when a B-side switch completes.
	/// </summary>
	public static bool _bSideActive;
	
	IEnumerator mainThread()
	{
		if (_mainThread)
		{
			yield break;
		}
		_mainThread = true;
	
		int variationNum = 0, oneBeatPassed = 0;
		bool bSideQueued = false, riseAndHitPlayed = false;
		while (Application.isLoadingLevel)
		{
			yield return null;
		}
		channels[0].volume = OptionMusic.music ? OptionMusic.musicLevel : 0.0f;
		channels[0].StartPlaying(scores[currentScoreIndex].clipGroups[0].variations[0], scores[currentScoreIndex].timeInfo, false);
		
		if (channels.Length > 2)
		{
			channels[2].volume = 0f;
			channels[2].StartPlaying(scores[currentScoreIndex].clipGroups[2].variations[0], scores[currentScoreIndex].timeInfo, false);
		}
		
		int scoreIndexPlaying = currentScoreIndex;
		bool scoreQueued = false;
		while (_mainThread)
		{
			//queue score
			if (scoreIndexPlaying != currentScoreIndex && scoreQueued == false)
			{
				scoreQueued = true;
				riseAndHitPlayed = false;
				oneBeatPassed = 0;
			}
			
			// A B-side change is queued, and proceeds, only while the player's engine is not
			// burning.
			if (_bSide != _bSideActive && bSideQueued == false && Player.player.engine.burn == false)
			{
				bSideQueued = true;
				riseAndHitPlayed = false;
				oneBeatPassed = 0;
			}
			
			if (scoreQueued == true)
			{
				// A queued score change takes two steps at beat 0: in bar signature_beatUnit - 1
				// it starts the rise-and-hit clip on channel 1, then, once a later nonzero beat
				// has set oneBeatPassed, it switches at beat 0 of bar 0; with beatUnit 4 the riser
				// starts in bar 3 and the new score in the following bar 0.
				if ((int)channels[0].beat == 0)
				{
					if (riseAndHitPlayed == false && (int)channels[0].bar == scores[currentScoreIndex].timeInfo.signature_beatUnit - 1)
					{
						channels[1].StartPlaying(scores[currentScoreIndex].clipGroups[1].variations[0], scores[currentScoreIndex].timeInfo, false);
						riseAndHitPlayed = true;
						oneBeatPassed = 0;
					}
					else if (oneBeatPassed == 1 && (int)channels[0].bar == 0)
					{
						scoreIndexPlaying = currentScoreIndex;
						scoreQueued = false;
						// Variation 1 is taken modulo the variation count, so a group with a
						// single variation always uses variation 0.
						variationNum = (_bSide? 1 : 0) % scores[currentScoreIndex].clipGroups[0].variations.Length;
						channels[0].StartPlaying(scores[currentScoreIndex].clipGroups[0].variations[variationNum], scores[currentScoreIndex].timeInfo, true);
						if (channels.Length > 2)
						{
							channels[2].StartPlaying(scores[currentScoreIndex].clipGroups[2].variations[0], scores[currentScoreIndex].timeInfo, true);
						}
						if (OptionMusic.music)
						{
							OptionMusic.optionmusic.ClearNotes();
							OptionMusic.optionmusic.SetDefaultNotes();
						}
					}
				}
				else
				{
					if (bSideQueued == false || Player.player.engine.burn)
					{
						oneBeatPassed = 1;
					}
				}
			}
			
			
			if (bSideQueued == true && Player.player.engine.burn == false)
			{
				// B-side changes wait for any beat 0 rather than a particular bar: the riser
				// starts there, and the swap happens at the next beat 0 after a nonzero beat.
				if ((int)channels[0].beat == 0)
				{
					if (riseAndHitPlayed == false)
					{
						channels[1].StartPlaying(scores[currentScoreIndex].clipGroups[1].variations[0], scores[currentScoreIndex].timeInfo, false);
						riseAndHitPlayed = true;
						oneBeatPassed = 0;
					}
					else if (oneBeatPassed == 1)
					{
						_bSideActive = _bSide;
						bSideQueued = false;
						variationNum = (_bSide? 1 : 0) % scores[currentScoreIndex].clipGroups[0].variations.Length;
						channels[0].StartPlaying(scores[currentScoreIndex].clipGroups[0].variations[variationNum], scores[currentScoreIndex].timeInfo, true);
					}
				}
				else
				{
					oneBeatPassed = 1;
				}
			}
			
			// While the player's time is slowed, volumes are recomputed on frames where channel
			// 0's sixteenth is 0, scaling both channels by VMath.Remap of the time scale; at
			// normal speed on even beats, channel 0 goes back to full level and channel 2's volume
			// is moved toward 0 by the unscaled frame time, then multiplied by the level.
			if ((int)channels[0].sixteenth == 0 && EventManager.playerTimeScale < 1.0f)
			{
				channels[0].volume = OptionMusic.music ? OptionMusic.musicLevel * VMath.Remap(0.25f, 1f, 0.5f, 1f, EventManager.playerTimeScale, 1f, false) : 0f;
				if (channels.Length > 2)
				{
					channels[2].volume = OptionMusic.music ? OptionMusic.musicLevel * VMath.Remap(0.75f, 1f, 1f, 0.0f, EventManager.playerTimeScale, 1f, false) : 0f;
				}
			}
			else if ((int)channels[0].beat % 2 == 0 && EventManager.playerTimeScale >= 1f)
			{
				channels[0].volume = OptionMusic.music ? OptionMusic.musicLevel : 0.0f;
				if (channels.Length > 2)
				{
					channels[2].volume = OptionMusic.music ? OptionMusic.musicLevel * (Mathf.MoveTowards(channels[2].volume, 0.0f, Time.unscaledDeltaTime)) : 0f;
				}
			}
			
			_scoreTime.UpdateTime();
			
			yield return null;
		}
		_mainThread = false;
	}
	
	void Start()
	{
		StartCoroutine(mainThread());
	
		
	}
	
	void Awake()
	{
		_superConductor = this;
		this._scoreTime = new ScoreTime();
		
	}
}
