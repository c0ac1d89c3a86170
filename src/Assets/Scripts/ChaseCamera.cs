// Put this script on your Camera. Have it track a GameObject that you are assigning through the inspector.

using UnityEngine;
using System;
using TDx.TDxInput;
/// <summary>
/// Each frame Update moves the camera, then sets audio, dust particles, shake and the sky, fog and
/// light colours, in that order; shake comes after positioning so its random rotation is layered on
/// the rotation just set. In chase mode the camera sits at the target minus ChaseOffset and looks
/// at the target plus ChaseLookOffset; otherwise it glides toward goals given in the player's local
/// space.
/// </summary>
public class ChaseCamera : MonoBehaviour
{
    /// <summary>
    /// Static handle to this camera, assigned in Awake; the instance that woke last holds it.
    /// </summary>
    public static ChaseCamera chasecamera;

    public Transform ChaseTarget;

    /// <summary>
    /// With chaseLock set and chaseOverride clear, SetCameraPosition follows ChaseTarget through
    /// the chase offsets; in any other case it eases toward tempGoalPos and tempAimPos.
    /// </summary>
    public bool chaseLock = true;

    public bool chaseOverride = false;
    /// <summary>
    /// When false, the ideal up vector is flipped whenever the target's up points below the
    /// horizon; when true the target's up is used as is.
    /// </summary>
    public bool noGimbalLock = false;

    private Vector3 ChaseOffset = Vector3.zero;
    private Vector3 ChaseLookOffset = Vector3.zero;
    private Vector3 ChaseLookUp = Vector3.up;

    public Vector3 CameraPosition = Vector3.zero;

    /// <summary>
    /// Goal up, position, aim point and field of view used outside chase mode; the three vectors
    /// are in the player's local space and are turned into world space each frame.
    /// </summary>
    public Vector3 tempGoalUp;
    public Vector3 tempGoalPos;
    public Vector3 tempAimPos;
    public float tempFOV;

    public AudioReverbZone audioreverbzone;

    /// <summary>
    /// Values written to rumbleQueue and vibrationQueue are added once by the next
    /// SetCameraVibration and then cleared, while rumble and vibration decay toward zero.
    /// </summary>
    public float rumble = 0f;
    public float vibration = 0f;
    public float rumbleQueue = 0f;
    public float vibrationQueue = 0f;

    public Electron electronController;

    public SimplexNoiseGenerator simplex;

    public Light KeyLight;
    public Light BounceLight;

    public ParticleSystem skyParticles;
    private Color skyParticleColor;

    [SerializeField]
    private GameObject DarkSpotBG;
    /// <summary>
    /// Runs from 0 to 1; at 5 per unscaled second a full fade of the dark backdrop takes 0.2
    /// seconds, even with the time scale at zero.
    /// </summary>
    private float backgroundDimmingAlpha = 0;

    public float DarkSpotBGDepthOffset = 0;

    public Vignetting vignetFX;
    private SunShafts sunShafts;
    [SerializeField]
    private Material pillarMaterial;

    /// <summary>
    /// Starts true so the first colour pass also recomputes the profiles;
    /// SetCameraColorThemeAndBlackout clears it after calling GetColorScheme.
    /// </summary>
    public bool colorSchemeChanged = true;

    /// <summary>
    /// Light level from 0 to 1: scales fog distances and fades the horizon and ambient colours
    /// toward the ground colour and both lights toward black.
    /// </summary>
    public float lightMult = 1;

    /// <summary>
    /// Copies of the chase offsets kept during normal chasing; while paused or overridden they
    /// drift toward the ideal offsets and the live offsets ease toward them, giving two stages of
    /// smoothing.
    /// </summary>
    private Vector3 chaseOffsetBookmark;
    private Vector3 chaseLookOffsetBookmark;
    private Vector3 chaseLookUpBookmark;

    void Awake()
    {
        DarkSpotBGDepthOffset = 0;

        chasecamera = this;

        RenderSettings.fog = true;

        audioreverbzone = GetComponent<AudioReverbZone>();

        simplex = new SimplexNoiseGenerator("randomskyseed");

        sunShafts = GetComponent<SunShafts>();

        // Base colour that SetCameraDustPFX blends toward white as bSide rises.
        skyParticleColor = skyParticles.startColor;
    }

    void Start()
    {
        // Sets colour profiles first; the 50 degree FOV matches the low end of the speed-based FOV
        // range in chase mode.
        GetColorScheme();
        tempGoalUp = Vector3.up;
        tempGoalPos = Vector3.zero;
        tempAimPos = Vector3.zero;
        ChaseLookUp = transform.up;

        tempFOV = 50;

        chaseLock = true;
        chaseOverride = false;

        backgroundDimmingAlpha = 0;

        NoiseAndGrain grainFX = Camera.main.GetComponent<NoiseAndGrain>();
        // linearOrGamma equal to 0 selects weaker grain and a half-strength electron effect;
        // Camera.main must carry a NoiseAndGrain component.
        grainFX.intensityMultiplier = ColourManager.linearOrGamma == 0 ? 0.33f : 0.75f;

        electronController._effectAmount = ColourManager.linearOrGamma == 0 ? 0.5f : 1f;

        audio.Play();
    }

    void OnGameStageChanged() {
        if (ColourManager.colourManager) {
            // ProfileA is set to 1 while running and 0 otherwise; the flag makes the next colour
            // pass recompute both profiles from the ring score.
            ColourManager.colourManager.ProfileA = (EventManager.gamestage == EventManager.GameStage.running) ? 1 : 0;
        }

        colorSchemeChanged = true;
    }

    void OnEnable() {
        EventManager.onUnPause += OnUnPause;
        EventManager.onGameStageChanged += OnGameStageChanged;
    }

    void OnDisable() {
        EventManager.onUnPause -= OnUnPause;
        EventManager.onGameStageChanged -= OnGameStageChanged;
    }

    private void OnUnPause() {
        GUIMain.dimBackground = false;
    }

    private void UIBackgroundDimmingFX()
    {
        backgroundDimmingAlpha = Mathf.MoveTowards(backgroundDimmingAlpha, GUIMain.dimBackground ? 1 : 0, Time.unscaledDeltaTime * 5);

        // In chase mode the backdrop sits just past the near clip plane; otherwise it sits 0.1
        // units beyond the player's distance plus DarkSpotBGDepthOffset, e.g. a player 5 units
        // away and offset 0 give depth 5.1, so the player stays in front of it.
        DarkSpotBG.transform.localPosition = new Vector3(0, 0, (chaseLock && !chaseOverride) ? Camera.main.nearClipPlane + 0.05f : (Camera.main.transform.position - Player.player.transform.position).magnitude + 0.1f + DarkSpotBGDepthOffset);

        // Hidden at alpha 0; at full dimming the colour is black at alpha 0.5, so the scene is
        // only half covered.
        DarkSpotBG.renderer.enabled = backgroundDimmingAlpha > 0;
        DarkSpotBG.renderer.material.color = Color.Lerp(Color.clear, Color.black, backgroundDimmingAlpha * 0.5f);
    }

    private void SetCameraAudio() {
        // Pitch target is timeScale times a value from 0.5 at rest to 1.5 at speed 80 (1.0 at
        // speed 40); volume target is the cube of speed over 100, e.g. 0.125 at speed 50; both
        // ease at 3 per unscaled second.
        audio.pitch = Mathf.Lerp(audio.pitch, Time.timeScale * Mathf.Lerp(0.5f, 1.5f, ChaseTarget.rigidbody.velocity.magnitude * 0.0125f), Time.unscaledDeltaTime * 3f);
        audio.volume = Mathf.Lerp(audio.volume, Mathf.Pow(Mathf.Lerp(0, 1, ChaseTarget.rigidbody.velocity.magnitude * 0.01f), 3f), Time.unscaledDeltaTime * 3);

        // pr is (1 - rawProximity) cubed: rawProximity 0 gives 1 and the second value of each Lerp
        // below, 1 gives 0 and the first; rawProximity 0.5 gives 0.125.
        float pr = Mathf.Pow(Mathf.Lerp(1, 0, ProximityManager.proximitymanager.rawProximity), 3f);
        audioreverbzone.room = (int)Mathf.Lerp(-1000, -1000, pr);
        audioreverbzone.roomHF = (int)Mathf.Lerp(-270, 0, pr);
        audioreverbzone.roomLF = (int)Mathf.Lerp(0, 0, pr);
        audioreverbzone.decayTime = Mathf.Lerp(1.49f, 2.91f, pr);
        audioreverbzone.decayHFRatio = Mathf.Lerp(0.86f, 1.3f, pr);
        audioreverbzone.reflections = (int)Mathf.Lerp(-1204, -602, pr);
        audioreverbzone.reflectionsDelay = Mathf.Lerp(0.007f, 0.015f, pr);
        audioreverbzone.reverb = (int)Mathf.Lerp(-4, -302, pr);
        audioreverbzone.reverbDelay = Mathf.Lerp(0.011f, 0.022f, pr);
        audioreverbzone.HFReference = Mathf.Lerp(5000, 5000, pr);
        audioreverbzone.LFReference = Mathf.Lerp(250, 250, pr);
        audioreverbzone.roomRolloffFactor = Mathf.Lerp(0, 0, pr);
        audioreverbzone.diffusion = Mathf.Lerp(100, 100, pr);
        audioreverbzone.density = Mathf.Lerp(100, 100, pr);
    }

    private void SetCameraPosition() {
        float dampener = chaseOverride ? 3 : 1;

        if (chaseLock && !chaseOverride) {
            // First person snaps the camera to the target's pose and ignores the offsets.
            if (OptionFirstPerson.isFirstPerson) {
                transform.position = ChaseTarget.position;
                transform.rotation = ChaseTarget.rotation;
            }
            else {
                transform.position = ChaseTarget.position - ChaseOffset;
                transform.LookAt(ChaseTarget.position + ChaseLookOffset, ChaseLookUp);
            }

            // Target FOV goes from 50 at rest to maxFOV at speed 32 or more (halfway at 16), or is
            // maxFOV when staticFOV is set, then eased at 5 per unscaled second.
            camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, Mathf.Lerp(50, OptionFOV.maxFOV, OptionFOV.staticFOV ? 1 : Mathf.InverseLerp(0, 32, ChaseTarget.rigidbody.velocity.magnitude)), Time.unscaledDeltaTime * 5f);
        }
        else {
            // Lerp alone slows as the gap shrinks; the MoveTowards step adds a fixed minimum speed
            // so the camera actually arrives. The rotation and FOV below use the same pair, all
            // three times faster under override.
            transform.position = Vector3.Lerp(transform.position, Player.player.transform.TransformPoint(tempGoalPos), Time.unscaledDeltaTime * 5 * dampener);
            transform.position = Vector3.MoveTowards(transform.position, Player.player.transform.TransformPoint(tempGoalPos), Time.unscaledDeltaTime * 0.05f * dampener);

            // LookAt only computes the goal rotation qb; the camera is then turned from its
            // previous rotation qa toward it by a blend plus at least 5 degrees per unscaled
            // second.
            Quaternion qa = transform.rotation;
            transform.LookAt(Player.player.transform.TransformPoint(tempAimPos), Player.player.transform.TransformDirection(tempGoalUp));
            Quaternion qb = transform.rotation;
            transform.rotation = Quaternion.Lerp(qa, qb, Time.unscaledDeltaTime * 15);

            transform.rotation = Quaternion.RotateTowards(transform.rotation, qb, Time.unscaledDeltaTime * 5);
            
            camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, tempFOV, Time.unscaledDeltaTime * 5);
            camera.fieldOfView = Mathf.MoveTowards(camera.fieldOfView, tempFOV, Time.unscaledDeltaTime * 1f);

            // Rebuilds the chase offsets from where the camera really is, so returning to chase
            // mode starts from this pose without a jump.
            ChaseOffset = ChaseTarget.position - transform.position;
            ChaseLookOffset = Player.player.transform.TransformPoint(tempAimPos) - ChaseTarget.position;
        }

        // Chase distance shrinks as FOV widens: FOV 30 or less gives 3 units, 140 or more gives
        // 0.25, 85 gives about 1.9 (0.5 raised to 0.75 is about 0.59). The small down component
        // puts the camera slightly above the target, since the camera sits at target minus offset.
        Vector3 idealCamOffset = (ChaseTarget.forward - ChaseTarget.up * 0.125f) * Mathf.Lerp(0.25f, 3f, Mathf.Pow(Mathf.InverseLerp(140f, 30f, camera.fieldOfView), 0.75f));
        // The look point leads the target by its speed in units, never less than 1.
        Vector3 idealLookOffset = ChaseTarget.forward * Mathf.Max(1f, ChaseTarget.rigidbody.velocity.magnitude);
        // Mathf.Sign returns 1 for 0, so a target whose up has y exactly 0 keeps its up.
        Vector3 idealUp = noGimbalLock ? ChaseTarget.up : Mathf.Sign(ChaseTarget.up.y) * ChaseTarget.up;

        if (!EventManager.paused && !chaseOverride) {
            // The offset follows faster at higher speed: rate is (speed + 1) / 16 per unscaled
            // second, e.g. 1 at speed 15; the look offset rate never drops below 1.25.
            ChaseOffset = Vector3.Lerp(ChaseOffset, idealCamOffset, Time.unscaledDeltaTime * (ChaseTarget.rigidbody.velocity.magnitude + 1f) * 0.0625f);
            ChaseLookOffset = Vector3.Lerp(ChaseLookOffset, idealLookOffset, Time.unscaledDeltaTime * Mathf.Max(ChaseTarget.rigidbody.velocity.magnitude, 10f) * 0.125f);
            // The up goal blends from the target's own up, when it is on its side, to idealUp,
            // when it is level or inverted, by the absolute dot of its up with world up.
            ChaseLookUp = Vector3.Slerp(ChaseLookUp, Vector3.Slerp(ChaseTarget.up, idealUp, Mathf.Abs(Vector3.Dot(ChaseTarget.up, Vector3.up))), Time.unscaledDeltaTime);

            chaseOffsetBookmark = ChaseOffset;
            chaseLookOffsetBookmark = ChaseLookOffset;
            chaseLookUpBookmark = ChaseLookUp;
        }
        else {
            // Bookmarks ease toward the ideal values and the live offsets ease toward the
            // bookmarks; the up vector turns at 0.25 per unscaled second when the target is on its
            // side up to 3 when level or inverted.
            chaseOffsetBookmark = Vector3.Lerp(chaseOffsetBookmark, idealCamOffset, Time.unscaledDeltaTime * dampener);
            chaseLookOffsetBookmark = Vector3.Lerp(chaseLookOffsetBookmark, idealLookOffset, Time.unscaledDeltaTime);
            chaseLookUpBookmark = Vector3.Lerp(chaseLookUpBookmark, idealUp, Time.unscaledDeltaTime);

            ChaseOffset = Vector3.Lerp(ChaseOffset, chaseOffsetBookmark, Time.unscaledDeltaTime * 2 * dampener);
            ChaseLookOffset = Vector3.Lerp(ChaseLookOffset, chaseLookOffsetBookmark, Time.unscaledDeltaTime);
            ChaseLookUp = Vector3.Slerp(ChaseLookUp, chaseLookUpBookmark, Time.unscaledDeltaTime * Mathf.Lerp(0.25f, 3f, Mathf.Abs(Vector3.Dot(ChaseTarget.up, Vector3.up))) * dampener);
        }

        CameraPosition = transform.position;
    }

    private void SetCameraDustPFX() {
        // Speed times 0.0125 reaches 1 at speed 80: emission 0 to 500, lifetime 1 to 0.25 and
        // start speed 1 to 5; at speed 40 emission is 250.
        skyParticles.emissionRate = Mathf.Lerp(0f, 500f, ChaseTarget.rigidbody.velocity.magnitude * 0.0125f);
        skyParticles.startLifetime = Mathf.Lerp(1f, 0.25f, ChaseTarget.rigidbody.velocity.magnitude * 0.0125f);
        skyParticles.startSpeed = Mathf.Lerp(1f, 5f, ChaseTarget.rigidbody.velocity.magnitude * 0.0125f);
        skyParticles.startColor = Color.Lerp(skyParticleColor, Color.white, electronController.bSide);
    }

    private void SetCameraVibration() {
        // Each value decays by a 15-per-second blend plus a flat 20 per unscaled second, so it
        // reaches zero.
        rumble = Mathf.Lerp(rumble, 0, Time.unscaledDeltaTime * 15);
        rumble = Mathf.MoveTowards(rumble, 0, Time.unscaledDeltaTime * 20);
        vibration = Mathf.Lerp(vibration, 0, Time.unscaledDeltaTime * 15);
        vibration = Mathf.MoveTowards(vibration, 0, Time.unscaledDeltaTime * 20);

        rumble += rumbleQueue;
        vibration += vibrationQueue;

        // The cap is 10 but the shake below uses at most 1, so values above 1 hold full shake for
        // longer while they decay.
        rumble = Mathf.Clamp(rumble, 0, 10);
        vibration = Mathf.Clamp(vibration, 0, 10);

        // Random Euler offset of up to 1.25 degrees for rumble and 0.125 for vibration, scaled by
        // timeScale so there is no shake when time is stopped.
        transform.rotation = transform.rotation * Quaternion.Euler(Time.timeScale * 1.25f * UnityEngine.Random.insideUnitSphere * Mathf.Min(rumble, 1f) + Time.timeScale * 0.125f * UnityEngine.Random.insideUnitSphere * Mathf.Min(vibration, 1f));

        rumbleQueue = 0;
        vibrationQueue = 0;
    }

    private void GetColorScheme() {
        if (!ColourManager.colourManager)
            return;

        // Outside the running stage both profiles are 0; while running, ProfileB uses the score 30
        // points ahead of ProfileA, and the crossfade rises from 0 when the score's last two
        // digits reach 70 to 1 at 100, e.g. ring score 185 gives 85 and a crossfade of 0.5.
        if (EventManager.gamestage != EventManager.GameStage.running) {
            ColourManager.colourManager.ProfileA = 0;
            ColourManager.colourManager.ProfileB = 0;
        }
        else {
            ColourManager.colourManager.ProfileA = Mathf.Max(0, Player.player.ringScore / 100) + 1;
            ColourManager.colourManager.ProfileB = (Player.player.ringScore + 30) / 100 + 1;

            float lerp = Mathf.InverseLerp(70f, 100f, (Player.player.ringScore % (100)));

            ColourManager.colourManager.CrossfadeProfiles(lerp);
        }
    }

    private void SetCameraColorThemeAndBlackout() {
        if (SuperConductor._bSideActive) {
            // With B-side on, bSide moves at 1 per unscaled second toward gudSkrub clamped to 0..1
            // plus the score pulse; with it off, bSide copies the player's pulse directly.
            electronController.bSide = Mathf.MoveTowards(electronController.bSide, Mathf.Clamp(Player.player.gudSkrub, 0f, 1f) + ScoreHUD.scorePulse, Time.unscaledDeltaTime);

            // Active B-side adds 1 to the shell radius, e.g. bSide 0.5 gives 2.5 here against 1.5
            // in the other branch.
            electronController.bSideShellRadius = electronController.bSide * 3 + 1;
            electronController.bSideShellWidth = 3f;
        }
        else {
            electronController.bSide = Player.player._bSidePulse;

            electronController.bSideShellRadius = electronController.bSide * 3f;
            electronController.bSideShellWidth = 3f;
        }

        electronController._effectAmount = ColourManager.linearOrGamma == 0 ? 0.5f : 1f;

        electronController.sampleDist = Mathf.Lerp(0.5f, 1f, electronController.bSide);

        float outer = 30f;
        float inner = 50f;

        // fv uses forward speed only (velocity along the player's facing): 0 at 30 or less, 1 at
        // 50 or more, squared; e.g. forward speed 40 gives 0.25 and vignette intensity about 1.49.
        float fv = Mathf.Pow(Mathf.InverseLerp(outer, inner, Vector3.Dot(Player.player.rigidbody.velocity.normalized, Player.player.transform.forward) * Player.player.rigidbody.velocity.magnitude), 2f);
        vignetFX.intensity = Mathf.Lerp(0.65f, 4, fv);
        vignetFX.blur = Mathf.Lerp(0.75f, 1.75f, fv);
        vignetFX.blurDistance = Mathf.Lerp(2.5f, 3.25f, fv);
        vignetFX.chromaticAberration = Mathf.Lerp(5, 25, fv);

        // Only the high- and low-quality glow modes are tuned; any other mode is left as is.
        if (OptionGlow._optionGlow.glowmode == OptionGlow.GlowMode.highQuality) {
            OptionGlow._optionGlow._bloom.bloomIntensity = Mathf.Lerp(0.5f, 0.75f, fv);
            OptionGlow._optionGlow._bloom.bloomThreshhold = Mathf.Lerp(0.5f, 0.25f, fv);
        }
        else if (OptionGlow._optionGlow.glowmode == OptionGlow.GlowMode.lowQuality) {
            OptionGlow._optionGlow._fastbloom.intensity = Mathf.Lerp(0.4f, 0.65f, fv);
            OptionGlow._optionGlow._fastbloom.threshhold = Mathf.Lerp(0.42f, 0.21f, fv);
        }

        // cp is the camera's vertical look direction, flipped as bSide goes from 0 to 1 (factor 1,
        // then 0 at bSide 0.5, then -1), then reshaped by SmoothStep with its sign kept. Positive
        // cp blends colours toward the sky set and negative toward the ground set; looking
        // straight up at bSide 0 gives full sky colours.
        float cp = Vector3.Dot(transform.forward, Vector3.up) * Mathf.SmoothStep(1, -1, electronController.bSide);
        cp = Mathf.SmoothStep(0, Mathf.Sign(cp), Mathf.Abs(cp));

        // Outro fades the light to 0; cleanup brings it back to 1 and, once MoveTowards lands
        // exactly on 1, resets the stunt score and returns to the running stage.
        if (EventManager.gamestage == EventManager.GameStage.outro) {
            lightMult = Mathf.Lerp(lightMult, 0, Time.unscaledDeltaTime * 0.9f);
            lightMult = Mathf.MoveTowards(lightMult, 0, Time.unscaledDeltaTime * 0.1f); //Forces change even when lerp is inefficient
        }
        else if (EventManager.gamestage == EventManager.GameStage.cleanup) {
            lightMult = Mathf.Lerp(lightMult, 1, Time.unscaledDeltaTime * 0.9f);
            lightMult = Mathf.MoveTowards(lightMult, 1, Time.unscaledDeltaTime * 0.1f); //Forces change even when lerp is inefficient

            if (lightMult == 1) {
                StuntTracker.ResetScore();
                EventManager.eventmanager.SetGameStage(EventManager.GameStage.running, false);
            }
        }
        else if (UnityEngine.Object.FindObjectOfType<EndlessLevelManager>() != null) {
            lightMult = Mathf.Lerp(lightMult, Mathf.Pow(EndlessLevelManager.endlesslevelmanager.outOfBounds, 3f), Time.unscaledDeltaTime);

            if (lightMult < 0.1f) {
                EventManager.eventmanager.SetGameStage(EventManager.GameStage.outro, false);
            }
        }
        else {
            lightMult = Mathf.Lerp(lightMult, 1, Time.unscaledDeltaTime * 0.9f);
            lightMult = Mathf.MoveTowards(lightMult, 1, Time.unscaledDeltaTime * 0.1f); //Forces change even when lerp is inefficient
        }

        if (colorSchemeChanged) {
            colorSchemeChanged = false;
            GetColorScheme();
        }

        // Each channel samples the noise at a different spot (500 units apart), scrolling along a
        // different axis at 20 units per second, with FloatingOrigin.offset added to the camera
        // position. Scaling by Time.deltaTime keeps the flicker added to the key light small;
        // alpha is 0.
        Color simplexNoiseColor =
            new Color(simplex.coherentNoise(transform.position.x + FloatingOrigin.offset.x + Time.time * 20, transform.position.y + FloatingOrigin.offset.y, transform.position.z + FloatingOrigin.offset.z, 2, 100, 0.5f, 0, 0.25f),
                simplex.coherentNoise(transform.position.x + FloatingOrigin.offset.x + 500, transform.position.y + FloatingOrigin.offset.y + Time.time * 20, transform.position.z + FloatingOrigin.offset.z, 2, 100, 0.5f, 0, 0.25f),
                simplex.coherentNoise(transform.position.x + FloatingOrigin.offset.x, transform.position.y + FloatingOrigin.offset.y + 500, transform.position.z + FloatingOrigin.offset.z + Time.time * 20, 2, 100, 0.5f, 0, 0.25f),
                0) * Time.deltaTime;

        Color RenderedHorizonColor = cp > 0 ?
            Color.Lerp(ColourManager.colourManager.activeColour.horizonColor, ColourManager.colourManager.activeColour.skyColor, cp)
            : Color.Lerp(ColourManager.colourManager.activeColour.horizonColor, ColourManager.colourManager.activeColour.groundColor, -cp);

        // Full light gives fog from 50 to 100 units; no light pulls it in to 0 to 25.
        RenderSettings.fogStartDistance = Mathf.Lerp(0f, 50f, lightMult);
        RenderSettings.fogEndDistance = Mathf.Lerp(25f, 100f, lightMult);

        RenderedHorizonColor = Color.Lerp(ColourManager.colourManager.activeColour.groundColor, RenderedHorizonColor, lightMult);

        Color RenderedFogColor;
        // The global fog colour is set only when the endless level manager has a global fog
        // component.
        if (EndlessLevelManager.endlesslevelmanager && EndlessLevelManager.endlesslevelmanager._globalFog) {
            RenderedFogColor = cp > 0 ?
                Color.Lerp(ColourManager.colourManager.activeColour.horizonFogColor, ColourManager.colourManager.activeColour.skyFogColor, cp)
                : Color.Lerp(ColourManager.colourManager.activeColour.horizonFogColor, ColourManager.colourManager.activeColour.groundFogColor, -cp);

            EndlessLevelManager.endlesslevelmanager._globalFog.globalFogColor = RenderedFogColor;
        }

        Color RenderedAmbientColor = cp > 0 ?
            Color.Lerp(ColourManager.colourManager.activeColour.horizonAmbientColor, ColourManager.colourManager.activeColour.skyAmbientColor, cp)
            : Color.Lerp(ColourManager.colourManager.activeColour.horizonAmbientColor, ColourManager.colourManager.activeColour.groundAmbientColor, -cp);

        RenderedAmbientColor = Color.Lerp(ColourManager.colourManager.activeColour.groundColor, RenderedAmbientColor, lightMult);

        electronController.bSideTint = Color.black;
        // At bSide 1 the background and fog go fully black.
        camera.backgroundColor = Color.Lerp(RenderedHorizonColor, Color.black, electronController.bSide);
        RenderSettings.fogColor = Color.Lerp(RenderedHorizonColor, Color.black, electronController.bSide);
        RenderSettings.ambientLight = Color.Lerp(RenderedAmbientColor, RenderedAmbientColor, electronController.bSide);

        Color RenderedKeyLightColor = simplexNoiseColor +
            (cp > 0 ?
                Color.Lerp(ColourManager.colourManager.activeColour.horizonKeyColor, ColourManager.colourManager.activeColour.skyKeyColor, cp)
                : Color.Lerp(ColourManager.colourManager.activeColour.horizonKeyColor, ColourManager.colourManager.activeColour.groundKeyColor, -cp));

        // As lightMult falls to 0 the key light, and below it the bounce light, fade to black.
        RenderedKeyLightColor = Color.Lerp(Color.black, RenderedKeyLightColor, lightMult);

        Color RenderedBounceLightColor = cp > 0 ?
            Color.Lerp(ColourManager.colourManager.activeColour.horizonBounceColor, ColourManager.colourManager.activeColour.skyBounceColor, cp)
            : Color.Lerp(ColourManager.colourManager.activeColour.horizonBounceColor, ColourManager.colourManager.activeColour.groundBounceColor, -cp);

        RenderedBounceLightColor = Color.Lerp(Color.black, RenderedBounceLightColor, lightMult);

        KeyLight.color = Color.Lerp(RenderedKeyLightColor, Color.black, electronController.bSide);
        sunShafts.sunColor = KeyLight.color;
        // Shafts come from whichever light is brighter by grayscale; BounceLight is recoloured on
        // the next line, so this compares against its colour from the previous frame.
        sunShafts.sunTransform = BounceLight.color.grayscale > KeyLight.color.grayscale ? BounceLight.transform : KeyLight.transform;
        BounceLight.color = Color.Lerp(RenderedBounceLightColor, RenderedKeyLightColor, electronController.bSide);
        // Exactly one light casts soft shadows: the key light, unless the horizon key colour is
        // darker than the horizon bounce colour.
        KeyLight.shadows = ColourManager.colourManager.activeColour.horizonKeyColor.grayscale < ColourManager.colourManager.activeColour.horizonBounceColor.grayscale ? LightShadows.None : LightShadows.Soft;
        BounceLight.shadows = KeyLight.shadows == LightShadows.None ? LightShadows.Soft : LightShadows.None;

        if (OptionShaderDetail._shaderHQenabled) {
            // Pillar specular is the inverse of the horizon colour with alpha kept, updated only
            // when high-quality shaders are on.
            pillarMaterial.SetColor("_SpecColor", new Color(1 - RenderedHorizonColor.r, 1 - RenderedHorizonColor.g, 1 - RenderedHorizonColor.b, RenderedHorizonColor.a));
        }
    }

    void Update()
    {
        UIBackgroundDimmingFX();

        SetCameraPosition();

        SetCameraAudio();

        SetCameraDustPFX();

        SetCameraVibration();

        SetCameraColorThemeAndBlackout();
    }
}
