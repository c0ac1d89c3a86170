/*
 * Logs, then reports the current tutorial step as complete when EndSequence is called.
 */
using UnityEngine;

public class AnimatedTutorialSequenceEnd : MonoBehaviour {
    [SerializeField]
    Animator animator;

    public void EndSequence() {
        Debug.Log("EndSequence");
        TutorialSequence.tutorialsequence.StepComplete();
    }
}
