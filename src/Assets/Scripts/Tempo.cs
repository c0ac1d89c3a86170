/*
 * Derives the current beat and measure from the attached audio's playback time and raises the
 * static onBeat event whenever the beat number changes. The static timing copy is refreshed only
 * at those changes.
 */
using UnityEngine;
using System.Collections;

public class Tempo : MonoBehaviour {

    static public Timing timing;
    public Timing _timing;
    public delegate void OnBeat();
    static public event OnBeat onBeat;

    [System.Serializable]
    public struct Timing {
        public float bpm;
        public int signature;
        public int beat;
        public bool isBeat;
        public int measure;
        public float kick;
    }

    void Awake()
    {
        timing = _timing;
        StartCoroutine(CheckTempo());   
    }

	IEnumerator CheckTempo()
    {
        // as long as the audio source is playing
        while (audio.isPlaying)
        {
            yield return null;
            int newBeat = _timing.beat;
            // At 120 bpm and signature 4, an audio time of 2.6 s gives floor(5.2) = 5, and 5 % 4 =
            // 1.
            _timing.beat = Mathf.FloorToInt(audio.time * _timing.bpm / 60) % _timing.signature;
            if (newBeat != _timing.beat)
            {
                if(_timing.beat == 0)
                {
                    _timing.measure += 1;
                }
                timing = _timing;
                if (onBeat != null)
                {
                    onBeat();
                }
            }
        }
    }
}
