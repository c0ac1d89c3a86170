/*
 * Drives the main menu's text labels. Start loads the ring, stunt and survival-time high scores
 * into the Player statics, either from LocalData combined with PlayerPrefs or from PlayerPrefs
 * alone, and zeroes them when beta mode with score nuking is on. It then writes those scores into
 * the high-score label. Labels are resized and repositioned on each EventManager.onLayoutChange
 * while the component is enabled. One coroutine pulses the high-score label while a local best
 * beats the SteamStrato cloud value, and another fades the quit hint depending on whether credits
 * are showing.
 */
using UnityEngine;
using System.Collections;

public class GUIMainMenu : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake; Start reads it to refresh the high-score label.
    /// </summary>
    public static GUIMainMenu _guiMainMenu;
    [SerializeField]
    GUIText hiscoretext, versiontext, usernameText;
    public TextScroller creditsScroller;
    [SerializeField]
    GUIText quitNotifier;
    bool _fadeQuitNotifier;
    bool _queueRollCredits;

    void Awake ()
    {
        _guiMainMenu = this;
    }

    void OnEnable ()
    {
        EventManager.onLayoutChange += OnLayoutChange;
    }

    void OnDisable ()
    {
        EventManager.onLayoutChange -= OnLayoutChange;
    }

    void OnLayoutChange ()
    {
        // Offsets depend on the current Screen size, so they are recomputed on every layout change
        // rather than set once.
        hiscoretext.pixelOffset = new Vector2(10, Screen.height - 10);
        versiontext.pixelOffset = new Vector2(Screen.width, 0);
        // Base sizes are multiplied by the UI scale and truncated, so a scale of 1.5 gives 36, 18
        // and 18.
        hiscoretext.fontSize = (int)(24 * GUIMain.UIScale);
        usernameText.fontSize = (int)(12 * GUIMain.UIScale);
        versiontext.fontSize = (int)(12 * GUIMain.UIScale);
        // The quit notifier is optional; its hint names Back for the xbox controller and ESC
        // otherwise.
        if (quitNotifier)
        {
            quitNotifier.text = "Hold " + (InputHandler.inputhandler.controller == InputHandler.Controller.xbox ? "Back" : "ESC") + " to exit.";
            quitNotifier.fontSize = (int)(20 * GUIMain._UIScale);
        }
    }

    void Start ()
    {
        CurrentBundleVersion BVERSION = new CurrentBundleVersion();
        versiontext.text = CurrentBundleVersion.bundleIdentifier + " v" + BVERSION.version;

        // This first refresh shows whatever the Player statics held before loading; the refresh
        // after loading shows the loaded values.
        RefreshHighScore();
        // Called directly because the subscription only fires on later layout changes.
        OnLayoutChange();
        EventManager.eventmanager.SetGameStage(EventManager.GameStage.running, false);
        SetUserName(SteamStrato.userName);
        // Each score takes the larger of an lData entry (indexes 0, 2 and 4) and its PlayerPrefs
        // value, so 120 and 150 give 150; beta mode reads separate beta-prefixed keys, and a
        // missing key reads as 0.
        if (LocalData.localData)
        {
            if (SteamStrato.betaMode && SteamStrato.betaNukeScores)
                Player.ringHiScore = 0;
            else
                Player.ringHiScore = Mathf.Max(LocalData.localData.lData[0].score, PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaRingHiScore" : "ringHiScore", 0));

            // stuntHiscore
            if (SteamStrato.betaMode && SteamStrato.betaNukeScores)
                Player.stuntHiScore = 0;
            else
                Player.stuntHiScore = Mathf.Max(LocalData.localData.lData[2].score, PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaStuntHiScore" : "stuntHiScore", 0));

            if (SteamStrato.betaMode && SteamStrato.betaNukeScores)
                Player.bSideSurvivalTimeHiscore = 0;
            else
                Player.bSideSurvivalTimeHiscore = Mathf.Max(LocalData.localData.lData[4].score, PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaBSideSurvivalTimeHiscore" : "bSideSurvivalTimeHiscore", 0));
        }
        else
        {
            // Without LocalData the scores come from PlayerPrefs alone, with the same beta key
            // choice.
            if (SteamStrato.betaMode && SteamStrato.betaNukeScores)
                Player.ringHiScore = 0;
            else
                Player.ringHiScore = PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaRingHiScore" : "ringHiScore", 0);

            if (SteamStrato.betaMode && SteamStrato.betaNukeScores)
                Player.stuntHiScore = 0;
            else
                Player.stuntHiScore = PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaStuntHiScore" : "stuntHiScore", 0);
            
            if (SteamStrato.betaMode && SteamStrato.betaNukeScores)
                Player.bSideSurvivalTimeHiscore = 0;
            else
                Player.bSideSurvivalTimeHiscore = PlayerPrefs.GetInt(SteamStrato.betaMode ? "betaBSideSurvivalTimeHiscore" : "bSideSurvivalTimeHiscore", 0);
        }
        if (_guiMainMenu)
            _guiMainMenu.RefreshHighScore();
        StartCoroutine(FadeQuitNotifier());
        StartCoroutine(CheckHiScorePulse());
    }
    /// <summary>
    /// Runs only while SteamStrato.steamStrato is set, using unscaled time so the pulse keeps going
    /// when the time scale is zero.
    /// </summary>
    IEnumerator CheckHiScorePulse ()
    {
        var cloudScorePulse = 0f;
        while (SteamStrato.steamStrato)
        {
            yield return null;
            // While a local best beats its cloud value, the phase wraps through 0 to 1 once per
            // second; otherwise it eases back to 0 at the same rate and stops.
            if (SteamStrato.cloudRingScore < Player.ringHiScore || SteamStrato.cloudStuntScore < Player.stuntHiScore || SteamStrato.cloudBSideSurvivalTime < Player.bSideSurvivalTimeHiscore)
                cloudScorePulse = (cloudScorePulse + Time.unscaledDeltaTime) % 1f;
            else
                cloudScorePulse = Mathf.MoveTowards(cloudScorePulse, 0f, Time.unscaledDeltaTime);
            // Passes the cosine of the phase, which runs from 1 to -1 and back each cycle, to
            // VMath.Remap with bounds -1 to 1 and 0.75 to 1; a phase of 0 gives full white.
            hiscoretext.color = Color.Lerp(Color.clear, Color.white, VMath.Remap(-1f, 1f, 0.75f, 1f, Mathf.Cos(cloudScorePulse * Mathf.PI * 2), 1f));
        }
    }

    public void SetUserName (string userName)
    {
        usernameText.text = string.Format("Welcome, {0}!", userName);
    }

    /// <summary>
    /// Repeat calls during the wait exit at once because of the _queueRollCredits guard.
    /// </summary>
    public void RollCredits ()
    {
        StartCoroutine(QueueRollCredits());
    }

    /// <summary>
    /// Clearing the flag makes a waiting QueueRollCredits abort on its next frame.
    /// </summary>
    public void StopCredits ()
    {
        _queueRollCredits = false;
        creditsScroller.visible = false;
    }

    /// <summary>
    /// The flag keeps a second call from starting a parallel fade loop.
    /// </summary>
    IEnumerator FadeQuitNotifier ()
    {
        if (_fadeQuitNotifier)
            yield break;
        _fadeQuitNotifier = true;
        float quitNotifierOpacity = 0;
        var fullWhite = new Color(1, 1, 1, 0.5f);
        while (_fadeQuitNotifier)
        {
            yield return null;
            // Opacity moves 0.1 per unscaled second, so a full fade takes ten seconds; it targets
            // 0 while credits are visible.
            quitNotifierOpacity = Mathf.MoveTowards(quitNotifierOpacity, creditsScroller.visible ? 0 : 1, Time.unscaledDeltaTime * 0.1f);
            quitNotifier.color = Color.Lerp(Color.clear, fullWhite, quitNotifierOpacity);
        }
    }

    IEnumerator QueueRollCredits ()
    {
        if (_queueRollCredits)
            yield break;
        _queueRollCredits = true;
        // Counts down in scaled time, so a zero time scale stalls the twelve-second wait; the flag
        // is checked every frame so StopCredits can cancel it.
        float delay = 12;
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            if (!_queueRollCredits)
                yield break;
            yield return null;
        }
        creditsScroller.opacity = 1;
        creditsScroller.visible = true;
        _queueRollCredits = false;
    }
	
    /// <summary>
    /// Survival time is treated as milliseconds: 125500 gives 125.5 seconds, that is 2 minutes and
    /// 5.5 seconds, shown as "2:05.5"; the time line is omitted while it is 0.
    /// </summary>
    public void RefreshHighScore ()
    {
        var hiscoreText = string.Format("{0} points\n{1} rings", Player.stuntHiScore, Player.ringHiScore);
        if (Player.bSideSurvivalTimeHiscore > 0)
            hiscoreText += string.Format("\n{0:0}:{1:00.###}", Mathf.Floor(Player.bSideSurvivalTimeHiscore * 0.001f / 60f), (Player.bSideSurvivalTimeHiscore * 0.001f % 60f));
        hiscoretext.text = hiscoreText;
    }
}
