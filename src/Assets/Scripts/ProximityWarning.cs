/*
 * Draws one pooled warning marker on an obstacle surface near the player and plays matching audio.
 * ProximityManager calls UpdatePosition for an obstacle in range, which shows, places, tints,
 * spins and scales the marker and then updates the audio. The coroutine started in Start hides the
 * marker once the game stops running or the obstacle goes inactive. It also hides the marker if
 * the player gets more than maxProximity + 1 away after checkDistanceTimer runs out. The
 * renderer's enabled flag marks the marker as in use.
 */
using UnityEngine;
using System.Collections;

public class ProximityWarning : MonoBehaviour
{
    [SerializeField] private Color clearWhite;
    [SerializeField] private AudioClip windClip;
    [SerializeField] private AudioClip lowSpeedClip;

    public GameObject linkedObstacle;
    /// <summary>
    /// Seconds before the distance check may hide the marker; it counts down only while the marker
    /// is shown and is set back to 0 on hide.
    /// </summary>
    public float checkDistanceTimer;
    /// <summary>
    /// Remaining wait before the low-speed clip may play again.
    /// </summary>
    private float chirpTime = 0;

    void Awake()
    {
        audio.clip = null;
        renderer.enabled = false;
    }
    public void Start()
    {
        audio.volume = 0;
        audio.pitch = 0.1f;
		StartCoroutine(ProxWarningThread());
	}

	System.Collections.IEnumerator ProxWarningThread ()
	{
		while (true) 
		{
			//clean-up timings and states
			while (EventManager.gamestage != EventManager.GameStage.running || !renderer.enabled)
				yield return null;

			// Destroy below clears the renderer flag, so hiding from inside this loop also ends
			// it.
			while (EventManager.gamestage == EventManager.GameStage.running && renderer.enabled && linkedObstacle != null && linkedObstacle.activeInHierarchy)
			{
				yield return null;
				
				if (checkDistanceTimer <= 0f)
				{
					if (Player.player != null)
					{
						if ((Player.player.transform.position - transform.position).magnitude > ProximityManager.proximitymanager.maxProximity + 1f)
						{
							Destroy();
						}
					}
				}
				else
				{
					checkDistanceTimer -= Time.deltaTime;
				}
			}

			Destroy();
		}
	}
	
	private void UpdateAudio(float distance)
	{
		// 0 at speeds of 20 or less and 1 at 35 or more; 27.5 gives 0.5, so the wind clip aims at
		// volume 0.5 and pitch Lerp(0.25, 2, 0.25) = 0.6875.
		float speedRatio = Mathf.InverseLerp(20f, 35f, Player.player.rigidbody.velocity.magnitude);

		float targetVolume, targetPitch;
		bool forceSilent = false;
		if (audio.clip == lowSpeedClip)
		{
			targetVolume = 1f;
			targetPitch = 1f;
			
			if (speedRatio > 0)
				forceSilent = true;
		}
		else
		{
			targetVolume = speedRatio;
			targetPitch = Mathf.Lerp(0.25f, 2f, Mathf.Pow(speedRatio, 2f));
			
			if (speedRatio == 0)
				forceSilent = true;
		}
		
		
		// Starts a clip when nothing plays, or stops one that has faded out fully while muted;
		// that stop returns, so the new clip is chosen on a later call.
		if (!audio.isPlaying && !EventManager.paused || (forceSilent && audio.volume <= 0))
		{
			if (audio.isPlaying)
			{
				audio.Stop();
				return;
			}
			
			// A random wait that is shorter the closer the obstacle: up to 0.5 s at maxProximity,
			// up to 0.1 s at distance 1.
			float newChirpTime = Random.value * Mathf.Lerp(0.5f, 0.1f, Mathf.Pow(Mathf.InverseLerp(ProximityManager.proximitymanager.maxProximity, 1f, distance), 2f));
			
			// While slow, the wait counts down and is capped by the fresh random value, so moving
			// closer shortens it.
			if (speedRatio == 0 && chirpTime > 0)
			{
				chirpTime -= Time.unscaledDeltaTime;
				chirpTime = Mathf.Min(chirpTime, newChirpTime);
				return;
			}
			
			audio.clip = speedRatio == 0 ? lowSpeedClip : windClip;
			audio.volume = speedRatio == 0 ? 1f : 0f;
			audio.pitch = speedRatio == 0 ? 1f : 0.1f;
			audio.loop = speedRatio > 0;
			chirpTime = newChirpTime;
			
			audio.Play();
		}
		
		targetVolume = EventManager.gamestage == EventManager.GameStage.outro || forceSilent || EventManager.paused ? 0f : targetVolume;
		
		float newPitch = Mathf.Lerp(audio.pitch, forceSilent ? 0f : targetPitch * Time.timeScale, Time.unscaledDeltaTime * 5f);
		float nextVolume = Mathf.Lerp(audio.volume, targetVolume, Time.unscaledDeltaTime * 5f);
		
		audio.pitch = Mathf.Clamp(newPitch, 0.1f, 4);
		
		// MoveTowards adds a linear step after the Lerp so the volume reaches the target exactly
		// instead of only approaching it.
		audio.volume = Mathf.Clamp(Mathf.MoveTowards(nextVolume, targetVolume, Time.unscaledDeltaTime), 0, 1);
	}

    public void UpdatePosition(Ray positionOrientation, GameObject obstacle, float distance)
    {
        if (!Player.player)
        {
            Destroy();
            return;
        }

        linkedObstacle = obstacle;
        renderer.enabled = true;
        renderer.material.color = Color.Lerp(clearWhite, Color.white, Mathf.InverseLerp(ProximityManager.proximitymanager.maxProximity, 5f, distance));
        transform.position = positionOrientation.origin + (positionOrientation.direction * 0.015f);

        if (positionOrientation.direction.magnitude > 0)
        {
            transform.rotation = Quaternion.LookRotation(positionOrientation.direction);
            transform.Rotate(transform.forward, (distance * 25f + (Time.time % 1f) * (360f)), Space.World);
        }
        // With maxProximity 10, a distance of 7.5 gives a factor of 0.5 and a scale of 5.125; the
        // tint uses the same factor.
        transform.localScale = Mathf.Lerp(0.25f, 10f, Mathf.InverseLerp(ProximityManager.proximitymanager.maxProximity, 5f, distance)) * Vector3.one;

        UpdateAudio(distance);
    }

    /// <summary>
    /// For internal disable sequence
    /// </summary>
    private void DisableProximityWarning()
    {
        if (audio.isPlaying)
        {
            audio.Stop();
        }
        audio.clip = null;
        renderer.enabled = false;
        checkDistanceTimer = 0f;
    }
    private void Destroy()
    {
        DisableProximityWarning();
    }
}
