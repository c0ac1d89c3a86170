/*
 * Raises a pillar out of the ground, settles it into a shape, and later retires it. On enable,
 * ActivateRaise waits one physics step, then picks the target size, rumble clip and whether to
 * slam, using heightMult, how squarely the pillar faces the player and
 * SuperConductor._bSideActive. It then starts PillarThread, which launches RaisePillar.
 * RaisePillar eases scale and rotation toward maxScale and endRotation, drags the particles and
 * gate along the top, and then starts AnimatePillarBehaviour for the chosen Behaviour.
 * PillarThread meanwhile samples slamForce and calls Destroy during the outro collapse or once the
 * pillar is hidden and far away. The raising flag links all three coroutines.
 */
using UnityEngine;
using System.Collections;

public class Pillar : MonoBehaviour {

	/// <summary>
	/// Mathf.Lerp clamps its t, so values outside 0..1 act like the nearer end. The thresholds 0.6
	/// and 0.3 pick the slam, sound, particle and rumble tiers.
	/// </summary>
	public float heightMult;
	public enum Behaviour{ normal, jumping, spear };

	public GameObject gateObject, rumbleSpeaker;
	[SerializeField] GameObject _particleSystem;
	public AudioClip raiseClip0;
	public AudioClip raiseClip1;
	public AudioClip raiseClip2;
	public AudioClip slamClip0;
	public AudioClip slamClip1;

	/// <summary>
	/// Set in ActivateRaise and cleared by RaisePillar once the scale is exact and the wobble is
	/// zero. While it is true, PillarThread samples every frame instead of every 0.2 s.
	/// </summary>
	bool raising;
	public Vector3 maxScale;
	public int pillarIndex;
	public Quaternion endRotation;
	/// <summary>
	/// The non-slam phase of RaisePillar places the pillar at this point, offset along forward by
	/// the decaying wobble.
	/// </summary>
	public Vector3 slamAnchorPosition;
	bool slam;
	float wobble;
	float wobbleOffset;

	/// <summary>
	/// Forward speed of the pillar top, computed in PillarThread. It stays zero while behaviour is
	/// normal.
	/// </summary>
	public float slamForce;
	/// <summary>
	/// When this is set, the pillar leaves rumbleSpeaker's volume, pitch and clip alone, does not
	/// start it playing, and never shows its particle burst.
	/// </summary>
	public Pillar pseudoParent;

	[SerializeField] GhostBox _ghostBox;

	[SerializeField] Material greebleMaterial;
	[SerializeField] Material spawnGlowMaterial;

	public Behaviour behaviour;

	void Awake()
	{
		
		// The particle system is detached so it keeps its world placement. RaisePillar moves it by
		// hand every frame.
		_particleSystem.transform.parent = null;
		_particleSystem.particleSystem.enableEmission = false;
		_particleSystem.particleSystem.emissionRate = 0f;
	}

	void OnEnable()
	{
		// Destroy only deactivates the pillar, so each re-enable must reset this state before
		// raising again.
		slamForce = 0f;
		raising = false;
		StartCoroutine( ActivateRaise() );
	}

	void OnDisable()
	{
		// The detached particle system is not switched off along with this object, so it is
		// cleared and hidden here explicitly.
		if (_particleSystem)
		{
			_particleSystem.particleSystem.enableEmission = false;
			_particleSystem.particleSystem.Clear();
			_particleSystem.SetActive( false );
		}
		CancelInvoke();
	}

	/// <summary>
	/// Deactivates the pillar, gate and ghost box rather than destroying them. Deactivating the
	/// GameObject also stops every coroutine running on this component.
	/// </summary>
	void Destroy()
	{
		rumbleSpeaker.audio.Stop();
		rumbleSpeaker.audio.dopplerLevel = 0f;
		
		StopCoroutine( AnimatePillarBehaviour() );
		gateObject.SetActive( false );
		gameObject.SetActive( false );
		_ghostBox.gameObject.SetActive( false );
	}

	IEnumerator ActivateRaise()
	{
		// Everything below reads the transform and heightMult after one physics step, not at the
		// moment of enabling.
		yield return new WaitForFixedUpdate();
		
		// Dot of forward with the direction to the player, remapped so 0.9 or less gives 0 and 1
		// gives 1. For example, 0.95 gives 0.5, so heightCap = Lerp(24, 6, 0.5) = 15.
		var pillarFacingPlayer = Mathf.InverseLerp(
			.9f, 1f,
			Vector3.Dot( (Player.player.transform.position - transform.position).normalized, transform.forward ) );
		var heightCap = Mathf.Lerp( 24, 6, pillarFacingPlayer );
		// heightMult 0 gives 5 and 1 gives heightCap. With a cap of 24 and heightMult 0.5,
		// 0.5^1.35 ≈ 0.39, so maxHeight ≈ 5 + 19 × 0.39 ≈ 12.4.
		var maxHeight = Mathf.Lerp( 5, heightCap, Mathf.Pow( heightMult, 1.35f ) );
		
		rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		rigidbody.interpolation          = RigidbodyInterpolation.Interpolate;
		
		// The fifth power keeps pillars wide until heightMult nears 1. For example, 0.8^5 ≈ 0.33
		// gives a width of about 4.25 − 3.75 × 0.33 ≈ 3.0.
		maxScale =
			new Vector3(
				Mathf.Lerp( 4.25f, .5f, Mathf.Pow( heightMult, 5 ) ),
				Mathf.Lerp( 4.25f, .5f, Mathf.Pow( heightMult, 5 ) ),
				Mathf.Min( 250, maxHeight ) );
		
		wobble = 0;
		slam = false;
		wobbleOffset = Random.Range( -Mathf.PI, Mathf.PI );
		
		// Tall pillars, or any pillar while the side is active, slam 30% of the time. Side-active
		// pillars slam in every case. Other pillars get a plain raise clip, and low pillars get
		// raiseClip2 at volume heightMult + 0.25.
		if (heightMult > 0.6f || SuperConductor._bSideActive)
		{
			if (!pseudoParent)
			{
				rumbleSpeaker.audio.volume = heightMult;
			}
			if (Random.value < 0.3f)
			{
				slam = true;
				wobble = Random.Range( 4f, 8f );
				maxScale = Vector3.Scale( maxScale, new Vector3( .75f, .75f, 1.1f ) );
				maxScale.y = Mathf.Min(250, maxScale.y);
				if (!pseudoParent)
				{
					rumbleSpeaker.audio.pitch = Mathf.Lerp( .65f, 1f, heightMult );
					rumbleSpeaker.audio.clip  = Random.value < .5f ? slamClip0 : slamClip1;
				}
			}
			else if (SuperConductor._bSideActive)
			{
				slam = true;
				wobble = Random.Range( 4f, 8f );
				if (!pseudoParent)
				{
					rumbleSpeaker.audio.pitch = Mathf.Lerp( .65f, 1f, heightMult );
					rumbleSpeaker.audio.clip  = Random.value < .5f ? slamClip0 : slamClip1;
				}
			}
			else if (!pseudoParent)
			{
				rumbleSpeaker.audio.pitch = Mathf.Lerp( .8f, 1.2f, heightMult );
				rumbleSpeaker.audio.clip  = Random.value < .5f ? raiseClip0 : raiseClip1;
			}
		}
		else
		{
			if (!pseudoParent)
			{
				rumbleSpeaker.audio.pitch  = Mathf.Lerp( .8f, 1.2f, heightMult );
				rumbleSpeaker.audio.volume = heightMult + .25f;
				rumbleSpeaker.audio.clip   = raiseClip2;
			}
		}
		
		// OnEnable clears raising before this coroutine starts, so this setup runs once per
		// enable.
		if (!raising)
		{
			raising = true;
			
			gateObject.SetActive( true );
			// The top sits 8 × scale.z along forward, and the gate 16 units past it. For example,
			// scale.z 2 puts the gate 32 units out.
			gateObject.transform.position = transform.position + transform.forward * (8f * transform.localScale.z + 16f);
			// Using the player direction as the up vector keeps the gate's orientation tied to
			// where the player is.
			gateObject.transform.LookAt( transform.position, (Player.player.transform.position - gateObject.transform.position).normalized );
			
			if (SuperConductor._bSideActive)
			{
				// Reading renderer.material gives a per-pillar instance, so RaisePillar can fade
				// this emission by wobble without touching other pillars.
				renderer.material = spawnGlowMaterial;
				renderer.material.SetColor( "_Emission", Color.white );
			}
			else
				renderer.material = greebleMaterial;
			
			StartCoroutine( PillarThread() );
			if (!pseudoParent)
			{
				rumbleSpeaker.audio.dopplerLevel = 0f;
				rumbleSpeaker.audio.Play();
			}
			
			CancelInvoke();
		}
	}


	void DumpParticles()
	{
		_particleSystem.transform.position = transform.position;
		_particleSystem.transform.rotation = transform.rotation;
		_particleSystem.transform.localScale = new Vector3( maxScale.x, maxScale.y, 1 );
		_particleSystem.particleSystem.enableEmission = true;
		// maxParticles cubes a random value to favour small bursts. For example, r = 0.5 gives
		// Lerp(30, 90, 0.125) = 37.
		_particleSystem.particleSystem.emissionRate = heightMult > 0.6f ? 55 : heightMult > 0.3f ? 33 : 11;
		_particleSystem.particleSystem.maxParticles = (int)Mathf.Lerp( 30, 90, Mathf.Pow( Random.value, 3 ) );
	}

	IEnumerator RaisePillar()
	{
		if (SuperConductor._bSideActive)
		{
			// Integer Random.Range gives 1 to 3. The raise waits until the score's sixteenth
			// counter reaches GetNextBeat's result plus 4, which ties the start to the music.
			var nextTime = SuperConductor._superConductor._scoreTime.GetNextBeat( Random.Range( 1, 4 ) ) + 4;
			while (SuperConductor._superConductor._scoreTime._timeSixteenth < nextTime)
				yield return null;
		}

		if (!pseudoParent)
		{
			_particleSystem.SetActive( true );
			DumpParticles();
		}

		// The loop ends when the pillar settles (raising cleared), is deactivated, or the outro
		// begins.
		while (gameObject.activeInHierarchy && raising && EventManager.gamestage != EventManager.GameStage.outro)
		{
			yield return null;

			if (slam)
			{
				// Lerp gives an ease-out, and MoveTowards adds a minimum speed so the value
				// actually arrives. The slam aims at 110% of maxScale. Once z passes maxScale.z,
				// slam clears and the else branch eases back down, giving an overshoot.
				transform.localScale = Vector3.Lerp( transform.localScale, maxScale * 1.1f, Time.deltaTime * Mathf.Lerp( 1.5f, 2.5f, heightMult ) );
				transform.localScale = Vector3.MoveTowards( transform.localScale, maxScale * 1.1f, Time.deltaTime * 30 );
				transform.rotation = Quaternion.Lerp( transform.rotation, endRotation, Time.deltaTime * Mathf.Lerp( 1.5f, 2.5f, heightMult ) );
				transform.rotation = Quaternion.RotateTowards( transform.rotation, endRotation, Time.deltaTime * 30 );
				if (transform.localScale.z > maxScale.z)
					slam = false;
				behaviour = Behaviour.normal;
			}
			else
			{
				transform.localScale = Vector3.Lerp( transform.localScale, maxScale, Time.deltaTime * Mathf.Lerp( 1.5f, 2.5f, heightMult ) );
				transform.localScale = Vector3.MoveTowards( transform.localScale, maxScale, Time.deltaTime );
				transform.rotation = Quaternion.Lerp( transform.rotation, endRotation, Time.deltaTime * Mathf.Lerp( 1.5f, 2.5f, heightMult ) );
				transform.rotation = Quaternion.RotateTowards( transform.rotation, endRotation, Time.deltaTime );
				wobble = Mathf.Lerp( wobble, 0, Time.deltaTime * 8 );
				wobble = Mathf.MoveTowards( wobble, 0f, Time.deltaTime * 2f);
				// Amplitude wobble decays by both Lerp and 2 units/s until it reaches exactly 0.
				// The sine runs at 45 rad/s (about 7 Hz), phase-shifted by wobbleOffset so
				// neighbouring pillars differ.
				transform.position = slamAnchorPosition + transform.forward * wobble * Mathf.Sin( Time.time % (Mathf.PI * 2) * 45f + wobbleOffset );
			}

			// MoveTowards returns its target exactly once it is within one step, so scale and
			// wobble both reach exact values and this branch ends the raise.
			if (transform.localScale == maxScale && wobble == 0f)
			{
				renderer.material = greebleMaterial;
				_particleSystem.particleSystem.emissionRate = 0f;
				raising = false;
			}
			else
			{
				// wobble is the colour t, clamped, so wobble of 1 or more shows white and the glow
				// darkens as the wobble dies.
				_particleSystem.particleSystem.emissionRate = Mathf.Lerp( _particleSystem.particleSystem.emissionRate, 0f, Time.deltaTime );
				if (renderer.sharedMaterial != greebleMaterial)
					renderer.material.SetColor( "_Emission", Color.Lerp( Color.black, Color.white, wobble ) );
			}

			_particleSystem.transform.position = transform.position + transform.forward * (8 * transform.localScale.z);
			_particleSystem.transform.rotation = transform.rotation;
			gateObject.transform.position = transform.position + transform.forward * (8f * transform.localScale.z + 16f);

			if (heightMult > 0.6f)
			{
				if (rumbleSpeaker.audio.isPlaying)
				{
					// Each frame adds timeScale × 0.25 × a distance factor × volume × a clip-time
					// factor. The distance factor is 1 within 48 units and 0 beyond 128. The
					// clip-time factor is 1 at 0.8 s and 0 beyond ±0.5 s. For example, 88 units
					// and time 1.05 give 0.25 × 0.5 × 0.5 = 0.0625 at volume 1.
					ChaseCamera.chasecamera.rumbleQueue += Time.timeScale * .25f * Mathf.InverseLerp( 128, 48, (rumbleSpeaker.transform.position - ChaseCamera.chasecamera.CameraPosition).magnitude ) * rumbleSpeaker.audio.volume * Mathf.InverseLerp(.5f, 0f, Mathf.Abs(rumbleSpeaker.audio.time - .8f));
					ChaseCamera.chasecamera.vibrationQueue += Time.timeScale * .25f * Mathf.InverseLerp( 128, 48, (rumbleSpeaker.transform.position - ChaseCamera.chasecamera.CameraPosition).magnitude ) * rumbleSpeaker.audio.volume * Mathf.InverseLerp(.5f, 0f, Mathf.Abs(rumbleSpeaker.audio.time - .8f));
				}
			}
			else if (heightMult > 0.3f && rumbleSpeaker.audio.isPlaying)
			{
				// The middle tier uses half strength, a 24–128 unit distance range, and a peak at
				// 0.3 s into the clip.
				ChaseCamera.chasecamera.rumbleQueue += Time.timeScale * .125f * Mathf.InverseLerp( 128, 24, (rumbleSpeaker.transform.position - ChaseCamera.chasecamera.CameraPosition).magnitude ) * rumbleSpeaker.audio.volume * Mathf.InverseLerp(.5f, 0f, Mathf.Abs(rumbleSpeaker.audio.time - .3f));
				ChaseCamera.chasecamera.vibrationQueue += Time.timeScale * .125f * Mathf.InverseLerp( 128, 24, (rumbleSpeaker.transform.position - ChaseCamera.chasecamera.CameraPosition).magnitude ) * rumbleSpeaker.audio.volume * Mathf.InverseLerp(.5f, 0f, Mathf.Abs(rumbleSpeaker.audio.time - .3f));
			}
		}

		if (SuperConductor._bSideActive)
		{
			var behaviourAssignment = Random.Range( 0, 100f );
			// The roll is 0–100. Below 75 gives normal. From 75 to 80 gives spear when maxScale.z
			// is under 50, otherwise jumping. From 80 up gives jumping.
			behaviour = behaviourAssignment < 75 ? Behaviour.normal : behaviourAssignment < 80 && maxScale.z < 50 ? Behaviour.spear : Behaviour.jumping;
		}
		else
			behaviour = Behaviour.normal;

		if (behaviour != Behaviour.normal)
		{
			// The ghost box previews the size the behaviour will reach: full maxScale for jumping,
			// or the spear's 0.25/0.25/3 stretch.
			_ghostBox.maxScale = behaviour == Behaviour.jumping ? maxScale : behaviour == Behaviour.spear ? Vector3.Scale( maxScale, new Vector3( .25f, .25f, 3f ) ) : maxScale;
			_ghostBox.gameObject.SetActive( true );
		}
		
		renderer.material = greebleMaterial;

		if (gameObject.activeInHierarchy)
			StartCoroutine( AnimatePillarBehaviour() );
	}

	IEnumerator AnimatePillarBehaviour()
	{
		while (gameObject.activeInHierarchy && EventManager.gamestage != EventManager.GameStage.outro)
		{
			// Non-normal behaviours fall back to normal as soon as the side is no longer active.
			if (behaviour != Behaviour.normal && !SuperConductor._bSideActive)
				behaviour = Behaviour.normal;

			if (behaviour == Behaviour.jumping)
			{
				// Jumping squashes z to 65% on one beat and restores it on the next. Each move
				// takes 0.1 s at 10 units of animLerp per second, and the outer loop repeats the
				// cycle.
				var nextTime = SuperConductor._superConductor._scoreTime.GetNextBeat( 1 );
				while (SuperConductor._superConductor._scoreTime._timeSixteenth < nextTime)
					yield return null;
				for (float animLerp = 0; animLerp < 1f;)
				{
					transform.localScale = new Vector3( maxScale.x, maxScale.y, Mathf.Lerp( maxScale.z, maxScale.z * .65f, animLerp ) );
					gateObject.transform.position = transform.position + transform.forward * (8f * transform.localScale.z + 16f);
					yield return null;
					animLerp = Mathf.MoveTowards( animLerp, 1f, Time.deltaTime * 10f );
				}
				nextTime = SuperConductor._superConductor._scoreTime.GetNextBeat( 1 );
				while (SuperConductor._superConductor._scoreTime._timeSixteenth < nextTime)
					yield return null;
				for (float animLerp = 0; animLerp < 1f;)
				{
					transform.localScale = new Vector3( maxScale.x, maxScale.y, Mathf.Lerp( maxScale.z * .65f, maxScale.z, animLerp ) );
					gateObject.transform.position = transform.position + transform.forward * (8f * transform.localScale.z + 16f);
					yield return null;
					animLerp = Mathf.MoveTowards( animLerp, 1f, Time.deltaTime * 10f );
				}
			}
			else if (behaviour == Behaviour.spear)
			{
				for (float animLerp = 0; animLerp < 1f;)
				{
					// The spear thins to a quarter and triples in length over 0.1 s, then holds.
					// When the side ends, the outer loop switches it to normal.
					transform.localScale = new Vector3( Mathf.Lerp( maxScale.x, maxScale.x * .25f, animLerp ), Mathf.Lerp( maxScale.y, maxScale.y * .25f, animLerp ), Mathf.Lerp( maxScale.z, maxScale.z * 3, animLerp ) );
					gateObject.transform.position = transform.position + transform.forward * (8f * transform.localScale.z + 16f);
					yield return null;
					animLerp = Mathf.MoveTowards( animLerp, 1f, Time.deltaTime * 10f );
				}
				_ghostBox.gameObject.SetActive( false );
				while (SuperConductor._bSideActive && EventManager.gamestage != EventManager.GameStage.outro)
					yield return null;
			}
			else if (behaviour == Behaviour.normal)
			{
				bool pagoda = false;
				bool mutant = false;
				float pagodaLayer = 0f;
				float pagodaLayerSpacing = 2f;
				for (float animLerp = 0; animLerp < 1f;)
				{
					// Lerp from the current scale with a growing t pulls a squashed or stretched
					// pillar back toward maxScale over about 0.1 s.
					transform.localScale = Vector3.Lerp( transform.localScale, maxScale, animLerp );
					gateObject.transform.position = transform.position + transform.forward * (8f * transform.localScale.z + 16f);
					if (pagoda)
					{
						if (transform.localScale.z > pagodaLayer)
						{
							var pagodaWidth = VMath.Remap( 0, transform.localScale.z, maxScale.x * 3 , maxScale.x * 1.25f, transform.localScale.z, 1f, false );
							var pagodaPillarLayer =
								EndlessLevelManager.endlesslevelmanager.SpawnPillar( mutant ? transform.TransformPoint(
									new Vector3(
										Random.Range( -transform.localScale.x, transform.localScale.x ),
										Random.Range( -transform.localScale.y, transform.localScale.y ),
										Random.Range( -transform.localScale.z, transform.localScale.z ) ) ) : transform.TransformPoint( Vector3.forward * pagodaLayer ), transform.forward, this );
							
							if (!mutant)
								pagodaPillarLayer.maxScale = new Vector3( pagodaWidth, pagodaWidth, .125f );
							else
							{
								if (Random.value < 0.5f)
									pagodaPillarLayer.maxScale = new Vector3( pagodaWidth * Random.Range( 1, 1.25f ), maxScale.x * Random.Range( 0.05f, 0.25f), maxScale.x * Random.Range( 0.05f, 0.25f));
								else
									pagodaPillarLayer.maxScale = new Vector3( maxScale.x * Random.Range( 0.05f, 0.25f), pagodaWidth * Random.Range( 1, 1.25f ), maxScale.x * Random.Range( 0.05f, 0.25f));
							}
							
							if (pagodaLayer > 0)
							{
								
								pagodaPillarLayer =
									EndlessLevelManager.endlesslevelmanager.SpawnPillar( mutant ? transform.TransformPoint(
										new Vector3(
											Random.Range( -transform.localScale.x, transform.localScale.x ),
											Random.Range( -transform.localScale.y, transform.localScale.y ),
											Random.Range( -transform.localScale.z, transform.localScale.z ) ) ) : transform.TransformPoint( Vector3.forward * -pagodaLayer ), transform.forward, this );
								if (!mutant)
									pagodaPillarLayer.maxScale = new Vector3( pagodaWidth, pagodaWidth, .125f );
								else
								{
									if (Random.value < 0.5f)
										pagodaPillarLayer.maxScale = new Vector3( pagodaWidth * Random.Range( 1, 1.25f ), maxScale.x * Random.Range( 0.05f, 0.25f), maxScale.x * Random.Range( 0.05f, 0.25f));
									else
										pagodaPillarLayer.maxScale = new Vector3( maxScale.x * Random.Range( 0.05f, 0.25f), pagodaWidth * Random.Range( 1, 1.25f ), maxScale.x * Random.Range( 0.05f, 0.25f));
								}
							}
							if (mutant)
							{
								// Integer Random.Range(1, 2) always yields 1.
								pagodaLayerSpacing = Random.Range( 1, 2 );
							}
							pagodaLayer += pagodaLayerSpacing;
						}
					}
					yield return null;
					animLerp = Mathf.MoveTowards( animLerp, 1f, Time.deltaTime * 10f );
				}
				_ghostBox.gameObject.SetActive( false );
				// Once the pillar has settled, cheaper physics settings are restored, and yield
				// break ends the animation for good.
				rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
				rigidbody.interpolation = RigidbodyInterpolation.None;
				yield break;
			}
			yield return null;
		}
	}

	IEnumerator PillarThread()
	{
		// Waiting one frame starts RaisePillar after ActivateRaise has finished its setup.
		yield return null;

		if (gameObject.activeInHierarchy)
			StartCoroutine( RaisePillar() );

		var pillarTop = transform.position + transform.forward * 8 * transform.localScale.z;
		var pillarTop_ = pillarTop;
		var pillarTopTime_ = Time.time;
		var pillarTopDeltaPos = Vector3.zero;

		bool collapse = false;
		
		while (gameObject.activeInHierarchy)
		{
			pillarTop = transform.position + transform.forward * 8 * transform.localScale.z;
			pillarTopDeltaPos = pillarTop - pillarTop_;
			// Forward component of the top's displacement divided by elapsed time. For example,
			// 0.6 units in 0.2 s gives 3. Time equality keeps the previous value instead of
			// dividing by zero.
			slamForce = behaviour == Behaviour.normal ? 0f : Time.time == pillarTopTime_ ? slamForce : pillarTopDeltaPos.magnitude * Vector3.Dot( pillarTopDeltaPos.normalized, transform.forward) / (Time.time - pillarTopTime_);
			pillarTop_ = pillarTop;
			pillarTopTime_ = Time.time;

			// Sampling runs every frame while raising or collapsing, and every 0.2 s otherwise.
			yield return raising || EventManager.gamestage == EventManager.GameStage.outro ? null : new WaitForSeconds( 0.2f );

			// ActivateRaise zeroed the doppler level while the sound started. From the first
			// sample on, it is restored to 1.
			rumbleSpeaker.audio.dopplerLevel = 1f;

			if (EventManager.gamestage == EventManager.GameStage.outro)
			{
				if (!collapse)
				{
					collapse = true;
					renderer.material = greebleMaterial;
				}
				// The collapse shrinks z toward 0 and sinks the pillar 50 units/s until its world
				// z scale is under 0.1 or it leaves view.
				if (transform.lossyScale.z < 0.1f || !renderer.isVisible)
					break;
				transform.localScale = Vector3.Lerp( transform.localScale, new Vector3( transform.localScale.x, transform.localScale.y, 0 ), Time.deltaTime * Mathf.Lerp(
					2f, 4, Mathf.Pow( heightMult, 3 ) ) );
				transform.position -= transform.forward * Time.deltaTime * 50f;
			}
			else if (!raising || EventManager.gamestage != EventManager.GameStage.outro)
			{
				if (!renderer.isVisible)
				{
					// Height is ignored by zeroing y. The pillar is retired only when it is unseen
					// and more than 1.5 × SpawnRadius away horizontally.
					if (Vector3.Scale( transform.position - Player.player.transform.position, new Vector3( 1, 0, 1 ) ).magnitude > EndlessLevelManager.endlesslevelmanager.SpawnRadius * 1.5f)
						break;
				}
			}
		}

		Destroy();

	}
}
