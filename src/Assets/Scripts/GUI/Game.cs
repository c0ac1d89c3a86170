/*
 * Holds the game's name as one shared, editable static string.
 */
using UnityEngine;

public static class Game {
	public static string Name="stratO";
}
