/*
 * Drives a layered music track from game state, running as a coroutine that ticks once per frame.
 * A smoothed stage value, taken from ProximityManager's visibleProximity, crossfades four stage
 * sources. The player's ring score crossfades between the plain set and the "b" set. A separate
 * accent source is faded in on request, aligned to one of 16 equal slots of its clip. All sources
 * are started or stopped together according to the music option and pause state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InteractiveMusic : MonoBehaviour {
	public AudioSource stage0, stage1, stage2, stage3;
	public AudioSource stage0b, stage1b, stage2b, stage3b;
	public AudioSource accent;
	public float stage;
	private bool accentQueued;
	/// <summary>
	/// Static, so this flag is shared by every instance.
	/// </summary>
	private static bool accentPlaying;
	/// <summary>
	/// Set to true to request an accent; it is consumed and cleared on the next tick.
	/// </summary>
	public static bool playAccent = false;
	private float nextAccent;
	private float accentLength;
	private bool isMusicPlaying;
	public Transform player;
	// Use this for initialization
	void Start () {
		// The accent clip is split into 16 equal slots, and accents start only on slot boundaries.
		accentLength = accent.audio.clip.length / 16f;
		isMusicPlaying = false;
		StartCoroutine(InteractiveMusic_Thread());
	}

	IEnumerator InteractiveMusic_Thread(){
		float newStage = 0.0f;
		while(true){
			yield return null;
			
					newStage = Mathf.Clamp(ProximityManager.proximitymanager.visibleProximity, 0f, 1f);
				// Moves stage part of the way toward the target each frame, using unscaled time so
				// it also follows while the game is slowed.
				stage = Mathf.Lerp(stage, newStage, Time.unscaledDeltaTime);
						// Full at ringScore 125 or below and silent at 150 or above, the mirror of
						// stageb_mix below.
						float stage_mix = Mathf.InverseLerp(150, 125, Player.player.ringScore) * OptionMusic.musicLevel;
						// Each layer covers a band of stage, and neighbouring bands overlap. At
						// stage 0.4, stage0 is 0.5, stage1 is about 0.67 and stage2 is about 0.33.
						// Multiplying by timeScale silences every layer when timeScale is 0.
						stage0.volume = Mathf.InverseLerp(0.45f, 0.35f, stage) * Time.timeScale * stage_mix;
						stage1.volume = (Mathf.InverseLerp(0.15f, 0.35f, stage) - Mathf.InverseLerp(0.35f, 0.50f, stage)) * Time.timeScale * stage_mix;
						stage2.volume = (Mathf.InverseLerp(0.35f, 0.50f, stage) - Mathf.InverseLerp(0.65f, 0.80f, stage)) * Time.timeScale * stage_mix;
						stage3.volume = Mathf.InverseLerp(0.65f, 0.90f, stage) * Time.timeScale * stage_mix;
						
						float stageb_mix = Mathf.InverseLerp(125, 150, Player.player.ringScore) * OptionMusic.musicLevel;
						stage0b.volume = Mathf.InverseLerp(0.45f, 0.35f, stage) * Time.timeScale * stageb_mix;
						stage1b.volume = (Mathf.InverseLerp(0.15f, 0.35f, stage) - Mathf.InverseLerp(0.35f, 0.50f, stage)) * Time.timeScale * stageb_mix;
						stage2b.volume = (Mathf.InverseLerp(0.35f, 0.50f, stage) - Mathf.InverseLerp(0.65f, 0.80f, stage)) * Time.timeScale * stageb_mix;
						stage3b.volume = Mathf.InverseLerp(0.65f, 0.90f, stage) * Time.timeScale * stageb_mix;

						if (playAccent){
							// Rounds the current play position up to the next slot. For example,
							// with a 32 s clip each slot is 2 s, so time 5.1 gives slot 3 and
							// nextAccent 6. The modulo wraps slot 16 back to 0.
							int nextAccentPoint = (Mathf.CeilToInt(accent.audio.time / accentLength)) % 16;
							nextAccent = ((float) nextAccentPoint) * accentLength;
							accentQueued = true;
							playAccent = false;
						}
						// Fires only once playback is inside the target slot, [nextAccent,
						// nextAccent + accentLength).
						if (accentQueued && accent.audio.time < nextAccent + accentLength && accent.audio.time >= nextAccent){
							accentQueued = false;
							accentPlaying = true;
							accent.audio.volume = Time.timeScale * OptionMusic.musicLevel;
						} else {
							// An accent that is still audible while another one is queued stays
							// marked as playing.
							if (accentQueued && accent.audio.volume > 0.0f){
								accentPlaying = true;
							}
						}
						if (!accentQueued && accentPlaying) {
							// Ends the accent once playback leaves its slot. When the slot reaches
							// the clip end, the end is detected by time wrapping back below
							// nextAccent.
							if ((nextAccent + accentLength < accent.audio.clip.length && accent.audio.time >= nextAccent + accentLength) || (nextAccent + accentLength >= accent.audio.clip.length && accent.audio.time < nextAccent)) {
								accentPlaying = false;
							}
						}
						// Fades at 3 units per second toward the target volume, so a full fade
						// takes about a third of a second.
						accent.audio.volume = Mathf.MoveTowards(accent.audio.volume, (accentPlaying ? OptionMusic.musicLevel * Time.timeScale : 0.0f),Time.unscaledDeltaTime * 3.0f);
			
			
					// Stops only after every layer has faded almost to silence, so turning music
					// off or pausing does not cut the sound abruptly.
					if ((!OptionMusic.music || EventManager.paused) && isMusicPlaying && stage0.volume + stage1.volume + stage2.volume + stage3.volume + stage0b.volume + stage1b.volume + stage2b.volume + stage3b.volume + accent.volume < 0.005f){
							stage0.Stop();
							stage1.Stop();
							stage2.Stop();
							stage3.Stop();
							stage0b.Stop();
							stage1b.Stop();
							stage2b.Stop();
							stage3b.Stop();
							accent.Stop();
							isMusicPlaying = false;
						} else if (OptionMusic.music && !isMusicPlaying && !EventManager.paused){
							// All nine sources start in the same frame, so their play positions
							// begin together.
							stage0.Play();
							stage1.Play();
							stage2.Play();
							stage3.Play();
							stage0b.Play();
							stage1b.Play();
							stage2b.Play();
							stage3b.Play();
							accent.Play();
							isMusicPlaying = true;
						}
		}
	}
}
