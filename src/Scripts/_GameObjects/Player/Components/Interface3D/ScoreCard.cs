/*
 * Lays out a card texture and four text fields in pixels scaled by GUIMain.UIScale, with the card
 * margin away from the right edge, and fades them in once any stunt setter is called. The layout
 * runs at Start and whenever EventManager raises onLayoutChange while the component is enabled.
 */
using UnityEngine;

public class ScoreCard : MonoBehaviour
{
	public static ScoreCard scorecard = null;
	public bool _visible;

	[SerializeField]	GUITexture	card;
	[SerializeField]	GUIText		countText;
	[SerializeField]	GUIText		symbolText;
	[SerializeField]	GUIText		nameText;
	[SerializeField]	GUIText		valueText;
	[SerializeField]	Vector2		size			= new Vector2(80f, 100f);
	[SerializeField]	float		margin			= 12f;
	private				float		_visibility;

	public int stuntCount		{ set { countText.text = value.ToString(); _visible = true; } }
	public string stuntName		{ set { nameText.text = value; _visible = true; } }
	public string stuntSymbol	{ set { symbolText.text = value; _visible = true; } }
	public int stuntValue		{ set { valueText.text = value.ToString(); _visible = true; } }

	public void OnUIScaleChanged()
	{
		float s = GUIMain.UIScale;
		float w = size.x * s, h = size.y * s;
		// Example: scale 1 on a 1280-wide screen gives a card 80x100 at x 1188, y 12.
		float x = Screen.width - margin * s - w, y = margin * s;
		card.pixelInset			= new Rect(x, y, w, h);
		countText.fontSize		= Mathf.RoundToInt(14f * s);
		countText.pixelOffset	= new Vector2(x + 6f * s, y + h - 4f * s);
		symbolText.fontSize		= Mathf.RoundToInt(40f * s);
		symbolText.pixelOffset	= new Vector2(x + 6f * s, y + h - 22f * s);
		nameText.fontSize		= Mathf.RoundToInt(11f * s);
		nameText.pixelOffset	= new Vector2(x + 6f * s, y + 36f * s);
		valueText.fontSize		= Mathf.RoundToInt(14f * s);
		valueText.pixelOffset	= new Vector2(x + 6f * s, y + 20f * s);
	}

	void Update()
	{
		// Fades at 4 per second on unscaled time, so a full fade takes 0.25 s and runs while
		// paused.
		_visibility = Mathf.MoveTowards(_visibility, _visible ? 1f : 0f, Time.unscaledDeltaTime * 4f);
		// At full visibility the card is half transparent while the texts are opaque.
		card.color = new Color(0.5f, 0.5f, 0.5f, 0.5f * _visibility);
		countText.color = symbolText.color = nameText.color = valueText.color = new Color(1f, 1f, 1f, _visibility);
	}

	void OnEnable()
	{
		EventManager.onLayoutChange += OnUIScaleChanged;
	}

	void OnDisable()
	{
		EventManager.onLayoutChange -= OnUIScaleChanged;
	}

	void Awake()
	{
		scorecard = this;
	}

	void Start()
	{
		OnUIScaleChanged();
	}
}
