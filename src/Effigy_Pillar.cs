/*
 * Subclass of LerpPos that adds no members of its own.
 */
using UnityEngine;

public class Effigy_Pillar : LerpPos {
}
