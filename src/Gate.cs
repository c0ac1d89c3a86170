/*
 * Drives one flight ring from activation to deactivation. OnEnable turns the ring to face the
 * player and starts RingThread. Each fixed step, RingThread picks and plays a note, fades the
 * volume, spins the bullseye while LaserHit keeps being set, and pulses the ring at the note's
 * pitch. Once touched or in the outro, fadeAlpha sinks below 0.125 and the ring turns itself off.
 * OnPlayerTouch scores once per activation while running: it tests for a bullseye, plays the hit
 * note through RingNoteManager and, in the "Endless" scene only, updates stunts, fuel and ring
 * score.
 */
using System;
using System.Collections;
using UnityEngine;

public class Gate : MonoBehaviour {
    public bool touched = false;
    /// <summary>
    /// Shared by every ring: once it passes the time a ring last chose its note, that ring chooses
    /// again.
    /// </summary>
    public static float noteTime = 0;
    private float fadeAlpha;
    public OptionMusic.Note _note;
    /// <summary>
    /// Flipped by each ring's Start, so consecutive rings get opposite bullseye spin directions.
    /// </summary>
    static private bool _bullsEyeSpinDirectionStatic;
    private bool _bullsEyeSpinDirection;
    private float _noteTimeSet;
    public Color _color;

    [SerializeField] private Transform _bullsEye;
    [SerializeField] private Transform _ring;

    public bool LaserHit;

    static Transform mainCamera;

    void Awake() {
        if (!mainCamera) {
            mainCamera = Camera.main.transform;
        }
    }

	// Use this for initialization
	void Start () {
        transform.parent = null;
        transform.localScale = Vector3.one;
        // OnEnable runs before Start on first activation, so the copied direction only takes
        // effect when the ring is enabled again.
        _bullsEyeSpinDirection = _bullsEyeSpinDirectionStatic;
        _bullsEyeSpinDirectionStatic = !_bullsEyeSpinDirectionStatic;
        _ring.renderer.material.color = _color;     
    }

    void OnEnable() {
        touched = false;
        // Starts above RingThread's 0.125 cutoff, so the loop runs and the volume rises toward 1.
        fadeAlpha = 0.2f;
        // Turns the ring so its up axis, the normal of its plane, points at the player.
        transform.rotation = Quaternion.FromToRotation(transform.up, Player.player.transform.position - transform.position) * transform.rotation;
        if (_bullsEyeSpinDirection) {
            transform.Rotate(Vector3.forward, 180);
        }
        StartCoroutine(RingThread());
    }

    void OnDisable() {
        fadeAlpha = 0;
    }

    void Destroy(){
        touched = true;
        gameObject.SetActive(false);
    }

    float NoteToHz(OptionMusic.Note note) {
        // Each step of the enum value is one equal-tempered semitone (ratio 2^(1/12)) from 440 Hz:
        // value 2 gives 440 Hz, value 14 gives 880 Hz.
        int noteValue = (int)note - 2;
        return 440 * Mathf.Pow(1.0594631f, noteValue);
    }

    void SetRingNote() {
        if (OptionMusic.optionmusic.ringNoteCount > 0) {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // ringNoteCount - 1.
            _note = OptionMusic.optionmusic.ringNoteList[UnityEngine.Random.Range(0, OptionMusic.optionmusic.ringNoteCount)];
            audio.clip = OptionMusic.optionmusic.ringSing[(int)_note];
            audio.volume = 1;
            // The 0.1 s margin keeps a noteTime set just after this pick from starting another
            // pick.
            _noteTimeSet = Time.time + .1f;
        } else {
            audio.clip = null;
            audio.Stop();
        }

    }

    public void OnPlayerTouch(Player player) {
 
        // touched is cleared only in OnEnable, so a ring scores once per activation.
        if (EventManager.gamestage != EventManager.GameStage.running || touched) return;
        
        touched = true;

        //Bullseye?
        bool bullseye = false;
        Vector3 bullseyeIntersection;
        // A bullseye means the line from the player along its velocity meets the ring's plane
        // within 2 units of the centre.
        if (VMath.LinePlaneIntersection(out bullseyeIntersection, player.transform.position, player.rigidbody.velocity.normalized, transform.up, transform.position)){
            bullseye = ((bullseyeIntersection - transform.position).magnitude < 2);
        }

        RingNoteManager.ringnotemanager.PlayRingNote(transform.position, _note, bullseye);

        // The hit note plays in every scene, but scoring, fuel and stats change only in this one.
        if (Application.loadedLevelName == "Endless") {
            // Adds one life to the stunt chain, up to 3.
            if (StuntTracker.stuntTracker) StuntTracker.stuntTracker.stuntChainLife = Mathf.Min(3, StuntTracker.stuntTracker.stuntChainLife + 1);

            if (bullseye) {
                if (player.engine.burn) {
                    StuntTracker.stuntTracker.AddStuntScore(StuntTracker.StuntType.BoostedBullsEye);  
                    StuntTracker.stuntTracker._statistics[(int)StuntTracker.StuntType.BoostedBullsEye].displayScore = StuntTracker.stuntTracker._statistics[(int)StuntTracker.StuntType.BoostedBullsEye].score;
                    StuntTracker.ach_BurnBullsEyes ++;
                } else {
                    StuntTracker.stuntTracker.AddStuntScore(StuntTracker.StuntType.BullsEye);
                    StuntTracker.stuntTracker._statistics[(int)StuntTracker.StuntType.BullsEye].displayScore = StuntTracker.stuntTracker._statistics[(int)StuntTracker.StuntType.BullsEye].score;
                }
                
                if (player.engine.burn) {
                    // The step equals maxFuel, so a boosted bullseye fills the tank in one go.
                    Player.player.engine.fuel = Mathf.MoveTowards(Player.player.engine.fuel, Player.player.engine.maxFuel, Player.player.engine.maxFuel);
                }

                if (SteamStrato.betaMode && SteamStrato.betaBSideCheat) {
                    player.gudSkrub = 10f;
                } else 
                if (SuperConductor._bSideActive) {
                    player.gudSkrub += 5f;
                } else {
                    player.gudSkrub += StuntTracker.stuntsPulled * 0.15f + StuntTracker.stuntTracker.transitionCount * .3f + StuntTracker.stuntTracker.dangerPay * .2f;
                }
            } else {
                if (SuperConductor._bSideActive) {
                    Player.player.gudSkrub += (2f + StuntTracker.stuntsPulled * 0.25f + StuntTracker.stuntTracker.transitionCount * .25f + StuntTracker.stuntTracker.dangerPay * .25f);
                }
                if (player.engine.burn) {
                    // A plain ring hit while boosting refills at most a fifth of maxFuel.
                    Player.player.engine.fuel = Mathf.MoveTowards(Player.player.engine.fuel, Player.player.engine.maxFuel, Player.player.engine.maxFuel * .2f);
                }
            }

            // Worked values: boosted bullseye 25, plain bullseye 5, other hit 1, each doubled in
            // B-side, so a boosted B-side bullseye gives 50 before burnBonus.
            int baseScore = (bullseye ? (player.engine.burn ? 25 : 5) : 1) * (SuperConductor._bSideActive ? 2 : 1);
			
            player.ringScore += (player.burnBonus + baseScore);
            if (LocalData.localData) {
                LocalData.localData.lData[(int)LocalData.DataID.ringScore].score = player.burnBonus + baseScore;
                // Each touch writes its gained points to the ring-score entry; the high-score
                // entry gets them as well once it is tracking.
                if (LocalData.localData.lData[(int)LocalData.DataID.ringHiScore].isTracking) {
                    LocalData.localData.lData[(int)LocalData.DataID.ringHiScore].score = player.burnBonus + baseScore;
                } else {
                    if (LocalData.localData.lData[(int)LocalData.DataID.ringScore].score > LocalData.localData.lData[(int)LocalData.DataID.ringHiScore].score) {
                        LocalData.localData.lData[(int)LocalData.DataID.ringHiScore].isTracking = true;
                        LocalData.localData.lData[(int)LocalData.DataID.ringHiScore].score = 0;
                        LocalData.localData.lData[(int)LocalData.DataID.ringHiScore].score = LocalData.localData.lData[(int)LocalData.DataID.ringScore].score;
                    }
                }
            }

            if (player.engine.burn) {
                // Raised after scoring, so the larger bonus counts from the next ring on.
                player.burnBonus += (bullseye ? 10 : 1) * (SuperConductor._bSideActive ? 2 : 1);
            }

            if (player.engine.fuel > 0) {
                // Any fuel above zero gains another 0.25, on top of the bullseye or boost refills.
                player.engine.fuel = Mathf.MoveTowards(player.engine.fuel, player.engine.maxFuel, .25f);
            }

            InteractiveMusic.playAccent = true;
        } 

    }
	
    IEnumerator RingThread() {
        _bullsEye.renderer.material.color = new Color(_color.r, _color.g, _color.b, 0);
        yield return null;
        float distanceFade = 1;
        SetRingNote();
        _ring.transform.localScale = Vector3.one;
        float rotationRate = .1f;
        float maxRotationRate = 1200;
        Color ringColor = Color.clear;
        bool reCalcBullseye = false;
        // Ends once the ring is inactive or has faded out; either way the tail stops the sound and
        // turns the ring off.
        while (gameObject.activeInHierarchy && fadeAlpha > .125f) {

            if (_noteTimeSet < noteTime) {
                SetRingNote();
            }

            //this will rotate the bullseye when the player hits an adjacent ring
            if (LaserHit) {
                // LaserHit is cleared every step, so the spin keeps speeding up only while
                // something sets it again; otherwise it slows by 1200 a second.
                reCalcBullseye = !(rotationRate == maxRotationRate);
                rotationRate = Mathf.Lerp(rotationRate, maxRotationRate, Time.deltaTime * 24);
                LaserHit = false;
            } else {
                reCalcBullseye = !(rotationRate == 0);
                rotationRate = Mathf.MoveTowards(rotationRate, 0 , Time.deltaTime * 1200);
            }

            audio.volume = EventManager.paused ? 0 : fadeAlpha;
            audio.pitch = EventManager.gameTimeScale;

            yield return new WaitForFixedUpdate();

            // With a lerp factor of 0.2, a touched ring goes from 1 to below 0.125 in about ten
            // steps.
            fadeAlpha = Mathf.Lerp(fadeAlpha, (EventManager.gamestage == EventManager.GameStage.outro || touched) ? 0 : 1, Time.deltaTime * 10);
            
            if (reCalcBullseye) {
                _bullsEye.Rotate(_bullsEye.forward, Time.deltaTime * rotationRate, Space.World);
                _bullsEye.renderer.material.color = Color.Lerp(_color, Color.white, Mathf.InverseLerp(0,maxRotationRate, rotationRate));
                _bullsEye.renderer.material.SetFloat("_XFade", Mathf.InverseLerp(0, maxRotationRate, rotationRate));
            }

            if (!audio.isPlaying) {
                // Sound plays only within 30 units of the player.
                if (((Player.player.transform.position - transform.position).magnitude) < 30) {
                    audio.Play();
                }
            } else {
                if (((Player.player.transform.position - transform.position).magnitude) > 30) {
                    audio.Stop();
                } else {
                    // Scale swings at most 2.5% either way at full volume.
                    _ring.transform.localScale = Vector3.one * (1 + (Mathf.Sin(Time.time * NoteToHz(_note) * .0625f) * audio.volume * .025f));
                }
            }
        }
        audio.Stop();
        // Deactivates rather than destroys; a later OnEnable resets touched and starts the
        // coroutine again.
        Destroy();
    }
}
