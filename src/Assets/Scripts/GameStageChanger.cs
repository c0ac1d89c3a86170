/*
 * Sets the configured game stage with false as second argument, then reports the tutorial step
 * complete after the next fixed update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStageChanger : MonoBehaviour
{
    [SerializeField]
    private EventManager.GameStage gamestage;

    public void TriggerStage()
    {
        EventManager.eventmanager.SetGameStage( gamestage, false );
        StartCoroutine( DelayStepComplete() );
    }

    private IEnumerator DelayStepComplete()
    {
        yield return new WaitForFixedUpdate();
        TutorialSequence.tutorialsequence.StepComplete();
    }
}
