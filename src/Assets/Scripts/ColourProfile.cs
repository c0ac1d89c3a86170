using UnityEngine;

public class ColourProfile : MonoBehaviour {
	
	[System.Serializable]
	public struct Profile {
		[Header("Sky")]
		public Color 	skyColor, skyBounceColor, skyAmbientColor, skyKeyColor, skyFogColor;
		[Header("Horizon")]
		public Color 	horizonColor, horizonBounceColor, horizonAmbientColor, horizonKeyColor, horizonFogColor;
		[Header("Ground")]
		public Color 	groundColor, groundBounceColor, groundAmbientColor, groundKeyColor, groundFogColor;
	}
	/// <summary>
	/// Indexed by ColourManager.linearOrGamma: element 0 for gamma, element 1 for linear colour
	/// space.
	/// </summary>
	public Profile[] profile;
}
