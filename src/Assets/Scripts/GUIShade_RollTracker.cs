/*
 * Counts player barrel rolls by adding local z angular velocity over 2π, in turns, each frame.
 * Each full turn adds one to the count and shows the bar, and the score is the count plus the
 * fractional turn.
 */
using UnityEngine;

public class GUIShade_RollTracker : GUIShade
{
	private float currentRotation = 0f;
	private int rotationCount = 0;
	private void Update()
	{
		if ( !Player.player )
			return;

		float playerRotation = Player.player.transform.InverseTransformDirection( Player.player.rigidbody.angularVelocity ).z;
		currentRotation += Time.deltaTime * playerRotation / (2f * Mathf.PI);
		if ( Mathf.Abs( currentRotation ) > 1f )
		{
			currentRotation = Mathf.MoveTowards( currentRotation, 0f, 1f );
			rotationCount++;
			visible = true;
		}

		score = rotationCount + Mathf.Abs( currentRotation );
	}

	public override void Awake ()
	{	
		base.Awake();
	}
	
	private void Start()
	{
		message = "BARREL ROLL";
	}
}
