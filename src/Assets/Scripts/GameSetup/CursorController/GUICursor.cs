/*
 * Shows a mouse-following cursor image, used through the static guicursor instance; other code
 * sets visible. A coroutine started on enable checks every 0.1 s of real time and, while visible
 * is set or the image has not yet faded out, updates alpha and position every frame. It then
 * disables the image.
 */
using System.Collections;
using UnityEngine;

public class GUICursor : MonoBehaviour
{
	public static GUICursor guicursor;

	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private UnityEngine.UI.Image cursorImage;

	public bool visible;

	[SerializeField]
	private Vector2 _pixelOffset;

    private bool _CursorUpdate;

	private void Awake()
	{
        _CursorUpdate = false;
		GUICursor.guicursor = this;
	}

	private void OnEnable()
	{
		base.StartCoroutine("CursorUpdate");
	}

    private void OnDisable()
    {
        base.StopCoroutine("CursorUpdate");
        this._CursorUpdate = false;
    }

	private IEnumerator CursorUpdate()
	{
        // Exits if a loop is already running, so only one loop runs at a time.
        if (this._CursorUpdate)
            yield break;
        this._CursorUpdate = true;

		float alpha = 0f;

		while (this._CursorUpdate)
		{
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + 0.1f)
				yield return null;

			while (this.visible || alpha > 0f) {
				yield return null;
				this.cursorImage.enabled = true;

				// Alpha rises 25 per second and falls 5 per second: about 0.04 s to appear and 0.2
				// s to vanish.
				alpha = Mathf.MoveTowards (alpha, visible ? 1 : 0, Time.unscaledDeltaTime * (visible ? 25 : 5));

				cursorImage.color = new Color (1, 1, 1, alpha);
				rectTransform.position = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0);
			}

			this.cursorImage.enabled = false;
		}
        this._CursorUpdate = false;
    }
}
