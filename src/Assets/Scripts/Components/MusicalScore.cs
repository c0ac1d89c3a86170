/*
 * Holds a song's timing (tempo, time signature, length in measures, drop bars) and its clip
 * groups, each a set of variations with a note scale, clip and loop flag; SuperConductor picks
 * groups by position 0, 1 and 2.
 */
using UnityEngine;

[System.Serializable]
public class MusicalScore : MonoBehaviour
{
	[System.Serializable]
	public enum ClipGroupType
	{
		mainLoop,
		riseAndHit,
		dubstep
	}
	
	[System.Serializable]
	public class TimeInfo
	{
		[System.Serializable]
		public struct Drop
		{
			public int bar;
		}
		public Drop[] drops;
		public float tempo = 120;
		public int signature_beatUnit = 4;
		public int signature_bar = 4;
		public int songMeasures = 120;
	}
	
	[System.Serializable]
	public class Variation
	{
		public OptionMusic.Note[] scale;
		public AudioClip clip;
		public bool loop;
	}
	
	[System.Serializable]
	public class ClipGroup
	{
		public Variation[] variations;
	}
	
	public TimeInfo timeInfo;
	public ClipGroup[] clipGroups;
}
