/*
 * Shows one step object at a time: Awake activates step 0, each StepComplete activates only the
 * next, and past the last step all are hidden.
 */
using UnityEngine;

public class TutorialSequence : MonoBehaviour
{
    public static TutorialSequence tutorialsequence;

    [SerializeField]
    private GameObject[] steps;

    private int step;

    void Awake()
    {
        tutorialsequence = this;
        ShowStep();
    }

    public void StepComplete()
    {
        step++;
        ShowStep();
    }

    private void ShowStep()
    {
        for (int i = 0; i < steps.Length; i++)
            steps[i].SetActive(i == step);
    }
}
