/*
 * Keeps six score slots, one per DataID name. Each value is hidden in a 255-entry array of random
 * numbers and moves to a new random slot on every read or write. A plain copy and per-slot sign
 * flags detect outside edits and mark the slot compromised. The three high scores are loaded from
 * GhostPrefs. Changes to them raise _doSave, and the DelayedSave coroutine writes them back at
 * most about once a second. Any compromised slot blocks the write.
 */
using UnityEngine;
using System.Collections;

public class LocalData : MonoBehaviour
{
	public enum DataID {
		ringScore,
		ringHiScore,
		stuntScore,
		stuntHiScore,
		survivalTime,
		survivalHiTime
	};
	
	[System.Serializable]
	public class LData {
		public void Init()
		{
			scoreArray = new int[255];
			isNeg = new bool[255];
			
			isTracking = false;
			isSaved = false;
			compromised = false;
			
			for (int i = 0; i < scoreArray.Length; i++)
			{
				scoreArray[i] = Random.Range(-32768,32768);
				isNeg[i] = scoreArray[i] < 0;
			}
			// The real score starts at 0 in a random slot. Its sign flag is set false to match.
			scoreIndex = Random.Range(0,scoreArray.Length);
			isNeg[scoreIndex] = false;
			scoreArray[scoreIndex] = 0;
			plainTextScore = 0;
		}

		public override string ToString()
		{
			return string.Format ("compromised: {0} - plainText: {1}",compromised,plainTextScore);
		}
		
		public int score
		{
			get
			{
				Scramble();
				return scoreArray[scoreIndex];
			}
			set
			{
				Scramble();
				// Zero resets the score and positive values are added to it. A negative value
				// changes nothing but marks the slot compromised.
				if (value == 0)
				{
					scoreArray[scoreIndex] = 0;
				}
				else if (value < 0)
				{
					compromised = true;
				}
				else
				{
					scoreArray[scoreIndex] += value;
				}
				plainTextScore = scoreArray[scoreIndex];
				if (isSaved)
				{
					LocalData._doSave = true;
				}
			}
		}

		void Scramble()
		{
			// Flags tampering when the current slot's sign disagrees with its flag or with
			// plainTextScore, or when the destination slot's sign disagrees with its flag.
			compromised = compromised || (isNeg[scoreIndex] != (scoreArray[scoreIndex] < 0)) || (!(plainTextScore == scoreArray[scoreIndex])); 
			int new_index = Random.Range(0,scoreArray.Length);
			compromised = compromised || !(isNeg[new_index] == (scoreArray[new_index] < 0)); 
			scoreArray[new_index] = scoreArray[scoreIndex];
			isNeg[new_index] = false;
			// One time in three the old slot is nudged by −10 to 9 with its flag updated, so it no
			// longer matches the moved value.
			if( (Random.Range(0,3) == 0) && (new_index != scoreIndex))
			{
				scoreArray[scoreIndex] += Random.Range(-10,10);
				isNeg[scoreIndex] = scoreArray[scoreIndex] < 0;
			}
			scoreIndex = new_index;
		}
		
		int[] scoreArray;
		bool[] isNeg;
		int scoreIndex;
		
		public bool compromised;
		public int plainTextScore;
	
		public bool isTracking;
		public bool isSaved;
	
	};

	public LData[] lData;
	
	public static LocalData localData = null;
	
	private static bool _delayedSave;
	private static float saveDelay;
	private static bool _doSave;
	
	public void Save()
	{
		//if any entry is flagged as compromised, fail the save attempt
		for (int i = 0; i < localData.lData.Length; i++)
		{
			if (localData.lData[i].compromised)
			{
				return;
			}
		}

		GhostPrefs.SetInt(SteamStrato.betaMode ? "betaRingHiScore" : "ringHiScore", localData.lData[(int)LocalData.DataID.ringHiScore].score);
		GhostPrefs.SetInt(SteamStrato.betaMode ? "betaStuntHiScore" : "stuntHiScore", localData.lData[(int)LocalData.DataID.stuntHiScore].score);
		GhostPrefs.SetInt(SteamStrato.betaMode ? "betaBSideSurvivalTimeHiscore" : "bSideSurvivalTimeHiscore", localData.lData[(int)LocalData.DataID.survivalHiTime].score);
		GhostPrefs.Save();
	}
	
	public void Load()
	{
		localData.lData[(int)LocalData.DataID.ringHiScore].Init();
		localData.lData[(int)LocalData.DataID.stuntHiScore].Init();
		localData.lData[(int)LocalData.DataID.survivalHiTime].Init();
		
		if ((!SteamStrato.betaMode) || (!SteamStrato.betaNukeScores))
		{
			localData.lData[(int)LocalData.DataID.ringHiScore].score = GhostPrefs.GetInt(SteamStrato.betaMode ? "betaRingHiScore" : "ringHiScore", 0);
			localData.lData[(int)LocalData.DataID.stuntHiScore].score = GhostPrefs.GetInt(SteamStrato.betaMode ? "betaStuntHiScore" : "stuntHiScore", 0);
			localData.lData[(int)LocalData.DataID.survivalHiTime].score = GhostPrefs.GetInt(SteamStrato.betaMode ? "betaBSideSurvivalTimeHiscore" : "bSideSurvivalTimeHiscore", 0);
		}
		// Set only after loading, so the load writes above don't raise _doSave; later changes
		// will.
		localData.lData[(int)LocalData.DataID.ringHiScore].isSaved = true;
		localData.lData[(int)LocalData.DataID.stuntHiScore].isSaved = true;
		localData.lData[(int)LocalData.DataID.survivalHiTime].isSaved = true;
	}
	
	IEnumerator DelayedSave()
	{
		if (_delayedSave)
		{
			yield break;
		}
		_delayedSave = true;

		Load();

		_doSave = false;

		while (_delayedSave)
		{
			// Counts down the one-second gap left by the previous save before waiting for the next
			// change.
			while (saveDelay > 0.0f)
			{
				saveDelay = Mathf.MoveTowards(saveDelay, 0.0f, Time.deltaTime);
				yield return null;
			}
			
			while (!_doSave)
			{
				yield return null;
			}
			
			Save();
			
			saveDelay = 1.0f;
			_doSave = false;

			yield return null;
		}
	}
	
	void Awake(){
		localData = this;
		lData = new LData[System.Enum.GetNames(typeof(LocalData.DataID )).Length];
		for (int i = 0; i < lData.Length; i++)
		{
			lData[i] = new LData();
			lData[i].Init();
		}
		StartCoroutine(DelayedSave());
	}
}
