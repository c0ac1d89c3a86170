/*
 * Holds a target Transform and a skip flag as inspector data, with no behaviour.
 */
using UnityEngine;

public class GotoSequence : MonoBehaviour
{
    public Transform target;
    public bool skip = false;
}
