// Stand-in for the game's Steam link (sign-in, beta branch, cloud scores): no Steam on this machine, so not beta, no cloud scores, the user is the machine's.
using UnityEngine;

public class SteamStrato : MonoBehaviour
{
	public static SteamStrato steamStrato;
	public static string userName = System.Environment.UserName;
	public static bool betaMode;
	public static bool betaNukeScores;
	public static bool betaBSideCheat;
	public static int betaScoreCheat;
	public static int cloudRingScore;
	public static int cloudStuntScore;
	public static int cloudBSideSurvivalTime;

	void Awake()
	{
		steamStrato = this;
	}
}
