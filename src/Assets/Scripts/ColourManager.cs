/*
 * Blends the sky, horizon and ground colour sets of two ColourProfile components and eases a live
 * set toward that blend each frame. CrossfadeProfiles writes targetColour from the two chosen
 * profiles; LateUpdate then moves activeColour part of the way toward targetColour, or all the way
 * when instantUpdate is set. Awake publishes the static colourManager and picks which entry of
 * each profile's array matches the project's colour space. The class only computes activeColour;
 * it sets no renderer or scene colours itself.
 */
using UnityEngine;

public class ColourManager : MonoBehaviour {
	
	public ColourProfile[] colourProfiles;
	
	/// <summary>
	/// Indices into colourProfiles; CrossfadeProfiles clamps both before use, but Awake reads
	/// ProfileA without clamping.
	/// </summary>
	public int 	ProfileA,
				ProfileB;
	public float Crossfade;
	
	/// <summary>
	/// Blend destination; being a struct copy, editing it never changes the source ColourProfile.
	/// </summary>
	public ColourProfile.Profile targetColour;
	/// <summary>
	/// Starts as the default struct, all colours zero, so it fades up to targetColour over the
	/// first frames unless instantUpdate is set.
	/// </summary>
	public ColourProfile.Profile activeColour;
	
	public static ColourManager colourManager;
	
	public bool instantUpdate;
	
	/// <summary>
	/// Used as the index into every ColourProfile.profile array, so each profile needs an entry at
	/// 1 when the project renders in linear space.
	/// </summary>
	public static int linearOrGamma = 0; // gamma or linear?
	
	void Awake () {
		instantUpdate = false;
		//Need to give this a reference so things are properly initialized!
		colourManager = this;
		
		linearOrGamma = QualitySettings.activeColorSpace == ColorSpace.Linear ? 1 : 0; //0 for gamma, 1 for linear.
		
		// Needs a non-empty colourProfiles with ProfileA in range; until CrossfadeProfiles runs,
		// LateUpdate fades toward profile A alone.
		targetColour = colourProfiles[ProfileA].profile[linearOrGamma];
	}
	
	/// <summary>
	/// t blends all fifteen colours from A to B, and Color.Lerp clamps it to 0..1; t = 0.25 gives
	/// 75% of A plus 25% of B in every channel.
	/// </summary>
	public void CrossfadeProfiles (float t){//0 is A, 1 is B
		// Out-of-range indices are pinned to the nearest end: with three profiles, 7 becomes 2 and
		// -1 becomes 0.
		ProfileA = Mathf.Clamp(ProfileA, 0, colourProfiles.Length-1);
		ProfileB = Mathf.Clamp(ProfileB, 0, colourProfiles.Length-1);
		targetColour.skyColor = 			Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].skyColor, colourProfiles[ProfileB].profile[linearOrGamma].skyColor, t);
		targetColour.horizonColor = 		Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].horizonColor, colourProfiles[ProfileB].profile[linearOrGamma].horizonColor, t);
		targetColour.groundColor = 			Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].groundColor, colourProfiles[ProfileB].profile[linearOrGamma].groundColor, t);
		targetColour.skyAmbientColor = 		Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].skyAmbientColor, colourProfiles[ProfileB].profile[linearOrGamma].skyAmbientColor, t);
		targetColour.horizonAmbientColor = 	Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].horizonAmbientColor, colourProfiles[ProfileB].profile[linearOrGamma].horizonAmbientColor, t);
		targetColour.groundAmbientColor = 	Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].groundAmbientColor, colourProfiles[ProfileB].profile[linearOrGamma].groundAmbientColor, t);
		targetColour.skyKeyColor = 			Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].skyKeyColor, colourProfiles[ProfileB].profile[linearOrGamma].skyKeyColor, t);
		targetColour.horizonKeyColor = 		Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].horizonKeyColor, colourProfiles[ProfileB].profile[linearOrGamma].horizonKeyColor, t);
		targetColour.groundKeyColor = 		Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].groundKeyColor, colourProfiles[ProfileB].profile[linearOrGamma].groundKeyColor, t);
		targetColour.skyBounceColor = 		Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].skyBounceColor, colourProfiles[ProfileB].profile[linearOrGamma].skyBounceColor, t);
		targetColour.horizonBounceColor = 	Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].horizonBounceColor, colourProfiles[ProfileB].profile[linearOrGamma].horizonBounceColor, t);
		targetColour.groundBounceColor = 	Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].groundBounceColor, colourProfiles[ProfileB].profile[linearOrGamma].groundBounceColor, t);
		targetColour.skyFogColor = 			Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].skyFogColor, colourProfiles[ProfileB].profile[linearOrGamma].skyFogColor, t);
		targetColour.horizonFogColor = 		Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].horizonFogColor, colourProfiles[ProfileB].profile[linearOrGamma].horizonFogColor, t);
		targetColour.groundFogColor = 		Color.Lerp(colourProfiles[ProfileA].profile[linearOrGamma].groundFogColor, colourProfiles[ProfileB].profile[linearOrGamma].groundFogColor, t);
	}
	
	void LateUpdate () {
		// Using Time.deltaTime as the fraction closes that share of the remaining gap each frame,
		// an exponential ease: at 0.02 s per frame about 2% is covered per frame, roughly 63%
		// after one second. A frame of a second or more snaps.
		activeColour.skyColor = 			Color.Lerp(activeColour.skyColor, targetColour.skyColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.horizonColor = 		Color.Lerp(activeColour.horizonColor, targetColour.horizonColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.groundColor = 			Color.Lerp(activeColour.groundColor, targetColour.groundColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.skyAmbientColor = 		Color.Lerp(activeColour.skyAmbientColor, targetColour.skyAmbientColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.horizonAmbientColor = 	Color.Lerp(activeColour.horizonAmbientColor, targetColour.horizonAmbientColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.groundAmbientColor = 	Color.Lerp(activeColour.groundAmbientColor, targetColour.groundAmbientColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.skyKeyColor = 			Color.Lerp(activeColour.skyKeyColor, targetColour.skyKeyColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.horizonKeyColor = 		Color.Lerp(activeColour.horizonKeyColor, targetColour.horizonKeyColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.groundKeyColor = 		Color.Lerp(activeColour.groundKeyColor, targetColour.groundKeyColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.skyBounceColor = 		Color.Lerp(activeColour.skyBounceColor, targetColour.skyBounceColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.horizonBounceColor = 	Color.Lerp(activeColour.horizonBounceColor, targetColour.horizonBounceColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.groundBounceColor = 	Color.Lerp(activeColour.groundBounceColor, targetColour.groundBounceColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.skyFogColor = 			Color.Lerp(activeColour.skyFogColor, targetColour.skyFogColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.horizonFogColor = 		Color.Lerp(activeColour.horizonFogColor, targetColour.horizonFogColor, instantUpdate ? 1.0f : Time.deltaTime);
		activeColour.groundFogColor = 		Color.Lerp(activeColour.groundFogColor, targetColour.groundFogColor, instantUpdate ? 1.0f : Time.deltaTime);
		
		// Cleared here, so a snap requested through instantUpdate applies to exactly one
		// LateUpdate.
		instantUpdate = false;
	}
}
