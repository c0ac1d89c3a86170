/*
 * Draws the in-game score readouts: the ring score with its phrase and high score, the stunt score
 * over its high score, and the B-side survival timer over its record. FixedUpdate moves the
 * displayed scores toward Player's values, and the displayed-score setters set a pulse to 1.
 * Separate coroutines decay each pulse every frame, using it to enlarge and brighten the text.
 * CloudSavePulse keeps looping phases while the SteamStrato cloud values differ from the local
 * high scores, and the idle colours read those phases to throb gently. The upload-fail warning
 * times tint the text red until they decay to zero.
 */
using UnityEngine;
using System.Collections;

public class ScoreHUD : MonoBehaviour
{
    public static ScoreHUD scoreHUD;
    public Font mainFont;
    public GUIText bsideTimerScore;
    public GUIText stuntScore;
    public GUIText ringScore;
    public GUIText ringHighScore;
    public GUIText phrase;
    public GUITexture divider;
    /// <summary>
    /// Pulses are set to 1 by the setters and by OnGameStageChanged, and decayed to 0 by the
    /// coroutines; 1 means the largest and brightest text.
    /// </summary>
    public static float scorePulse;
    public static float stuntPulse;
    public static float bsideTimerPulse;
    /// <summary>
    /// Used as blend weights toward red and decayed at 1 per second by CloudSavePulse. Because Lerp
    /// clamps its weight, values above 1 hold full red until they drop below 1.
    /// </summary>
    public static float cloudScoreUploadFailWarningTime;
    public static float cloudStuntUploadFailWarningTime;
    public static float cloudBSideUploadFailWarningTime;
    /// <summary>
    /// Phases in the range 0 to 1 that cycle once per second while the cloud value differs from the
    /// local one, and ease back to 0 once they match.
    /// </summary>
    private static float cloudScorePulse;
    private static float cloudStuntPulse;
    private static float cloudBbsideTimerPulse;
    public Color fadeColor;
    public Color brightColor;
    private int _phraseFontSize;
    private int _stuntScoreFontSize;
    private static string _ringScoreString = string.Empty;
    private static int _displayRingScore = 1;
    public static int displayRingScore
    {
        // Picks the phrase drawn beside the ring number; most phrases start with a space or a
        // suffix so they read on from the number.
        set
        {
            scorePulse = 1;

            _displayRingScore = value;

			// A burn overrides every other phrase, whatever the value.
			if(Player.player.engine.burn)
			{
				_ringScoreString = string.Format(" +{0} BURN BONUS", Player.player.burnBonus);
				return;
			}

            if (value == 0)
            {
                _ringScoreString = " The nothingness I \n see encircled by a line.";
            }
            else if (value == 1)
            {
                _ringScoreString = " ring to rule them all.";
            }
            else if (value == 2)
            {
                _ringScoreString = "'s company.";
            }
            else if (value == 3)
            {
                _ringScoreString = "rd time's the charm.";
            }
            else if (value == 4)
            {
                _ringScoreString = " is the cosmic number.";
            }
            else if (value == 5)
            {
                _ringScoreString = " golden rings.";
            }
            else if (value == 6)
            {
                _ringScoreString = " of one, half a \n dozen of the other.";
            }
            else if (value == 7)
            {
                _ringScoreString = " day wonder.";
            }
            else if (value == 8)
            {
                _ringScoreString = " days a week.";
            }
            else if (value == 9)
            {
                _ringScoreString = " yards.";
            }
            else if (value == 10)
            {
                _ringScoreString = "% inspiration.";
            }
            else if (value == 11)
            {
                _ringScoreString = "th hour.";
            }
            else if (value == 12)
            {
                _ringScoreString = "th Night.";
            }
            else if (value == 13)
            {
                _ringScoreString = " donuts in a \n baker's dozen.";
            }
			else if (value == 14)
			{
				_ringScoreString = " round thingies.";
			}
			else if (value == 15)
			{
				_ringScoreString = " 0x0F";
			}
			else if (value == 16)
			{
				_ringScoreString = " - sweet!";
			}
			else if (value == 17)
			{
				_ringScoreString = " prime.";
			}
			else if (value == 18)
			{
				_ringScoreString = " onion rings.";
			}
            else if (value == 25)
            {
                _ringScoreString = " no more free lunch!";
            }
            else if (value == 34)
            {
                _ringScoreString = " greatest rule of the internet.";
            }
            else if (value == 42)
            {
                _ringScoreString = " the meaning of life";
            }
            else if (value == 50)
            {
                _ringScoreString = " it begins";
            }
            else if (value == 69)
            {
                _ringScoreString = " GET YOUR MIND OUT OF THE GUTTER.";
            }
            else if (value == 99)
            {
                _ringScoreString = " bottles of beer on the wall!";
            }
            else if (value == 100)
            {
                _ringScoreString = " 100!!!";
            }
            else if (value == 200)
            {
                _ringScoreString = " 200!!!\nKEEP GOING!";
            }
            else if (value == 300)
            {
                _ringScoreString = " 300!!! THIS! IS! STRATOOOOOOOOOO!!!!!";
            }
            else if (value == 360)
            {
                _ringScoreString = " 360NOSCOPEMLG";
            }
            else if (value == 400)
            {
                _ringScoreString = " 400!!!!\nGO! FIGHT! WIN!";
            }
            else if (value == 420)
            {
                _ringScoreString = " BLAZE IT!";
            }
            else if (value == 661)
            {
                _ringScoreString = " FIVE MORE RINGS!";
            }
            else if (value == 662)
            {
                _ringScoreString = " FOUR MORE RINGS!";
            }
            else if (value == 663)
            {
                _ringScoreString = " THREE MORE RINGS!";
            }
            else if (value == 664)
            {
                _ringScoreString = " TWO MORE!";
            }
            else if (value == 665)
            {
                _ringScoreString = " PREPARE THE SACRIFICE!";
            }
            else if (value == 666)
            {
                _ringScoreString = " AND THEN JOHN WAS A ZOMBIE";
            }
            else if (value <= 530)
            {
                _ringScoreString = " stratOs";
            }
            else if (value <= 540)
            {
                _ringScoreString = " don't die!";
            }
            else if (value <= 550)
            {
                _ringScoreString = " seriously, you're doing great.";
            }
            else if (value <= 560)
            {
                _ringScoreString = " HANG IN THERE!!!";
            }
            else if (value <= 570)
            {
                _ringScoreString = " FOCUS NEO, FOCUS!!!";
            }
            else if (value <= 580)
            {
                _ringScoreString = " FFFUUUUUUUUUUUUUUUU!!!!";
            }
            else if (value <= 590)
            {
                _ringScoreString = " YOU ARE _SO_ CLOSE!";
            }
            else if (value <= 666)
            {
                _ringScoreString = " KEGELTRON ACTIVATED";
            }
            else if (value > 666)
            {
                _ringScoreString = " This is as bad as it gets!\nHow long can you last?!";
            }
            else
            {
                _ringScoreString = "stratOs";
            }
        }
        get { return _displayRingScore; }
    }
    private static string _stuntScoreString = string.Empty;
    private static int _displayStuntScore = 1;
    public static int displayStuntScore
    {
        set
        {
            _displayStuntScore = value;
            stuntPulse = 1;
            // The label gets the string built by the previous assignment; UpdateStuntPulse writes
            // the rebuilt string on its next frame.
            scoreHUD.stuntScore.text = _stuntScoreString;
            // Reads as the displayed score, a slash, then the high score, with "!" when the
            // current stunt score equals the high score. Sizes grow with the pulse and scale with
            // UIScale.
            _stuntScoreString = string.Format("{0}<size={1:0}>/</size><size={2:0}>{3}{4}</size>", _displayStuntScore, Mathf.Lerp(32, 48, stuntPulse) * GUIMain.UIScale, Mathf.Lerp(24, (Player.player.stuntScore == Player.stuntHiScore) ? 48 : 24, stuntPulse) * GUIMain.UIScale, Player.stuntHiScore, (Player.player.stuntScore == Player.stuntHiScore) ? "!" : string.Empty);
        }
        get { return _displayStuntScore; }
    }
    void Start()
    {
        // Both start at 1, so a player score of 0 differs from them and FixedUpdate moves the
        // display down to 0 on its first steps.
        _displayRingScore = 1;
        _displayStuntScore = 1;
        StartCoroutine(UpdatePulse());
        StartCoroutine(UpdateStuntPulse());
        StartCoroutine(CloudSavePulse());
        StartCoroutine(updateBsideTimer());
    }
    private void UpdateScore()
    {
        if (displayRingScore != Player.player.ringScore)
        {
            // Takes 10% of the gap, then at least one more unit, so truncation to int can never
            // stall. For example, 10 toward 50 becomes 15, and 49 toward 50 becomes 50.
            displayRingScore = (int)Mathf.MoveTowards(Mathf.Lerp(displayRingScore, Player.player.ringScore, 0.1f), Player.player.ringScore, 1);
        }
        if (displayStuntScore != Player.player.stuntScore)
        {
            displayStuntScore = (int)Mathf.MoveTowards(Mathf.Lerp(_displayStuntScore, Player.player.stuntScore, 0.1f), Player.player.stuntScore, 1);
        }
        ringScore.text = displayRingScore.ToString();
        ringHighScore.text = Player.ringHiScore.ToString() + ((Player.player.ringScore == Player.ringHiScore) ? "!" : string.Empty);
        phrase.text = _ringScoreString;
    }
    private bool _updateStuntPulse;
    private IEnumerator UpdateStuntPulse()
    {
        // Flag guard against a second concurrent run; since nothing clears it inside the loop, the
        // coroutine lasts for the object's lifetime.
        if (_updateStuntPulse) { yield break; } _updateStuntPulse = true;

        bool forceRunOnce = true;

        while (_updateStuntPulse)
        {
            // Sleeps between bursts until after a physics step, which is when FixedUpdate sets a
            // new pulse.
            yield return new WaitForFixedUpdate();

            // forceRunOnce makes the first pass apply font size and colour even when no pulse is
            // active.
            while (stuntPulse > 0 || forceRunOnce)
            {
                yield return null;

                if (stuntPulse > 0)
                {
                    _stuntScoreString = string.Format("{0}<size={1:0}>/</size><size={2:0}>{3}{4}</size>", _displayStuntScore, Mathf.Lerp(32, 48, stuntPulse) * GUIMain.UIScale, Mathf.Lerp(24, (Player.player.stuntScore == Player.stuntHiScore) ? 48 : 24, stuntPulse) * GUIMain.UIScale, Player.stuntHiScore, (Player.player.stuntScore == Player.stuntHiScore) ? "!" : string.Empty);

                    stuntScore.fontSize = Mathf.RoundToInt(_stuntScoreFontSize * GUIMain.UIScale);
                    stuntScore.text = _stuntScoreString;
                }

                // The exponential decay alone would never reach 0; the linear step afterwards
                // makes the loop end.
                stuntPulse = Mathf.Lerp(stuntPulse, 0, Time.unscaledDeltaTime * 10);
                stuntPulse = Mathf.MoveTowards(stuntPulse, 0, Time.unscaledDeltaTime);

                stuntScore.color = (EventManager.gamestage == EventManager.GameStage.intro) ? Color.clear : Color.Lerp(fadeColor, Color.Lerp(brightColor, Color.red, cloudStuntUploadFailWarningTime), stuntPulse);
                forceRunOnce = false;
            }

            // Idle colour throbs between 75% and 100% of fadeColor as cloudStuntPulse cycles; with
            // the phase at 0 the cosine is 1 and the colour is steady at fadeColor.
            stuntScore.color = (EventManager.gamestage == EventManager.GameStage.intro) ? Color.clear : Color.Lerp(Color.clear, Color.Lerp(fadeColor, Color.red, cloudStuntUploadFailWarningTime), VMath.Remap(-1,1, 0.75f, 1, Mathf.Cos(cloudStuntPulse * Mathf.PI * 2))); 

        }
        _updateStuntPulse = false;
    }

    private static string _bsideTimerString = string.Empty;
    private bool _updateBsideTimer;
    private IEnumerator updateBsideTimer()
    {
        if (_updateBsideTimer) { yield break; } _updateBsideTimer = true;

        // The record is in milliseconds. It takes the larger of local data slot 4 and the
        // PlayerPrefs value, with a separate key in beta mode, and is forced to 0 when beta scores
        // are nuked.
        if (LocalData.localData) { Player.bSideSurvivalTimeHiscore = SteamStrato.betaMode && SteamStrato.betaNukeScores ? 0 : Mathf.Max(LocalData.localData.lData[4].score, PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaBSideSurvivalTimeHiscore" : "bSideSurvivalTimeHiscore", 0)); }
        else { Player.bSideSurvivalTimeHiscore = SteamStrato.betaMode && SteamStrato.betaNukeScores ? 0 : PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaBSideSurvivalTimeHiscore" : "bSideSurvivalTimeHiscore", 0); }
        // For example, 125500 ms gives 2 minutes and 5.5 seconds.
        int hiScoreMinutes = Player.bSideSurvivalTimeHiscore / 60000;
        float hiScoreSeconds = (Player.bSideSurvivalTimeHiscore * 0.001f) % 60;

        bool forceRunOnce = true;
        float visibility = 0;
        Rect textRect = bsideTimerScore.GetScreenRect();

        float survivalTime = 0;
        float delayDropDown = 0;

        while (_updateBsideTimer)
        {
            yield return new WaitForFixedUpdate();

            // Stays active while paused with a record to show, while a run is timing, while the
            // label is still sliding away, or on the first pass.
            while ((EventManager.paused && Player.bSideSurvivalTimeHiscore > 0) || Player.player.bSideSurvivalTime > 0 || visibility > 0 || forceRunOnce)
            {
                yield return null;

                if (!bsideTimerScore.enabled) { bsideTimerScore.enabled = true; }

                // Held at 3 while active, then counted down over 3 seconds once the run ends,
                // which keeps the label up that long after the run.
                delayDropDown = ((EventManager.paused && Player.bSideSurvivalTimeHiscore > 0) || Player.player.bSideSurvivalTime > 0) ? 3 : Mathf.MoveTowards(delayDropDown, 0, Time.unscaledDeltaTime);

                visibility = Mathf.MoveTowards(visibility, (delayDropDown > 0) ? 1 : 0, Time.unscaledDeltaTime * 5);
                // survivalTime is in seconds and keeps its last value after the run ends, so the
                // final time stays on screen while it hides.
                survivalTime = (Player.player.bSideSurvivalTime > 0) ? Player.player.bSideSurvivalTime : survivalTime;
                int scoreMinutes = (int)(survivalTime / 60);
                float scoreSeconds = (survivalTime % 60);

                // A run longer than the record replaces the shown record live; only the displayed
                // minutes and seconds change here, not Player.bSideSurvivalTimeHiscore.
                bool newHiScore = survivalTime > hiScoreMinutes * 60 + hiScoreSeconds;
                hiScoreMinutes = newHiScore ? scoreMinutes : hiScoreMinutes;
                hiScoreSeconds = newHiScore ? scoreSeconds : hiScoreSeconds;

                _bsideTimerString = string.Format("<size={0:0}>{1:0#}:</size><size={2:0}>{3:00.0}</size>/<size={4:0}>{5:0#}:</size><size={6:0}>{7:00.0}</size>", 48*GUIMain.UIScale, scoreMinutes, 32 * GUIMain.UIScale, scoreSeconds, 40 * GUIMain.UIScale, hiScoreMinutes, 24 * GUIMain.UIScale, hiScoreSeconds);

                bsideTimerScore.fontSize = Mathf.RoundToInt(32 * GUIMain.UIScale);
                bsideTimerScore.text =_bsideTimerString;

                // While held at 3 the cosine is 1, giving fadeColor; during the countdown it
                // blinks twice per second between fadeColor and brightColor.
                bsideTimerScore.color = (EventManager.gamestage == EventManager.GameStage.intro) ? Color.clear : Color.Lerp(brightColor, fadeColor, VMath.Remap(-1, 1, 0, 1, Mathf.Cos(delayDropDown * 4 * Mathf.PI)));
                // Slides the label from one text height below its rest position up to it as
                // visibility goes from 0 to 1.
                bsideTimerScore.pixelOffset = new Vector2(bsideTimerScore.pixelOffset.x, Mathf.Lerp(-textRect.height, 0, visibility));
                textRect = bsideTimerScore.GetScreenRect();
                // Stacks the stunt label on top of the timer label's current screen rect.
                stuntScore.pixelOffset = new Vector2(-10 * GUIMain.UIScale, textRect.yMax);
            }

            // The label is disabled whenever the timer is not shown.
            if (bsideTimerScore.enabled) { bsideTimerScore.enabled = false; }

            forceRunOnce = false;
        }
    }

    private void OnGameStageChanged()
    {
        // Any stage other than intro flashes both readouts once.
        if (EventManager.gamestage != EventManager.GameStage.intro)
        {
            scorePulse = 1;
            stuntPulse = 1;
        }
    }
    private void OnEnable()
    {
        EventManager.onGameStageChanged += new EventManager.OnGameStateChanged(OnGameStageChanged);
    }
    private void OnDisable()
    {
        EventManager.onGameStageChanged -= new EventManager.OnGameStateChanged(OnGameStageChanged);
    }
    private void Awake()
    {
        scoreHUD = this;
        // Base font sizes are captured once, unscaled, so later scaling by UIScale does not
        // compound.
        _phraseFontSize = phrase.fontSize;
        _stuntScoreFontSize = stuntScore.fontSize;
    }

    [SerializeField]
    private AudioClip aclip_scoreClick;

    private bool _updatePulse;
    private IEnumerator UpdatePulse()
    {
        if (_updatePulse) { yield break; } _updatePulse = true;

        bool forceRunOnce = true;

        while (_updatePulse)
        {
            // Unlike the stunt loop, this one checks every frame, because the ring pulse can be
            // set at any time.
            yield return null;

            while (scorePulse > 0 || forceRunOnce)
            {
                yield return null;

                scorePulse = Mathf.Lerp(scorePulse, 0, Time.unscaledDeltaTime * 10);
                scorePulse = Mathf.MoveTowards(scorePulse, 0, Time.unscaledDeltaTime);

                // Ring font grows from 64 to 96 with the pulse. The high-score font pulses only
                // when the current score equals the high score.
                ringScore.fontSize = Mathf.RoundToInt(Mathf.Lerp(64, 96, scorePulse) * GUIMain.UIScale);
                ringHighScore.fontSize = Mathf.RoundToInt(((Player.player.ringScore == Player.ringHiScore) ? Mathf.Lerp(32, 48, scorePulse) : 32) * GUIMain.UIScale);
                ringScore.color = phrase.color = divider.color = (EventManager.gamestage == EventManager.GameStage.intro) ? Color.clear : Color.Lerp(fadeColor, brightColor, scorePulse);
                ringHighScore.color = (EventManager.gamestage == EventManager.GameStage.intro) ? Color.clear : Color.Lerp((Player.player.ringScore == Player.ringHiScore) ? ringScore.color : fadeColor, Color.red, cloudScoreUploadFailWarningTime);

                Rect dividerPixelInset = divider.pixelInset;
                Rect ringScoreScreenRect = ringScore.GetScreenRect();
                Rect ringHighScoreScreenRect = ringHighScore.GetScreenRect();
                // Divider spans the wider of the two labels and sits just under the ring score;
                // both labels are then centred on it, and the phrase starts at its right end.
                dividerPixelInset.width = Mathf.Max(ringScoreScreenRect.width, ringHighScoreScreenRect.width);
                dividerPixelInset.y = ringScoreScreenRect.yMin + (GUIMain.UIScale);
                divider.pixelInset = dividerPixelInset;
                float dividerCenterX = (dividerPixelInset.width / 2) + dividerPixelInset.x;

                ringScore.pixelOffset = new Vector2(dividerCenterX, ringScore.pixelOffset.y);
                ringHighScore.pixelOffset = new Vector2(dividerCenterX, ringScoreScreenRect.yMin - (5 * GUIMain.UIScale));
                phrase.pixelOffset = new Vector2(dividerPixelInset.width + dividerPixelInset.x, dividerPixelInset.y + 3);
                phrase.fontSize = Mathf.RoundToInt(_phraseFontSize * GUIMain.UIScale);

                forceRunOnce = false;
            }
            // Idle high-score colour throbs with cloudScorePulse, mixed toward red by the warning
            // time.
            ringHighScore.color = (EventManager.gamestage == EventManager.GameStage.intro) ? Color.clear : Color.Lerp(Color.Lerp(Color.clear, (Player.player.ringScore == Player.ringHiScore) ? ringScore.color : fadeColor, VMath.Remap(-1, 1, 0.75f, 1, Mathf.Cos(cloudScorePulse * Mathf.PI * 2))), Color.red, cloudScoreUploadFailWarningTime); 
            
        }
        _updatePulse = false;
    }

    private bool _cloudSavePulse;
    private IEnumerator CloudSavePulse()
    {
        // Without a SteamStrato instance the phases stay 0, so idle colours hold steady, and the
        // coroutine ends.
        if (!SteamStrato.steamStrato)
        {
            cloudScorePulse = 0;
            cloudStuntPulse = 0;
            cloudBbsideTimerPulse = 0;
            yield break;
        }

        if(_cloudSavePulse) { yield break; } _cloudSavePulse = true;

        while (_cloudSavePulse)
        {
            yield return null;

            // Wraps the phase each second while the cloud value is out of step; the modulo keeps
            // it in the range 0 to 1.
            if (SteamStrato.cloudRingScore != Player.ringHiScore) { cloudScorePulse = (cloudScorePulse + Time.unscaledDeltaTime) % 1.0f; }
            else { cloudScorePulse = Mathf.MoveTowards(cloudScorePulse, 0, Time.unscaledDeltaTime); }

            if (SteamStrato.cloudStuntScore != Player.stuntHiScore) { cloudStuntPulse = (cloudStuntPulse + Time.unscaledDeltaTime) % 1.0f; }
            else { cloudStuntPulse = Mathf.MoveTowards(cloudStuntPulse, 0, Time.unscaledDeltaTime); }

            if (SteamStrato.cloudBSideSurvivalTime != Player.bSideSurvivalTimeHiscore) { cloudBbsideTimerPulse = (cloudBbsideTimerPulse + Time.unscaledDeltaTime) % 1.0f; }
            else { cloudBbsideTimerPulse = Mathf.MoveTowards(cloudBbsideTimerPulse, 0, Time.unscaledDeltaTime); }
            cloudScoreUploadFailWarningTime = Mathf.MoveTowards(cloudScoreUploadFailWarningTime, 0, Time.unscaledDeltaTime);
            cloudStuntUploadFailWarningTime = Mathf.MoveTowards(cloudStuntUploadFailWarningTime, 0, Time.unscaledDeltaTime);
            cloudBSideUploadFailWarningTime = Mathf.MoveTowards(cloudBSideUploadFailWarningTime, 0, Time.unscaledDeltaTime);
        }
        _cloudSavePulse = false;
    }

    private void FixedUpdate()
    {
        // Calls UpdateScore only when either displayed score lags behind its player score; each
        // call moves the lagging value at least one unit.
        if (Player.player.ringScore != displayRingScore || _displayStuntScore != Player.player.stuntScore) { UpdateScore(); }
    }

}
