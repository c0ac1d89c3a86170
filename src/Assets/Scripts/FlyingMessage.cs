/*
 * Shows a series of tutorial sprites in front of the player and moves to the next sprite only
 * after the current one has been looked at properly and has then left the screen. Show places the
 * first image and starts ShowMessages. On each fixed update, while the sprite is on screen, a
 * sight score climbs toward 1 as long as IsSeenProperly holds. While it is off screen it is placed
 * again and advances only if the score reached 1. Past the last sprite the renderer is disabled,
 * which ends the loop.
 */
using UnityEngine;
using System.Collections;

public class FlyingMessage : MonoBehaviour {

    [SerializeField]
	Sprite[] _sprites;
	int spriteIndex = 0;
	SpriteRenderer _spriteRenderer;
	float opacity;
    [SerializeField]
    bool _persistent;
    [SerializeField]
    bool _manualMode;

    float _sightScore;

    bool _isShowingMessages;
	
	// -----------------------------------
	void Awake () {
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_spriteRenderer.enabled = false;
		_spriteRenderer.color = new Color(1f, 1f, 1f, 0f); 
	}

    public void Show(int index = 0)
    {
        spriteIndex = index;
        _sightScore = 0f;

        // The object is detached so that unit scale and the world placement below do not depend on
        // a parent.
        transform.parent = null;
        transform.localScale = Vector3.one;

        PlaceTutorialImage(false);

        StartCoroutine(ShowMessages());
    }

    void PlaceTutorialImage(bool advanceSprite)
    {
        if (spriteIndex < _sprites.Length)
        {
            // The index stops at _sprites.Length, which means no images are left.
            spriteIndex += advanceSprite ? 1 : 0;
        }
        if(spriteIndex < _sprites.Length)
        {
            // put new image onto renderer and reset its opacity
            _spriteRenderer.sprite = _sprites[spriteIndex];
            opacity = 0f;

            // set position on player's forward, but slightly lower
            Vector3 newPos = Player.player.transform.forward;
            // The player's forward is flattened so that the sprite faces horizontally. The
            // direction is then tilted down with y = -0.25 and the sprite is set 90 units away, a
            // little below eye level.
            newPos.y = 0f;
            newPos = newPos.normalized;
            transform.rotation = Quaternion.LookRotation(newPos, Vector3.up);
            newPos.y = -0.25f;
            newPos = newPos.normalized;
            transform.position = Player.player.transform.position + newPos * 90f;
            _sightScore = advanceSprite ? 0f : _sightScore;
        }
        else if (advanceSprite) {
            _spriteRenderer.enabled = false;
        }
    }

    bool IsSeenProperly()
    {
        // All four must hold: the sprite faces along the camera (dot above 0.65), sits near the
        // view centre by a threshold that depends on field of view, and is between 10 and 75 units
        // from the camera.
        return
            Vector3.Dot(Camera.main.transform.forward, transform.forward) > 0.65f &&
            Vector3.Dot(Camera.main.transform.InverseTransformPoint(transform.position).normalized, Vector3.forward) > VMath.Remap(60f, 120f, 0.9f, 0.75f, Camera.main.fieldOfView) &&
            (transform.position - Camera.main.transform.position).magnitude > 10f &&
            (transform.position - Camera.main.transform.position).magnitude < 75f;
    }

    IEnumerator ShowMessages()
    {
        // return without starting another coroutine if we are currently in the middle of one
        if (_isShowingMessages) yield break;
        _isShowingMessages = true;

        _spriteRenderer.enabled = true;

        while (_spriteRenderer.enabled)
        {
            yield return new WaitForFixedUpdate();
            // swap tutorial messages if off screen
            if (!_spriteRenderer.isVisible)
            {
                // The exact comparison with 1 works because MoveTowards lands exactly on its
                // target.
                PlaceTutorialImage(_sightScore == 1f);
            }
            // check if player has seen message
            else if(_sightScore < 1f){
                // At 3 per second, about a third of a second of proper viewing fills the score.
                _sightScore = Mathf.MoveTowards(
                    _sightScore, 
                    1f, 
                    IsSeenProperly() ? Time.deltaTime * 3f : 0f);
            }

            opacity = Mathf.MoveTowards(opacity, 1f, Time.deltaTime * 1.5f);
            _spriteRenderer.color = new Color(1f, 1f, 1f, opacity);
        }

        _spriteRenderer.enabled = false;
        yield return new WaitForFixedUpdate();
        // In manual mode the tutorial step is left for other code to complete.
        if (!_manualMode)
        {
            TutorialSequence.tutorialsequence.StepComplete();
        }

        _isShowingMessages = false;

        if (!_persistent)
        {
            Destroy(gameObject);
        }
    }
}
