/*
 * Shows one sprite from a list by index and hides the renderer for negative indexes.
 */
using UnityEngine;

public class MultiSprite : MonoBehaviour 
{
	[SerializeField]
	Sprite[] sprites;
	SpriteRenderer spriterenderer;
	[SerializeField]
	int spriteIndex = -1;
	
	void Awake()
	{
		spriterenderer = GetComponent<SpriteRenderer>();
		renderer.enabled = spriteIndex >= 0;
	}
	
	public void SetSprite(int index)
	{
		if (index != spriteIndex)
		{
			spriteIndex = index;
			if (spriteIndex >= 0)
			{
				// The index wraps, so 5 with three sprites shows sprite 2; calling again with the
				// same index changes nothing.
				spriterenderer.sprite = sprites[index % sprites.Length];
				renderer.enabled = true;
			}
			else
			{
				renderer.enabled = false;
				spriterenderer.sprite = null;
			}
		}
	}
}
