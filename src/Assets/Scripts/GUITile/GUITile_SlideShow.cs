using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GUITile_SlideShow : GUITile
{
	/// <summary>
	/// The static instance is set in Awake, so the last tile to wake wins.
	/// </summary>
	public static GUITile_SlideShow guitile_slideshow;

	[System.Serializable]
    public struct Tab
    {
        public string name;
        public int currentSlideIndex;

		[System.Serializable]
		public struct Slide
		{
            public string name;
            public Color previewBackgroundColor;
            public Color multiplaneTextColor;
            public Effigy_Camera.FollowTargetIndex cameraFollowTarget;
            public bool snapOnTransition;
            public GUIMain.Transition transition;

            [Serializable]
            public struct StaggeredLerpObject
			{
                public LerpPos lerpPos;
                public int staggeredFaderIndex;
                public bool hideRenderers;
            }

            public StaggeredLerpObject[] StaggeredLerpObjects;


			[Serializable]
			public struct LayoutText
			{
				public GUIText guitext;
				public Color startColor;
				public Color endColor;
				public Vector2 pixelOffset;
				public int baseFontSize;

				public enum SlideDirection { left, right }
				public SlideDirection slideDirection;
				public int staggeredFaderIndex;

				//Used to store the pixel offset with the UIScale multiplier for in-game calculations
				public Vector2 UIpixelOffset { get { return pixelOffset * GUIMain.UIScale; } }

				//Used for size-tag parsing
				public string guiTextString;
				public List<int> guiTextFontSizes;

			}
			public LayoutText[] _layouttext;

		}
		public Slide[] slides;
	}
	[SerializeField]
	private Tab[] tabs;
	
	private OptionPlay.PlayTab currentTabIndex;
	/// <summary>
	/// Tab is a struct, so currentTab is a copy. A change to its currentSlideIndex reaches tabs
	/// only where both are assigned together.
	/// </summary>
	private Tab currentTab;
    private Tab.Slide currentSlide;
	
	[SerializeField]
	private GUITexture
		_gamePreview,
		_previewBackground;
	
	[SerializeField]
	private Color
		_previewBackgroundColor; 
	
	[SerializeField]
	private GameObject _textLayerPrefab;
	[SerializeField]
	private int
		_textLayerCount;
	[SerializeField]
	private float
		_textLayerMinSize = 10,
		_textLayerMaxSize = 90;
	[SerializeField]
	private Color _textLayerColor = Color.white;
	[SerializeField]
	private string _textLayerText;
	private GUIText[] multiplaneText;
	
	[SerializeField]
	private int _staggeredFaderCount;
	private float[] _staggeredFaders;
	
	private bool
		_isSettingMultiplaneText,
		_setPreviousLevel,
		_hasContent,
		_isFading;
	
	private int _staggeredFaderIndex;
	
	//-1 means no pending changes
	//any other value will set the current slide to the one specified
	private static int _pendingSlide = -1;
	
	//Called by the play button
	//Pass in the index of the slide you want to show
	public static void SetSlide(int desiredSlide) { _pendingSlide = desiredSlide; }

	public override void Awake()
	{
		guitile_slideshow = this;
        // _pendingSlide is static and outlives this instance, so a new tile starts with no pending
        // change.
        _pendingSlide = -1;
		base.Awake();
		currentTabIndex = OptionPlay.PlayTab.Modes;
		
		// The preview's on-screen size is derived from this texture's size in FadePreview, so
		// changing 480x320 here also resizes the preview.
		_gamePreview.texture = new RenderTexture(480, 320, 24);
		_gamePreview.color = Color.clear;
		_previewBackground.color = Color.clear;

		// Faders 0 and 1 are indexed directly elsewhere, so _staggeredFaderCount must be at least
		// 2.
		_staggeredFaders = new float[_staggeredFaderCount];

		InitializeMultiplaneText();
		// This must run after InitializeMultiplaneText, because with force it starts
		// SetMultiplaneText. It must also run before the loop below, which reads currentSlide.
		UpdateCurrentTab(true);
		InitializeLayoutText();

		foreach (Tab.Slide.StaggeredLerpObject stagObject in currentSlide.StaggeredLerpObjects)
			stagObject.lerpPos.SetLerpPos(0);
		// UpdateCurrentTab showed the layout text, so it is hidden again until the tile is shown.
		ShowLayoutText(false);
	}

	void InitializeMultiplaneText()
	{
		multiplaneText = new GUIText[_textLayerCount];
		for (int i = 0; i < _textLayerCount; i++)
		{
			GameObject go = (GameObject)Instantiate(_textLayerPrefab);
			multiplaneText[i] = go.GetComponent<GUIText>();
			// Cubing the random value skews sizes toward the minimum. With 10..90, a roll of 0.5
			// gives 10 + 80 * 0.125 = 20.
			multiplaneText[i].fontSize = (int)Mathf.Lerp(_textLayerMinSize, _textLayerMaxSize, Mathf.Pow(UnityEngine.Random.value, 3f));
			multiplaneText[i].enabled = false;
			multiplaneText[i].text = _textLayerText;
			
			Rect rect = multiplaneText[i].GetScreenRect();
			// Offsets range from fully off the left or bottom edge up to the screen edge.
			multiplaneText[i].pixelOffset = new Vector2(UnityEngine.Random.Range(-rect.width, Screen.width), UnityEngine.Random.Range(-rect.height, Screen.height));
		}
	}

	IEnumerator SetMultiplaneText()
	{
		// This guard prevents two runs from repositioning the same layers at once.
		if (_isSettingMultiplaneText)
			yield break;

		_isSettingMultiplaneText = true;
		for (int i = 0; i < _textLayerCount; i++)
		{
			//Wait between instantiating new text
			yield return new WaitForFixedUpdate();

			multiplaneText[i].text = _textLayerText;
			Rect textRect = multiplaneText[i].GetScreenRect();
			multiplaneText[i].pixelOffset = new Vector2(UnityEngine.Random.Range(-textRect.width, Screen.width), UnityEngine.Random.Range(-textRect.height, Screen.height));
		}
		_isSettingMultiplaneText = false;
	}


	/// <summary>
	/// slide and tab are struct copies, but _layouttext is an array, so writes through
	/// slide._layouttext[i] reach the serialized data. Faders are still 0 here, so each text starts
	/// offset by 50 pixels.
	/// </summary>
	void InitializeLayoutText()
	{
		//Calculate values for our GUI text based on screen scaling
		foreach (Tab tab in tabs)
			foreach (Tab.Slide slide in tab.slides)
				for (int i = 0; i < slide._layouttext.Length; i++)
				{
					//Local variable for easy readability
					//Note: this is a struct, so it keeps a copy of the data instead 
					//of referring to a pointer
					Tab.Slide.LayoutText layouttext = slide._layouttext[i];
					
					//Calculate positions for visual effect
					slide._layouttext[i].guitext.pixelOffset = 
						//local gui position
						new Vector2(guiTexture.pixelInset.x, guiTexture.pixelInset.y) +

						//relative pixel offset
						layouttext.UIpixelOffset +

						//Lerp to original position
						new Vector2(Mathf.Lerp(
							(layouttext.slideDirection == Tab.Slide.LayoutText.SlideDirection.left ? -50 : 50), 0, 
							_staggeredFaders[1]), 0);

					//Make size string
					ParseSizeString(slide._layouttext[i].guitext.text, 
					                out slide._layouttext[i].guiTextString, 
					                out slide._layouttext[i].guiTextFontSizes);

					//Create animated colors
					slide._layouttext[i].startColor = 
						new Color(layouttext.guitext.color.r,
						          layouttext.guitext.color.g,
						          layouttext.guitext.color.b,
						          0);
					// endColor keeps the text's authored colour; startColor is the same colour
					// with alpha 0.
					slide._layouttext[i].endColor = layouttext.guitext.color;

					//Create copy of original font size
					slide._layouttext[i].baseFontSize = layouttext.guitext.fontSize;
				}
	}

	//EventManager Event Hook
	void OnLayoutChange ()
	{
		// The camera is retargeted only if it was rendering into the old texture, and before that
		// texture is destroyed.
		RenderTexture oldTexture = (RenderTexture)_gamePreview.texture;
		_gamePreview.texture = new RenderTexture(480, 320, 24);
		if (Effigy_Camera.effigy_camera && Effigy_Camera.effigy_camera.camera.targetTexture == oldTexture)
			Effigy_Camera.effigy_camera.camera.targetTexture = (RenderTexture)_gamePreview.texture;
		Destroy(oldTexture);
	}

	//Parse font size tags
	//hard limit of 32
	static void ParseSizeString (string guiTest, out string outputString, out List<int> fontSizeArray)
	{
		fontSizeArray = new List<int>();

		const string searchTag = "<size=";
		int fontIndex = 0;
		outputString = string.Empty;

		//Hard limit to keep us from firing off too
		//many loops
		const int hardLimit = 255;
		// Each pass either consumes one tag or ends the loop, so 255 passes cap the work on long
		// input.
		int failsafe = hardLimit;

		while (failsafe > 0)
		{
			failsafe--;

			int sizeStartIndex = guiTest.IndexOf(searchTag);

			if (sizeStartIndex != -1)
			{
				//Set our Start Index to the beginning of our length value
				sizeStartIndex += searchTag.Length;

				//Substring off the beginning
				//Leave us with <length>><newText/>
				string subString = guiTest.Substring(sizeStartIndex);

				//close off the sizing tag and grab substring value
				int sizeEndIndex = subString.IndexOf(">");

				if (sizeEndIndex != -1)
				{
					//assign our size tag value to its own string
					string sizeTag = subString.Remove(sizeEndIndex);
					int sizeTag_Result;
					//parse that string and store it
					if (int.TryParse(sizeTag, out sizeTag_Result))
					{
						// From the 33rd tag on, the rest of the text is appended unparsed.
						if (fontIndex < 32)
						{
							fontSizeArray.Add(sizeTag_Result);
							//add this to our output string
							outputString += guiTest.Remove(sizeStartIndex) + "{" + fontIndex + "}";

							//Trim our guiText to remove the length weighting tag
							guiTest = subString.Substring(sizeEndIndex);

							fontIndex++;
						}
						else
						{
							Debug.LogError("over 32 numeric size tags found!");
							// On any malformed tag, the remaining text is kept as it is rather
							// than dropped.
							outputString += guiTest; break;
						}
					}
					else
					{
						Debug.LogError("\"<size=\" tag contains non-numeric value!");
						outputString += guiTest; break;
					}
				}
				else
				{
					Debug.LogError("Missing a closing bracket on a \"<size=\" tag!");
					outputString += guiTest; break;
				}
			}
			else
			{
				//Add this last substring to our string
				//and end before we run into a block of infinite loops
				outputString += guiTest;
				break;
			}
		}
	}

    public override void OnEnable ()
	{
		base.OnEnable ();
		_setPreviousLevel = false;
		EventManager.onLayoutChange += OnLayoutChange;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.onLayoutChange -= OnLayoutChange;
		// The slide index is saved once per enable and never while quitting.
		if (GUIMain.transition != GUIMain.Transition.quitApplication && !_setPreviousLevel)
		{
			PlayerPrefs.SetInt("TempPref.PreviousLevel", currentTab.currentSlideIndex);
			_setPreviousLevel = true;
		}
	}
	
	public override void OnHide()
	{
		// Leaving the panel resets the play button to endless mode.
		PlayButton.playbutton.transition = GUIMain.Transition.startEndless;
		base.OnHide();
	}
	
	public override void OnShown()
	{
		base.OnShown();
		// Starting from Modes, the forced update below reloads whatever tab OptionPlay currently
		// has.
		currentTabIndex = OptionPlay.PlayTab.Modes;
		if (Effigy_Camera.effigy_camera)
			Effigy_Camera.effigy_camera.camera.targetTexture = (RenderTexture)_gamePreview.texture;
		
		_gamePreview.enabled = true;
		_previewBackground.enabled = true;
		
		_staggeredFaderIndex = 0;
		
		UpdateCurrentTab(true);
		
		// If a previous FadePreview is still running, this call exits and the earlier loop carries
		// on, since visible is true again.
		StartCoroutine(FadePreview());
	}

	void AnimateMultiplaneText()
	{
		Color clear = new Color(_textLayerColor.r, _textLayerColor.g, _textLayerColor.b, 0);
		for (int i = 0; i < _textLayerCount; i++)
		{
			// Smaller text is more opaque. With sizes 10..90, size 50 gets half of fader 0's
			// alpha.
			multiplaneText[i].color = 
				Color.Lerp(clear, _textLayerColor, 
				           Mathf.InverseLerp(_textLayerMaxSize,
				                             _textLayerMinSize, 
				                             (float)multiplaneText[i].fontSize) * 
				           _staggeredFaders[0]);
			
			Rect screenRect = multiplaneText[i].GetScreenRect();
			// Once text passes the right edge, it respawns just off the left edge with a new size
			// scaled by UIScale.
			if (screenRect.xMin > Screen.width)
			{
				multiplaneText[i].text = _textLayerText;
				multiplaneText[i].fontSize = (int)Mathf.Lerp(_textLayerMinSize * GUIMain.UIScale, _textLayerMaxSize * GUIMain.UIScale, Mathf.Pow(UnityEngine.Random.value, 3f));
				
				screenRect = multiplaneText[i].GetScreenRect();
				
				multiplaneText[i].pixelOffset = 
					new Vector2(-screenRect.width, 
					            UnityEngine.Random.Range(-screenRect.height, Screen.height));
			}
			else
			{
				// Each layer moves its own width per second, so larger text drifts faster.
				float addition = screenRect.width * Time.unscaledDeltaTime;
				multiplaneText[i].pixelOffset += new Vector2(addition, 0);
			}
		}
	}

    void AnimateLayoutText()
	{
		for (int i = 0; i < currentSlide._layouttext.Length; i++)
		{
			// layouttext is a copy, but guitext is a component reference, so the writes below
			// reach the text.
			Tab.Slide.LayoutText layouttext = currentSlide._layouttext[i];
			
			layouttext.guitext.color = 
				Color.Lerp(layouttext.startColor, layouttext.endColor,
				           _staggeredFaders[layouttext.staggeredFaderIndex]);
			
			layouttext.guitext.pixelOffset = 
				new Vector2(guiTexture.pixelInset.x, guiTexture.pixelInset.y) + 			//local gui position
					layouttext.UIpixelOffset +													//relative pixel offset

					//Lerp to original position
					new Vector2(Mathf.Lerp(
						(layouttext.slideDirection == Tab.Slide.LayoutText.SlideDirection.left ? -50 : 50), 0, 
						_staggeredFaders[layouttext.staggeredFaderIndex]), 0);
		
			layouttext.guitext.fontSize = (int)(layouttext.baseFontSize * GUIMain.UIScale);

			//Size Tag
			if (layouttext.guiTextFontSizes.ToArray().Length > 0)
			{
				int[] tempFontSizes = new int[layouttext.guiTextFontSizes.ToArray().Length];
				for (int j = 0; j < layouttext.guiTextFontSizes.ToArray().Length; j++)
				{
					tempFontSizes[j] = (int)(layouttext.guiTextFontSizes[j] * GUIMain.UIScale);
				}

				//convert int[] to object[]
				object[] objectArray = new object[tempFontSizes.Length];
				tempFontSizes.CopyTo(objectArray, 0);
				layouttext.guitext.text = 
					string.Format(layouttext.guiTextString, objectArray);
            }
			// Any {0}, {1} or {2} still in the text becomes 25, 75 or 100.
			layouttext.guitext.text = string.Format(layouttext.guitext.text, 25, 75, 100);
        }
	}

	void ShowLayoutText(bool visible)
	{
		if (currentSlide._layouttext != null)
		{
			foreach (Tab.Slide.LayoutText layouttext in currentSlide._layouttext)
			{
				if (visible)
					layouttext.guitext.pixelOffset = new Vector2(guiTexture.pixelInset.x, guiTexture.pixelInset.y) + layouttext.UIpixelOffset;
				layouttext.guitext.enabled = visible;
			}
		}
	}
	
	bool UpdateCurrentTab(bool force = false)
	{
		//Avoid checking to set the value when we're animating to avoid microbursts of instantiation
		//The focus on this is to avoid garbage collection spikes, and waiting for the updated values
		//from PlayerPrefs (from the joystick)
		if (currentTabIndex == OptionPlay.optionplay.tab && (_pendingSlide == -1 || _pendingSlide == currentTab.currentSlideIndex))
		{
			if (!force)
			{
				currentTab = tabs[(int)currentTabIndex];
				_hasContent = currentTab.slides.Length > 0;
				if (!_hasContent)
					_textLayerText = currentTab.name;
				else if (_pendingSlide != -1)
					currentTab.currentSlideIndex = Mathf.Clamp(_pendingSlide, 0, currentTab.slides.Length - 1);
				return _hasContent;
			}
		}

		// The old slide's text is hidden before currentSlide is replaced.
		ShowLayoutText(false);
		
		//we've changed tabs, lets do some more initialization
		currentTabIndex = OptionPlay.optionplay.tab;
		currentTab = tabs[(int)currentTabIndex];
		
		//Check to see if this tab has content
		//If it doesn't, return false
		if (currentTab.slides.Length < 1)
		{
			// A tab without slides shows its name as the drifting text and keeps the previous
			// currentSlide.
			_hasContent = false;
			_textLayerText = currentTab.name;
			return _hasContent;
		}
		
		//new content pending, assign it to our current tab information
		if (_pendingSlide != -1)
			currentTab.currentSlideIndex = tabs[(int)currentTabIndex].currentSlideIndex = Mathf.Clamp(_pendingSlide, 0, currentTab.slides.Length - 1);
		_pendingSlide = -1;
		
		//assign local information about the current slide
		currentSlide = currentTab.slides[currentTab.currentSlideIndex];

		//Set our level if we're playing this slide
		if (currentSlide.transition != GUIMain.Transition.none)
			PlayButton.playbutton.transition = currentSlide.transition;

		//apply controllable effects
		_textLayerColor = currentSlide.multiplaneTextColor;
		_textLayerText = currentSlide.name;
		_previewBackgroundColor = currentSlide.previewBackgroundColor;
		Effigy_Camera._followTarget = currentSlide.cameraFollowTarget;
		if (currentSlide.snapOnTransition)
			Effigy_Camera.effigy_camera.SnapTo();

		// Only a forced update re-places the drifting text.
		if (force)
			StartCoroutine(SetMultiplaneText());

		ShowLayoutText(true);

		foreach (Tab.Slide.StaggeredLerpObject stagObject in currentSlide.StaggeredLerpObjects)
		{
			stagObject.lerpPos.SetLerpPos(0);
			stagObject.lerpPos.hideRenderers = stagObject.hideRenderers;
			stagObject.lerpPos.SetRenderers(stagObject.hideRenderers);
		}

		_hasContent = true;
		return _hasContent;
	}

	/// <summary>
	/// While nothing is pending, faders fill one at a time in index order. Otherwise they empty
	/// from the top down to index 1, and only then is the pending tab or slide applied.
	/// </summary>
	void AnimateStaggeredFaders()
	{
		//if we're not there yet
		if (currentTabIndex == OptionPlay.optionplay.tab && 
		    (_pendingSlide == -1 || currentTab.currentSlideIndex == _pendingSlide))
		{
			//If we've updated the stagger controller, check to make sure nothing funky's going on out there
			_staggeredFaderIndex = Mathf.Max(_staggeredFaderIndex, 0);

			//First, lets get this show on the road with the staggered faders
			if (_staggeredFaderIndex < _staggeredFaderCount)
			{
				//Ease in at the start
				_staggeredFaders[_staggeredFaderIndex] = Mathf.Lerp(_staggeredFaders[_staggeredFaderIndex], 1, Time.unscaledDeltaTime * 10);

				//Linear out at the end
				_staggeredFaders[_staggeredFaderIndex] = Mathf.MoveTowards(_staggeredFaders[_staggeredFaderIndex], 1, Time.unscaledDeltaTime * 2);

				//check to see if we're where we need to be before going onto the next fader in the stack
				if (_staggeredFaders[_staggeredFaderIndex] == 1)
					_staggeredFaderIndex++;
			}
		}
		else //Get just the preview, let me stare at that pretty, beautiful preview.
		{
			//If we've updated the stagger controller, check to make sure nothing funky's going on out there
			_staggeredFaderIndex = Mathf.Min(_staggeredFaderIndex, _staggeredFaderCount - 1);

			// Fader 0 is never emptied here, so the preview and drifting text stay visible across
			// slide changes.
			if (_staggeredFaderIndex > 0)
			{
				//Ease in at the start
				_staggeredFaders[_staggeredFaderIndex] = Mathf.Lerp(_staggeredFaders[_staggeredFaderIndex], 0, Time.unscaledDeltaTime * 15);
				
				//Linear out at the end
				_staggeredFaders[_staggeredFaderIndex] = Mathf.MoveTowards(_staggeredFaders[_staggeredFaderIndex], 0, Time.unscaledDeltaTime * 3);
				
				//check to see if we're where we need to be before going onto the next fader in the stack
				if (_staggeredFaders[_staggeredFaderIndex] == 0)
					_staggeredFaderIndex--;
			}
			else
			{
				UpdateCurrentTab();
			}
		}
	}

	void AnimateStaggeredLerpObjects()
	{
		foreach (Tab.Slide.StaggeredLerpObject stagObject in currentSlide.StaggeredLerpObjects)
			stagObject.lerpPos.SetLerpPos(_staggeredFaders[stagObject.staggeredFaderIndex]);
	}

	IEnumerator FadePreview()
	{
		if (_isFading)
			yield break;
		_isFading = true;
		
		for (int i = 0; i < _textLayerCount; i++)
		{
			multiplaneText[i].enabled = true;
			multiplaneText[i].color = Color.clear;
		}
		
		// Zeroing the faders makes every show animate in from nothing.
		for (int i = 0; i < _staggeredFaderCount; i++)
			_staggeredFaders[i] = 0;

		ShowLayoutText(true);

		Color clearGray = new Color(.5f,.5f,.5f, 0);

		while (visible)
		{
			AnimateStaggeredFaders();
			AnimateMultiplaneText();

			//No point animating anything if nothing's in our slide
			if (!_hasContent)
			{
				yield return null;
				continue;
			}

			AnimateStaggeredLerpObjects();
			AnimateLayoutText();

			// The preview's alpha peaks at 0.5 when fader 0 reaches 1.
			_gamePreview.color = Color.Lerp(clearGray, new Color(.5f, .5f, .5f, .5f), _staggeredFaders[0]);
			_previewBackground.color = Color.Lerp(clearGray, _previewBackgroundColor, _staggeredFaders[1]);

			// The preview sits 200 scaled pixels left of the tile. At UIScale 1.5, a 480x320
			// texture is drawn at 720x480.
			_gamePreview.pixelInset = new Rect(guiTexture.pixelInset.x - 200 * GUIMain.UIScale, 
			     					           guiTexture.pixelInset.y + 1, 
			                                   _gamePreview.guiTexture.texture.width * GUIMain.UIScale, 
			                                   _gamePreview.guiTexture.texture.height * GUIMain.UIScale);
			_previewBackground.pixelInset = new Rect(guiTexture.pixelInset.x + 1, 
			                                         guiTexture.pixelInset.y + 20 * GUIMain.UIScale, 
			                                         guiTexture.pixelInset.width - 2, 
			                                         _previewBackground.guiTexture.texture.height * GUIMain.UIScale);
			yield return null;
		}

		_gamePreview.enabled = false;
		_previewBackground.enabled = false;

		foreach (Tab.Slide.StaggeredLerpObject stagObject in currentSlide.StaggeredLerpObjects)
			stagObject.lerpPos.SetLerpPos(0);

		for (int i = 0; i < _textLayerCount; i++)
			multiplaneText[i].enabled = false;

		ShowLayoutText(false);

		_isFading = false;
	}

	//OnBegin + Release 
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false)
	{
		// A slide with a transition sets the global transition on click.
		if (currentSlide.transition != GUIMain.Transition.none)
			GUIMain.transition = currentSlide.transition;
		base.OnClick(clickPosition, false);
	}

	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		if (dPadInput != 0 && currentTab.slides.Length > 0)
		{
			//Wrap around the slides of the current tab
			int nextLevel = currentTab.currentSlideIndex + dPadInput;
			// C# % keeps the sign of the left operand, so -1 % 3 is -1, and adding the length
			// wraps it to 2.
			nextLevel = (currentTab.currentSlideIndex + dPadInput) % currentTab.slides.Length;
			if (nextLevel < 0) 
				nextLevel += currentTab.slides.Length;
			
			// This goes through the pending slide, so faders empty before the slide actually
			// changes.
			SetSlide(nextLevel);
		}
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}
}
