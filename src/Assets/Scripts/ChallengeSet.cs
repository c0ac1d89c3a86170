/*
 * Empty MonoBehaviour that declares no fields or methods, so it adds no behaviour.
 */
using UnityEngine;

public class ChallengeSet : MonoBehaviour {
}
