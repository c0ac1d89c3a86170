/*
 * Demo driver: TestThread waits a random 0.5–3 s, counting only while the bar is off screen, then
 * starts UpdateThread. UpdateThread shows the bar with a random label and raises the score by one
 * per second up to maxScore. It then shows a rating with +100 per whole count, fades and hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIShade_Test : GUIShade
{
	private float testScore = 0f;
	private int testScoreCount = 0;
	
	private bool _updateThread = false;
	private IEnumerator UpdateThread()
	{
		if ( !Player.player || _updateThread )
            yield break;

		score = 0f;
		testScore = 0f;
		testScoreCount = 0;
		_fadeGoal = 0.9f;
		visible = true;
		_updateThread = true;

		// The integer overload excludes the upper bound, so this yields 1 to 4 and picks one of
		// four labels.
		float maxScore = Random.Range( 1, 5 );
		
		message = ( maxScore < 2f ? "BARREL ROLL" 
			: maxScore < 3f ? "BACKFLIP" 
			: maxScore < 4f ? "FRONTFLIP" 
			: "NEAR MISS" );

		while ( score < maxScore )
		{
			testScore += Time.unscaledDeltaTime; 
			
			if ( Mathf.Abs( testScore ) > 1f )
			{
				testScore = Mathf.MoveTowards( testScore, 0f, 1f );
				testScoreCount++;
			}

			score = testScoreCount + Mathf.Abs( testScore );

			yield return null;
		}

		// With maxScore 2 the loop stops just above 2, giving "GREAT! +200".
		message = ( score < 2f ? "GOOD!" 
		           : score < 3f ? "GREAT!" 
		           : score < 4f ? "EXCELLENT!" 
		           : score < 5f ? "SUPER!" 
		           : "STUPENDOUS!" ) + " +" + ( testScoreCount * 100 ).ToString();

		float messageTimer = 0.5f;
		while ( messageTimer > 0f )
		{
			yield return null;
			// Over 0.5 s _fadeGoal moves from 0.9 to 0.5, since messageTimer*2 runs from 1 to 0.
			_fadeGoal = Mathf.Lerp( 0.5f, 0.9f, messageTimer * 2f );
			messageTimer -= Time.unscaledDeltaTime;
		}
		visible = false;
		_updateThread = false;
	}

    private bool _testThread = false;
    private IEnumerator TestThread()
    {
        if ( _testThread )
            yield break;

        _testThread = true;

        while ( _testThread )
        {
            yield return null;

            float randomTimer = Mathf.Lerp( 0.5f, 3f, Random.value );
            while ( randomTimer > 0f )
            {
                yield return null;
                if ( !_isVisible )
                    randomTimer -= Time.unscaledDeltaTime;
            }
            
			StartCoroutine( UpdateThread() );
        }

        _testThread = false;
    }

	private void Start()
	{
		StartCoroutine( TestThread() );
	}

	public override void Awake ()
	{	
		base.Awake();
	}
}
