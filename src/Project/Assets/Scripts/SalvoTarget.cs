/*
 * A pooled target that rolls its size, health and mass each time it is enabled, runs a death
 * sequence when damaged to zero, and deactivates itself. OnEnable calls OnEnemyStart and starts
 * MainThread, which checks each physics step and ends once the target is off screen and farther
 * than 1.75 spawn radii from the player. Die stops MainThread and runs DeathThread, which burns
 * health down, plays effects, and deactivates about 5.5 seconds later. The two flags keep each
 * coroutine from running twice.
 */
using UnityEngine;
using System.Collections;
 
public class SalvoTarget : MonoBehaviour 
{
    [SerializeField]
    private bool sceneSpawn = false;

    public float health;
    public float maxHealth;

    public float incomingDamageAmount;
    bool _targeted;

    bool _deathThread;
    bool _mainThread;
    
    public virtual void Awake()
    {
        // Pooled instances start inactive unless sceneSpawn is set.
        gameObject.SetActive(sceneSpawn);
        particleSystem.Stop();
    }

    /// <summary>
    /// This Destroy only stops the effects and deactivates the object; it does not destroy it.
    /// </summary>
    void Destroy()
    {
        particleSystem.Stop();
        audio.Stop();
        audio.dopplerLevel = 0f;
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    public virtual void Die()
    {
        if (_deathThread)
            return;
        
        // Stopping by name works only because MainThread is started by name in OnEnable.
        StopCoroutine("MainThread");
        _mainThread = false;

        StartCoroutine(DeathThread());
    }

    public virtual void TakeDamage(float damage)
    {
        incomingDamageAmount -= damage;
        health -= damage;

        if (health <= 0 && !_deathThread)
            Die();
    }

    public virtual void OnEnemyStart()
    {
        targeted = false;

        if (Player.player)
        {
            rigidbody.velocity = Player.player.rigidbody.velocity * 0.5f;
        }
        else
        {
            rigidbody.velocity = Vector3.zero;
        }
        rigidbody.angularVelocity = Vector3.zero;
        // The same r is passed to VMath.Remap with the same extra arguments for scale, health and
        // mass; mass is the cube of the value that multiplies health.
        float r = Random.value;

        transform.localScale = Vector3.one * VMath.Remap(0f, 1f, 5f, 25f, r, 3f);
        health = maxHealth * VMath.Remap(0f, 1f, 1f, 5f, r, 3f);
        incomingDamageAmount = 0f;
        rigidbody.mass = Mathf.Pow(VMath.Remap(0f, 1f, 1f, 5f, r, 3f), 3f);

        renderer.enabled = true;
    }

    void OnEnable()
    {   
        OnEnemyStart();
        StartCoroutine("MainThread");
    }

	public bool targeted
    {
		get {
			return _targeted;
		}
		set {
			if (_targeted != value)
            {
				_targeted = value;	
				// The colour changes only when the flag changes: half-transparent white when
				// targeted, dark red otherwise.
				renderer.material.SetColor("_Color", _targeted == true ? new Color(1f, 1f, 1f, 0.5f) : new Color(0.25f, 0f, 0f, 0.5f));
			}
		}
	}

    IEnumerator DeathThread()
    {
        if (_deathThread)
            yield break;
        _deathThread = true;

		audio.Play();

        particleSystem.startSpeed = 0f;
        particleSystem.emissionRate = 30f;
        particleSystem.startSize = maxHealth;
        particleSystem.Play();

        // Health drops by maxHealth per second until it reaches -2 × maxHealth; from 0 that takes
        // about 2 seconds, and from -50 with maxHealth 100 it takes 1.5.
        while (_deathThread && health > -maxHealth * 2f)
        {
            yield return new WaitForFixedUpdate();

            health -= Time.deltaTime * maxHealth;
        }

        // A faster, denser burst plays for half a second before the target is hidden, and the
        // 5-second wait before deactivation lets the sound and particles finish.
        particleSystem.startSpeed = 10f;
        particleSystem.emissionRate = 100f;

        yield return new WaitForSeconds(0.5f);
        renderer.enabled = false;
        particleSystem.Stop();

        yield return new WaitForSeconds(5f);
        // The flag is cleared before deactivation so a reused instance can die again.
        _deathThread = false;
        Destroy();
    }

    IEnumerator MainThread()
    {
        if (_mainThread)
            yield break;
        _mainThread = true;

        while(_mainThread || _deathThread)
        {
            yield return new WaitForFixedUpdate();
            if (!Player.player)
                continue;

            // A visible target, or one within 1.75 spawn radii of the player, keeps running; only
            // an unseen, distant one clears the flag.
            if (renderer.isVisible)
                continue;

            if ((transform.position - Player.player.transform.position).magnitude <= EndlessLevelManager.endlesslevelmanager.SpawnRadius * 1.75f)
                continue;

            _mainThread = false;
        }

        // Reached when the target leaves range, and deactivates it through the class's own
        // Destroy.
        Destroy();
    }
}
