/*
 * Shows a sliding notification bar made of a background texture, a text label and a score ring,
 * and stacks several such bars. Setting visible to true starts two coroutines on the same object.
 * AnimateVerticalPhysics links the bar into a static chain through _bottomShade and _underShade,
 * works out its stack order and drops it toward its slot. AnimateUpdate animates width and colour,
 * swaps in new messages, and on hide slides out and clears _isVisible, which ends the first loop.
 * Each frame the layout is pushed by assigning pixelInset, and the static _pulseLerp is shared by
 * every bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIShade : MonoBehaviour
{
	
	
	public struct GUIShadeInfo
	{
		private float score;
		private string message;
	}

	
	/// <summary>
	/// Once a bar's stack order reaches this value it starts hiding itself, so with 3 only orders 0
	/// to 2 stay shown.
	/// </summary>
	public static int maxMessageChain = 3;

	
	private string _message;
	private string _currentMessage;
	/// <summary>
	/// Width the bar currently settles to. _pendingLabelTextWidth holds the width measured for text
	/// not yet shown and is copied over when the swap finishes.
	/// </summary>
	private float _labelTextWidth;
	private float _pendingLabelTextWidth;
	/// <summary>
	/// Animated width that AnimateUpdate writes and AnimateVerticalPhysics passes into pixelInset
	/// each frame.
	/// </summary>
	private float _shadeWidth;
	
	
	public float _height = 24f;
	
	
	/// <summary>
	/// Minimum bar width before UI scaling.
	/// </summary>
	private static float _idealWidth = 32f;
	
	
	public float _fadeGoal = 0.9f;
	
	
	/// <summary>
	/// Extra width reached during slide-in and slide-out before the bar settles or shrinks.
	/// </summary>
	private static float _slideOvershoot = 32f;
	
	
	/// <summary>
	/// Tween rate in progress per second: 2 gives 0.5 s for a base tween, and multipliers shorten
	/// it (×20 gives 0.025 s).
	/// </summary>
	private static float _slideSpeed = 2f;
	
	
	/// <summary>
	/// Shared by all bars: a base height added to every altitude, and a 0..1 pulse that is set to 1
	/// on score or message changes and decayed by the bottom bar.
	/// </summary>
	public static float _verticalOffset = 0f;
	public static float _pulseLerp = 0f;
	
	
	/// <summary>
	/// 0 for the newest bar; each older bar is one more than the bar in _underShade.
	/// </summary>
	[SerializeField]
	private int _stackOrder;
	
	
	/// <summary>
	/// The next newer visible bar, or null for the newest one.
	/// </summary>
	[SerializeField]
	private GUIShade _underShade;
	
	
	/// <summary>
	/// The most recently shown bar, at the head of the chain.
	/// </summary>
	private static GUIShade _bottomShade;
	
	
	private GUIShadeInfo[] _GUIShadeOverflow;

	private Color FadeColor( Color inColor, float alphaMult ) { return new Color( inColor.r, inColor.g, inColor.b, inColor.a * alphaMult ); }

    public string message
	{
		get
		{
			return _message;
		}

		set
		{
			// Equal values return early, so the text is not measured again.
			if ( _message == value )
				return;

			// Puts the new text in the label only to measure its screen width, then restores the
			// old text while the label shows, so AnimateUpdate can swap it in with an animation. A
			// hidden label takes the new width at once. Width is text plus inset height plus 4 px,
			// at least 32 px, all scaled: text 100, height 48 and scale 1 give 152.
			label.text = value;
			_pendingLabelTextWidth = Mathf.Max( label.GetScreenRect().width + pixelInset.height + 4f * GUIMain.UIScale, _idealWidth * GUIMain.UIScale );
			if ( label.enabled )
				label.text = _message;
			else
				_labelTextWidth = _pendingLabelTextWidth;

			_message = value;
		}
	}
	
	
	public Gradient BackgroundColor;
	private Color bgColor = Color.clear;

    public Rect PixelInset = new Rect( 0f, 0f, 100f, 48f );

    private Rect _pixelInset;
	public Rect pixelInset
	{
		get
		{
			return _pixelInset;
		}

		set
		{
			_pixelInset = value;

			// The bottom bar grows with the pulse: _height 24, scale 1 and _pulseLerp 1 give 36,
			// while pulse 0 gives 24.
			float labelHeight = _height * GUIMain.UIScale * ( 1f + ( ( _stackOrder == 0 ) ? 0.5f * _pulseLerp : 0 ) );
			float labelTextWidth = _labelTextWidth;
			// Negative when the bar is narrower than its text, which shifts every part left: width
			// 50 with text 120 gives -70.
			float inset = Mathf.Min( 0f, _pixelInset.width - labelTextWidth );
			// Only the bottom bar shows the ring; the others place the count text closer to the
			// edge.
			if ( _stackOrder == 0 )
			{
				indicatorRing.enabled = visible;
				indicatorRing.pixelInset = new Rect( inset + 2f * GUIMain.UIScale, value.y - 8f * GUIMain.UIScale, labelHeight + 16f * GUIMain.UIScale, labelHeight + 16f * GUIMain.UIScale );
				indicatorText.fontSize = Mathf.FloorToInt( (labelHeight + 16f * GUIMain.UIScale) * 0.6f );
				indicatorText.pixelOffset = new Vector2( inset + 12f * GUIMain.UIScale + ( labelHeight - 8f * GUIMain.UIScale ) * 0.5f, value.y + 4f * GUIMain.UIScale + ( labelHeight - 8f * GUIMain.UIScale ) * 0.5f );
				label.pixelOffset = new Vector2( inset + labelHeight + 18f * GUIMain.UIScale, value.y + labelHeight * 0.41666f );
			}
			else
			{
				indicatorRing.enabled = false;
				indicatorText.fontSize = Mathf.FloorToInt( (labelHeight + 8f * GUIMain.UIScale) * 0.6f );
				indicatorText.pixelOffset = new Vector2( inset + 4f * GUIMain.UIScale + ( labelHeight - 8f * GUIMain.UIScale ) * 0.5f, value.y + 4f * GUIMain.UIScale + ( labelHeight - 8f * GUIMain.UIScale ) * 0.5f );
				label.pixelOffset = new Vector2( inset + labelHeight, value.y + labelHeight * 0.41666f );
			}

			// The background spans the wider of text and animated width, plus an 8 px left margin.
			bgTexture.pixelInset = new Rect( -8f * GUIMain.UIScale + inset, value.y, Mathf.Max( labelTextWidth, _pixelInset.width ) + 8f * GUIMain.UIScale, labelHeight );
		}
	}
	
	
	[SerializeField]
	private GUITexture bgTexture;
	
	
	[SerializeField]
	private GUIText label;
	
	
	[SerializeField]
	private GUITexture indicatorRing;
	
	
	[SerializeField]
	private GUIText indicatorText;
	
	private float _score;
	public string text
	{
		get
		{
			return label.text;
		}

		set
		{
			label.text = value;
		}
	}
	
	public float score
	{
		get
		{
			return _score;
		}

		set
		{
			// Pulses only when the whole-number part changes, e.g. 1.9 to 2.1 but not 1.2 to 1.8.
			if ( (int)_score != (int)value )
			{
				_pulseLerp = 1f;
			}

			_score = value;
			// Rich text: a smaller "x" at two thirds of the font size, followed by the floored
			// absolute score.
			indicatorText.text = "<size=" + Mathf.FloorToInt( indicatorText.fontSize * 0.666f ).ToString() + ">x</size>" + Mathf.FloorToInt( Mathf.Abs( _score ) ).ToString();
			indicatorRing.texture = GUIMain.guimain.GetProgressRingTexture( Mathf.Abs( _score ) );
		}
	}
	
	
	private bool _animateVerticalPhysics;
	
	
	private bool _animateUpdate;
	
	
	private bool _visible;
	/// <summary>
	/// Setting true starts both coroutines, whose guard flags make a start return at once while a
	/// copy is running. Setting false only clears the flag, which both loops watch in order to end.
	/// </summary>
	public virtual bool visible
	{
		get
		{
			return _visible;
		}

		set
		{
			if ( _visible == value )
				return;

			_visible = value;
			if ( !value )
				return;

			StartCoroutine( AnimateVerticalPhysics() );
			StartCoroutine( AnimateUpdate() );
		}
	}
	
	
	/// <summary>
	/// True from show until the slide-out finishes, while _visible is the requested state.
	/// </summary>
	public bool _isVisible;

	IEnumerator AnimateVerticalPhysics()
	{	
		if ( _animateVerticalPhysics || !_visible )
            yield break;

		// Makes this bar the head: the previous head now points its _underShade here, so it and
		// every older bar move up one order.
		_isVisible = true;
		_stackOrder = 0;
		if ( _bottomShade )
		{
			_bottomShade._underShade = this;
		}
		_underShade = null;
		_bottomShade = this;
		_animateVerticalPhysics = true;
		float altitude = 0f;
		float acceleration = 0f;
        // Alpha falls with stack order: order 0 gives 1, order 1 gives 0.75 and order 3 gives
        // 0.25.
        bgTexture.color = FadeColor( bgColor, Mathf.Lerp( 0.25f, 1f, Mathf.InverseLerp( 3f, 0f, _stackOrder ) ) );
		while ( _isVisible )
		{
			yield return null;
            
            bgTexture.color = FadeColor( bgColor, Mathf.Lerp( 0.25f, 1f, Mathf.InverseLerp( 3f, 0f, _stackOrder ) ) );
            indicatorText.color = label.color = FadeColor( Color.white, Mathf.Lerp( 0.25f, 1f, _pulseLerp * Mathf.InverseLerp( 3f, 0f, _stackOrder ) ) );
			indicatorRing.color = indicatorText.color * 0.5f;
			// Skips hidden bars along the chain; reaching the head while it is hidden ends the
			// walk with null.
			while ( _underShade && !_underShade._isVisible )
            {
                _underShade = ( _underShade == _bottomShade ) ? null : _underShade._underShade;
            }
			int stackOrder_ = _stackOrder;
			_stackOrder = _underShade ? _underShade._stackOrder + 1 : 0;
			// Measures font and width again on an order change, and every frame at order 0, where
			// the pulse changes the height.
			if ( stackOrder_ != _stackOrder || _stackOrder == 0 )
			{
				float labelHeight = _height * GUIMain.UIScale * ( 1f + ( ( _stackOrder == 0 ) ? 0.5f * _pulseLerp : 0f ) );
				label.fontSize = Mathf.FloorToInt( labelHeight - 8f * GUIMain.UIScale );
				_shadeWidth = _labelTextWidth = _pendingLabelTextWidth = Mathf.Max( label.GetScreenRect().width + labelHeight + 4f * GUIMain.UIScale, _idealWidth * GUIMain.UIScale );
			}
			// The Max below lifts the bar to its slot at once. It falls toward a lower slot by
			// subtracting an acceleration that grows by 294 per second, e.g. from 36 to 12 when
			// the bar beneath hides (_height 24, scale 1, no offset or pulse). Acceleration resets
			// once altitude is at or below stack order times inset height.
			acceleration = altitude <= _stackOrder * pixelInset.height ? 0f : acceleration + Time.unscaledDeltaTime * 30f * 9.8f;
			altitude = Mathf.Max( altitude - acceleration, _verticalOffset + 12f * GUIMain.UIScale + _stackOrder * _height * GUIMain.UIScale + ( ( _stackOrder > 0 ) ? _height * 0.5f * _pulseLerp * GUIMain.UIScale : 0f ) );
			
			// The bottom bar adds 1.2 times its height to make room for the ring.
			pixelInset = new Rect( pixelInset.x, altitude, _shadeWidth + ( ( _stackOrder == 0 ) ? pixelInset.height * 1.2f : 0 ), pixelInset.height );
			
			// Clears the field directly, so no coroutine restarts; AnimateUpdate sees it and
			// slides out.
			if ( _stackOrder >= maxMessageChain && _visible )
            {
                _visible = false;
            }
        }
		_animateVerticalPhysics = false;
		// Clears the head only if no newer bar has taken it.
		_bottomShade = ( _bottomShade == this ) ? null : _bottomShade;
	}

	IEnumerator AnimateUpdate()
	{
		if ( _animateUpdate || !visible )
			yield break;

        // Background and ring appear first; the label stays hidden until the first slide ends.
        indicatorRing.enabled = true;
        indicatorText.enabled = true;
        bgTexture.enabled = true;
        label.enabled = false;

		_animateUpdate = true;
        
        label.text = message;
        // Measures the current message the same way as the message setter.
        _labelTextWidth = _pendingLabelTextWidth = Mathf.Max( label.GetScreenRect().width + _pixelInset.height + 4f * GUIMain.UIScale, _idealWidth * GUIMain.UIScale );
        
        float animLerp = 0f;
		
        bgColor = BackgroundColor.Evaluate( 1f );
        
        // Slide-in from 0 to text width plus overshoot, taking 0.5 s.
        while ( animLerp < 1f )
        {
			yield return null;
			animLerp = Mathf.MoveTowards( animLerp, 1f, Time.unscaledDeltaTime * _slideSpeed );
			_shadeWidth = Mathf.SmoothStep( 0f, _labelTextWidth + _slideOvershoot * GUIMain.UIScale, animLerp );
        }

        label.enabled = true;

		animLerp = 0f;
		
		// Settles back to text width three times faster, while the colour moves from the gradient
		// end to _fadeGoal.
		while ( animLerp < 1f )
        {
			yield return null;
			animLerp = Mathf.MoveTowards( animLerp, 1f, Time.unscaledDeltaTime * _slideSpeed * 3f );
			_shadeWidth = Mathf.SmoothStep( _labelTextWidth + _slideOvershoot * GUIMain.UIScale, _labelTextWidth, animLerp );
			bgColor = BackgroundColor.Evaluate( Mathf.Lerp( 1f, _fadeGoal, animLerp ) );
        }

        while ( _visible )
		{
			yield return null;
			
			// _currentMessage starts unset, so a non-null message also takes this branch once just
			// after showing. The branch flashes to full colour, measures the new text, tweens the
			// width to it and then fades back.
			if ( message != _currentMessage )
			{
				animLerp = 0f;
				_pulseLerp = 1f;
				while ( animLerp < 1f )
				{
					yield return null;
					animLerp = Mathf.MoveTowards( animLerp, 1f, Time.unscaledDeltaTime * _slideSpeed * 20f );
					bgColor = BackgroundColor.Evaluate( Mathf.Lerp( _fadeGoal, 1f, animLerp ) );
				}
				label.text = message;
				_pendingLabelTextWidth = Mathf.Max( label.GetScreenRect().width + _pixelInset.height + 4f * GUIMain.UIScale, _idealWidth * GUIMain.UIScale );
				_currentMessage = message;
				label.enabled = false;
				animLerp = 0f;
				while ( animLerp < 1f )
				{
					yield return null;
					animLerp = Mathf.MoveTowards( animLerp, 1f, Time.unscaledDeltaTime * _slideSpeed * 20f );
					_shadeWidth = Mathf.SmoothStep( _labelTextWidth, _pendingLabelTextWidth, animLerp );
				}
				label.enabled = true;
                _labelTextWidth = _pendingLabelTextWidth;
				animLerp = 0f;
				while ( animLerp < 1f )
				{
					yield return null;
					animLerp = Mathf.MoveTowards( animLerp, 1f, Time.unscaledDeltaTime * _slideSpeed * 2.5f );
					bgColor = BackgroundColor.Evaluate( Mathf.Lerp( 1f, _fadeGoal, animLerp ) );
				}
			}
			else
			{
				if ( _stackOrder == 0 )
				{
					// Exponential decay alone never reaches zero, and the MoveTowards step makes
					// sure it does. Only the bottom bar decays the shared pulse.
					_pulseLerp = Mathf.Lerp( _pulseLerp, 0f, Time.unscaledDeltaTime * 5f );
					_pulseLerp = Mathf.MoveTowards( _pulseLerp, 0f, Time.unscaledDeltaTime );
				}
				bgColor = BackgroundColor.Evaluate( _fadeGoal );
			}
        }

		// Slide-out: the bar widens to the overshoot, then shrinks to zero while the gradient
		// fades to 0.
		animLerp = 0f;
		
		while ( animLerp < 1f )
        {
			yield return null;
			animLerp = Mathf.MoveTowards( animLerp, 1f, Time.unscaledDeltaTime * _slideSpeed * 3f );
			_shadeWidth = Mathf.SmoothStep( _labelTextWidth, _labelTextWidth + _slideOvershoot * GUIMain.UIScale, animLerp );
			bgColor = BackgroundColor.Evaluate( Mathf.Lerp( _fadeGoal, 1f, animLerp ) );
        }

		animLerp = 0f;
		
		while ( animLerp < 1f )
        {
			yield return null;
			animLerp = Mathf.MoveTowards( animLerp, 1f, Time.unscaledDeltaTime * _slideSpeed * 2f );
			_shadeWidth = Mathf.SmoothStep( _labelTextWidth + _slideOvershoot * GUIMain.UIScale, 0f, animLerp );
			bgColor = BackgroundColor.Evaluate( Mathf.Lerp( 1f, 0f, animLerp ) );
        }

        indicatorRing.enabled = false;
        indicatorText.enabled = false;
        label.enabled = false;
        bgTexture.enabled = false;

		// Ends the loop in AnimateVerticalPhysics on its next frame.
		_isVisible = false;
		yield return null;
		_animateUpdate = false;
	}
	
	
	public virtual void OnEnable()
	{
        // Keeps every part hidden until the bar is shown, and resets _fadeGoal.
        indicatorRing.enabled = false;
        indicatorText.enabled = false;
        label.enabled = false;
        bgTexture.enabled = false;
        _fadeGoal = 0.9f;
	}
	
	
	public virtual void OnDisable()
	{
        indicatorRing.enabled = false;
        indicatorText.enabled = false;
        label.enabled = false;
        bgTexture.enabled = false;

		// Marks the bar as off screen, so newer bars skip it in the chain.
		_isVisible = false;
	}
	
	
	public virtual void Awake()
	{
		gameObject.tag = "GUIShade";
		// Applies the serialized PixelInset through the setter, so every part gets an initial
		// position.
		pixelInset = PixelInset;
	}
}
