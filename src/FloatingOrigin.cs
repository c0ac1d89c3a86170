/*
 * One shared static offset vector, read and set by other code.
 */
using UnityEngine;

public static class FloatingOrigin
{
    public static Vector3 offset;
}
