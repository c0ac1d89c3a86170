/*
 * Shows one entry of a message list in a UI Text, optionally typing it out character by character
 * with sounds, a blinking cursor and auto-advance. UpdateText copies the serialized float
 * _eMessageIndex into pMessageIndex every frame. The setter starts UpdateCamera, which steps a
 * chase camera through the entry's focused controls, and UpdateTypeOn, which types the text.
 * UpdateTypeOn also moves _eMessageIndex forward or back, and it clears _updateText after the last
 * message so that UpdateText waits for the fade and disables the text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TextChanger : MonoBehaviour {

    [SerializeField]
    TimeScaler _timeScaler;

	[SerializeField]
	ChaseCameraRemote _chaseCameraRemote;
	/// <summary>
	/// Unscaled seconds left before UpdateCamera moves to the next focused control.
	/// </summary>
	float focusedControlTimer;
    [SerializeField]
    float focusedControlDelay = 0.5f;

    [System.Serializable]
    public struct messageList
    {
        public Animator animator;
        public string triggerName;

        public float timeScale;
        public float timeScaleTransitionSpeed;
        
        public string message;
        public InputHandler.PlayerControlParameter[] focusedControls;
    }
    [SerializeField]
    messageList[] _messageList;

    /// <summary>
    /// Floored to pick a message, so 1.7 selects entry 1. UpdateTypeOn changes it by whole steps.
    /// </summary>
    [SerializeField]
    float _eMessageIndex;
    int _messageIndex;

    [SerializeField]
    Text _textComponent;
    /// <summary>
    /// Count of characters currently revealed from fullMessage.
    /// </summary>
    int numCharsTyped;

    [System.Serializable]
    public struct Options
    {
        public bool activated;

        public bool typeOnEffect;
        public bool autoAdvance;
        public float autoAdvancePause;

        public bool blankWhenFinished;

        public float charactersPerSecond;
        public float periodPause;
        public float whitespacePause;
        public float cursorBlinkRate;

        public AudioClip typeSound;
        public AudioClip spaceSound;
        public AudioClip punctuationSound;
        public AudioClip newLineSound;
        public AudioClip fadeOutSound;

        public Animator animator;
        public string textUpdatingFlagName;
    }
    [SerializeField]
    Options _options;

    bool _updateText;
    bool _updateCamera;
    bool _updateTypeOn;
    
	// -----------------------------------
    public float pMessageIndex
    {
        get { return _messageIndex; }
        set
        {
            // Negative values are stored floored and do nothing else. Awake's -1 therefore makes
            // the first real index count as a change.
            if (value < 0f){
				_messageIndex = Mathf.FloorToInt(value);
                return;
            } else if(_messageList.Length < 1){
				return;
			}
			
            int newIndex = Mathf.FloorToInt(value);
            // Repeating the same index, or one past the last entry, is ignored, so the per-frame
            // assignment from UpdateText is cheap. With 3 entries, 2.9 floors to 2 and is
            // accepted, while 3.0 is dropped.
            if (_messageIndex == newIndex || newIndex > _messageList.Length - 1) return;				
            
			_messageIndex = newIndex;
            _messageIndex = _messageIndex < 0 ? _messageIndex + _messageList.Length : _messageIndex;

            StartCoroutine(UpdateCamera());
            if (!_textComponent) return;

            // common text updating methods
            if (_options.typeOnEffect)
            {
                fullMessage = _messageList[_messageIndex].message;
                _textComponent.text = string.Empty;
                // If neither navigation flag is held, numCharsTyped keeps its previous value.
                if (InputHandler.inputhandler._navRev) numCharsTyped = fullMessage.Length - 1;
                else if (InputHandler.inputhandler._navFwd) numCharsTyped = 0;

                StartCoroutine(UpdateTypeOn());
            }
            else
            {   // default updates to text with no type out effect
                _textComponent.text = _messageList[_messageIndex].message;
            }
        }
    }
    /// <summary>
    /// The full text of the entry being typed; _textComponent only ever shows part of it during
    /// typing.
    /// </summary>
    string fullMessage = string.Empty;
    
	
	// -----------------------------------
	void Awake(){
        pMessageIndex = -1f;
    }
	
	void Start () {
        StartCoroutine(UpdateText());
    }
	//------------------------------
    IEnumerator UpdateText(){
        // return without starting another coroutine if we are currently in the middle of one
        if( _updateText ) yield break;
        _updateText = true;
	
        // While UpdateTypeOn runs it owns the index, so the copy is skipped.
        while (_updateText){
            // update text periodically while on
            if (_options.activated && !_updateTypeOn){
                pMessageIndex = _eMessageIndex;
            }
		
            yield return null;
        }

        // fade away text before disabling
        while (_textComponent.canvasRenderer.GetAlpha() > 0f)
            yield return null;
        _textComponent.enabled = false;
    }
	
	/// <summary>
	/// When the entry's first focused control is absent or _START, the camera is deactivated and
	/// told once. Otherwise each control is shown in turn for focusedControlDelay seconds.
	/// </summary>
	IEnumerator UpdateCamera(){
		// return without starting another coroutine if we are currently in the middle of one
        if( _updateCamera ) yield break;
		
		// check for active camera
        if (_chaseCameraRemote){
            if (_messageList[_messageIndex].focusedControls.Length > 0){
                if (_messageList[_messageIndex].focusedControls[0] != InputHandler.PlayerControlParameter._START){
                    _chaseCameraRemote._focusedControl = _messageList[_messageIndex].focusedControls[0];
                    _chaseCameraRemote._activate = true;
                }
                else
                    _chaseCameraRemote._activate = false;
            }
            else
                _chaseCameraRemote._activate = false;
        }
        else yield break;

        if (!_chaseCameraRemote._activate){
            _chaseCameraRemote.UpdateCommand();
            yield break;
        }

        _updateCamera = true;
        for (int i = 0; i < _messageList[_messageIndex].focusedControls.Length; i++){
            _chaseCameraRemote._focusedControl = _messageList[_messageIndex].focusedControls[i];
            _chaseCameraRemote._activate = true;

            _chaseCameraRemote.UpdateCommand();
			
			// Counted in unscaled time, so the wait is not stretched by a slowed game.
			focusedControlTimer = focusedControlDelay;
            while (focusedControlTimer > 0f)
            {
                yield return null;
				
				focusedControlTimer -= Time.unscaledDeltaTime;
            }

            // The trigger fires after every control, so an entry with three controls fires it
            // three times.
            if (_messageList[_messageIndex].animator != null && _messageList[_messageIndex].triggerName != string.Empty)
            {
                _messageList[_messageIndex].animator.SetTrigger(_messageList[_messageIndex].triggerName);
            }
        }
        // While this flag is set, UpdateTypeOn's auto-advance wait keeps holding.
        _updateCamera = false;
    }

    #region Effects
    IEnumerator UpdateTypeOn(){
        if (_updateTypeOn) yield break;

        _updateTypeOn = true;

        // inform animator to update the updating the flag if attached
        if (_options.animator)
        {
            _options.animator.SetBool(_options.textUpdatingFlagName, true);
        }

        // fade in text first
        _textComponent.CrossFadeAlpha(1f, 0.25f, true);

        // The outer loop always runs once. It repeats while the player navigates back or while
        // auto-advance is on, until _updateText is cleared.
        bool runOnce = true;
        // continuously update text while the index has changed or is first initialized
        while (_updateText && (runOnce || InputHandler.inputhandler._navRev || (_options.autoAdvance && _messageIndex < _messageList.Length))){
            runOnce = false;
            char lastCharTyped = ' ';

            // run an incremental update to the text displayed if still on the same text block
            while (_updateTypeOn && (InputHandler.inputhandler._navRev || numCharsTyped < fullMessage.Length)){
                // wait for scaled time to pass before updating
                if (_options.charactersPerSecond > 0f){
                    // A '.' gives periodPause and a space gives whitespacePause. Only the
                    // per-character delay of 1/charactersPerSecond has one frame, tripled when
                    // reversing, subtracted from it. At 20 characters per second and 60 fps that
                    // is 0.05 − 0.0167 ≈ 0.033 s.
                    float textDelay = (!InputHandler.inputhandler._navRev && !InputHandler.inputhandler._navRev) && lastCharTyped == '.' ? _options.periodPause :
                        (!InputHandler.inputhandler._navRev && lastCharTyped == ' ') ? _options.whitespacePause :
                        (1f / _options.charactersPerSecond)
                            - (Time.unscaledDeltaTime * (InputHandler.inputhandler._navRev ? 3 : 1));
                    
                    // skip incremental delay if player wants to rush text
                    while (textDelay > 0f && (!InputHandler.inputhandler._navRevDown && !InputHandler.inputhandler._navFwd))
                    {
                        yield return null;
                        // The countdown freezes while paused and runs three times as fast when
                        // reversing. Holding the reverse-down or forward input skips the wait.
                        textDelay -= EventManager.paused ? 0f : Time.unscaledDeltaTime * (InputHandler.inputhandler._navRev ? 3 : 1);
                    }
                }
                // update typed char count based on cheap time
                numCharsTyped = Mathf.Clamp(numCharsTyped, 0, fullMessage.Length - 1);
                lastCharTyped = fullMessage.ToCharArray()[numCharsTyped];
                // Reverse removes one character, down to 0. Forward-down jumps to the last index.
                // Otherwise one character is added. For "Hi." with count 1, the display becomes
                // "Hi_".
                numCharsTyped = InputHandler.inputhandler._navRev ? numCharsTyped > 0 ? numCharsTyped - 1 : 0 :
                    InputHandler.inputhandler._navFwdDown && numCharsTyped > 0 ? fullMessage.Length - 1 :
                    numCharsTyped + 1;
                _textComponent.text = fullMessage.Substring(0, numCharsTyped) + "_";

                // play respective type mechanic sound, if exist
                if (audio)
                {
                    // No sound plays when reversing has already reached the start.
                    if (!InputHandler.inputhandler._navRev || numCharsTyped > 0){
                        audio.clip = lastCharTyped == '.' ? _options.punctuationSound :
                            lastCharTyped == ' ' ? _options.spaceSound :
                            _options.typeSound;
                        if (audio.clip){
                            audio.Play();
                        }
                    }
                }
                // break this loop, return out game of text
                if (numCharsTyped < 1 && InputHandler.inputhandler._navRev && _eMessageIndex > 0f)
                {
                    // At the start of the text while reversing, the loop leaves so that the block
                    // below can load the previous message.
                    break;
                }

                yield return null;
            }
            // A transparent underscore keeps the text the same width as when the cursor is shown.
            _textComponent.text = fullMessage +		// return full text with placeholder for blinking cursor
                "<color=#00000000>_</color>";

            // autoadvance text after a certain amount of time, or parent won't update text anymore
            if (_options.autoAdvance){
                bool cursorBlink = false;
                // -1 marks blinking as off; it is used only when cursorBlinkRate is positive.
                float cursorBlinkDelay = _options.cursorBlinkRate <= 0f ? -1f : (1f / _options.cursorBlinkRate);
                float autoAdvanceDelay = _options.autoAdvancePause;
                while ((_updateCamera || autoAdvanceDelay > 0f)
                    && !InputHandler.inputhandler._navRev && !InputHandler.inputhandler._navFwdDown){
                    // blink cursor periodically
                    if (_options.cursorBlinkRate > 0f){
                        // Each toggle adds one period to the delay instead of resetting it, so a
                        // long frame does not shift later blinks.
                        if (cursorBlinkDelay > 0f){
                            cursorBlinkDelay -= EventManager.paused ? 0f : Time.unscaledDeltaTime;
                        }
                        if (cursorBlinkDelay <= 0f){
                            cursorBlink = !cursorBlink;
                            cursorBlinkDelay += 1f / _options.cursorBlinkRate;

                            // skullduggery for a blinking cursor
                            _textComponent.text = fullMessage + 		// return full text 
                                (cursorBlink ? 
                                "<color=#00000000>_</color>" : 	        // with placeholder for blinking cursor
                                "_" );									// with actualy cursor
                        }
                    }
					
                    yield return null;
                    autoAdvanceDelay -= EventManager.paused ? 0f : Time.unscaledDeltaTime;
                }

                // blank out cursor if applicable, change fullMessage string
                _textComponent.text = fullMessage + 		// return full text 
                    (cursorBlink ? 
                    "<color=#00000000>_</color>" : 	        // with placeholder for blinking cursor
                    "_" );									// with actualy cursor
				
                // Going back moves to the previous entry only once the current one has been erased
                // to zero characters. The caret is then set at the end of the loaded text.
                if (InputHandler.inputhandler._navRev){
                    if (_eMessageIndex > 0f){
                        if (audio)
                        {
                            audio.clip = _options.newLineSound;
                            if (audio.clip)
                            {
                                audio.Play();
                            }
                        }
                        if (numCharsTyped < 1){
                            --_eMessageIndex;
                        }

                        fullMessage = _messageList[Mathf.FloorToInt(_eMessageIndex)].message;
                        _textComponent.text = fullMessage;
                    }
                    numCharsTyped = fullMessage.Length - 1;
                } else if (_eMessageIndex < _messageList.Length - 1){
                    if (audio)
                    {
                        audio.clip = _options.newLineSound;
                        if (audio.clip)
                        {
                            audio.Play();
                        }
                    }
                    // The index advances only if the message was fully typed. The count resets
                    // either way.
                    if (numCharsTyped >= fullMessage.Length - 1){
                        ++_eMessageIndex;
                    }
                    numCharsTyped = 0;
                } else {
                    // inform animator to stop updating text and leave
                    if (_options.animator){
                        _options.animator.SetBool(_options.textUpdatingFlagName, false);
                        _textComponent.text = fullMessage;

                        _textComponent.CrossFadeAlpha(0f, 0.25f, true);
                        if (audio)
                        {
                            audio.clip = _options.fadeOutSound;
                            if (audio.clip)
                            {
                                audio.Play();
                            }
                        }

                        // Clearing _updateText ends this loop and lets UpdateText run its fade-out
                        // and disable step. This happens only when an animator is set.
                        _updateText = false;
                    }
                }

                // set current message index to last known EMessageIndex,
                // just in case _eMessageIndex got rounded up
                pMessageIndex = _eMessageIndex;
                // If the assignment above changed the index, the setter has already loaded the new
                // fullMessage and reset numCharsTyped. The UpdateTypeOn it started exits at once
                // because this run is still active, so this same loop types the new message.
                yield return null;
            }
            // inform animator to stop updating text
            else if (_options.animator){
                // Without auto-advance, the text is finished by showing it in full and fading it
                // out.
                _options.animator.SetBool(_options.textUpdatingFlagName, false);
                _textComponent.text = fullMessage;

                _textComponent.CrossFadeAlpha(0f, 0.25f, true);
                if (audio)
                {
                    audio.clip = _options.fadeOutSound;
                    if (audio.clip)
                    {
                        audio.Play();
                    }
                }
            }
        }
        
        // Cleared only here, so the setter can start a new typing run only after this one ends.
        _updateTypeOn = false;
    }
    #endregion
}
