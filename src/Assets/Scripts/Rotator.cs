/*
 * Turns the object 90 degrees about its Y axis, at 90 degrees per second, each time the serialized
 * rotateTrigger flag is set, for example from the Inspector.
 */
using UnityEngine;
using System.Collections;

public class Rotator : MonoBehaviour
{
    [SerializeField]
    private bool rotateTrigger;

    bool _isRotating;

    void Start()
    {
        _isRotating = false;
    }

    void DoRotate()
    {
        // Clearing the flag first means one set of the flag gives one turn; a flag set during a
        // turn is dropped by the guard below, not queued.
        rotateTrigger = false;
        StartCoroutine(RotateLeftOverTime());
    }

    IEnumerator RotateLeftOverTime()
    {
        if (_isRotating)
            yield break;

        _isRotating = true;
        // The end rotation is found by applying the turn and restoring the old rotation, so the
        // loop can then step toward it.
        Quaternion oldRotation = transform.rotation;
        transform.Rotate(new Vector3(0, 90, 0));
        Quaternion endRotation = transform.rotation;
        transform.rotation = oldRotation;

        while (transform.rotation != endRotation)
        {
            yield return null;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, endRotation, 90 * Time.deltaTime);
        }

        _isRotating = false;
    }

    void Update()
    {
        if (rotateTrigger)
            DoRotate();
    }
}
