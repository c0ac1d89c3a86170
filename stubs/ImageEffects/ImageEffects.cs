// Stand-in for the Standard Assets image effects and the game's Electron effect: renderer effects that draw nothing here, plain MonoBehaviours holding the fields the game sets.
using UnityEngine;

// Stand-in for Bloom (high quality glow).
public class Bloom : MonoBehaviour { public float bloomIntensity, bloomThreshhold; }

// Stand-in for FastBloom (low quality glow).
public class FastBloom : MonoBehaviour { public float intensity, threshhold; }

// Stand-in for SunShafts.
public class SunShafts : MonoBehaviour { public Color sunColor; public Transform sunTransform; }

// Stand-in for Vignetting (vignette, blur, chromatic aberration).
public class Vignetting : MonoBehaviour { public float intensity, blur, blurDistance, chromaticAberration; }

// Stand-in for NoiseAndGrain.
public class NoiseAndGrain : MonoBehaviour { public float intensityMultiplier; }

// Stand-in for AmbientObscurance (SSAO).
public class AmbientObscurance : MonoBehaviour { }

// Stand-in for AlphaSortedGlobalFog (height fog).
public class AlphaSortedGlobalFog : MonoBehaviour { public float height, heightScale; public Color globalFogColor; }

// Stand-in for Electron (the b-side shell effect).
public class Electron : MonoBehaviour { public float _effectAmount, bSide, bSideShellRadius, bSideShellWidth, sampleDist; public Color bSideTint; }
