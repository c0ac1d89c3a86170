/*
 * Plays one variation of a score on the object's AudioSource and reports the playback position in
 * beats, bars and sixteenths, derived from the clip time and the current TimeInfo. A quantized
 * StartPlaying while audio is playing only queues the variation; Update starts it once the whole
 * bar count changes or playback stops.
 */
using UnityEngine;

public class MusicChannel : MonoBehaviour
{
	MusicalScore.TimeInfo timeInfo;
	MusicalScore.Variation nextVariation;
	MusicalScore.TimeInfo nextTimeInfo;
	int nextFromBar;
	
	public float volume
	{
		get {return audio.volume;}
		set {audio.volume = value;}
	}
	
	float beats
	{
		get {return audio.time * timeInfo.tempo / 60f;}
	}
	
	float bars
	{
		get {return beats / timeInfo.signature_beatUnit;}
	}
	
	public float measure
	{
		get {return bars / timeInfo.signature_bar;}
	}
	
	public float bar
	{
		get {return bars % timeInfo.signature_bar;}
	}
	
	public float beat
	{
		get {return beats % timeInfo.signature_beatUnit;}
	}
	
	public float sixteenth
	{
		get {return (beats % 1) * 4;}
	}
	
	public void StartPlaying(MusicalScore.Variation variation, MusicalScore.TimeInfo info, bool quantized)
	{
		if (quantized && audio.isPlaying)
		{
			nextVariation = variation;
			nextTimeInfo = info;
			// Example: queued at bars 3.6, the switch happens when bars reaches 4.
			nextFromBar = (int)bars;
		}
		else
		{
			nextVariation = null;
			Play(variation, info);
		}
	}
	
	void Update()
	{
		if (nextVariation != null && (!audio.isPlaying || (int)bars != nextFromBar))
		{
			Play(nextVariation, nextTimeInfo);
			nextVariation = null;
		}
	}
	
	void Play(MusicalScore.Variation variation, MusicalScore.TimeInfo info)
	{
		timeInfo = info;
		audio.clip = variation.clip;
		audio.loop = variation.loop;
		audio.time = 0f;
		audio.Play();
	}
}
