/*
 * A GUIShade subtype that adds no behaviour of its own.
 */
using UnityEngine;

public class GUIShade_Stunt : GUIShade
{
}
