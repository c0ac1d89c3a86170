/*
 * Swaps this object's look between normal, colour-blind and B-side variants as global options
 * change. Awake saves the original shader, texture, colours and light colour before anything is
 * swapped, because OnColorBlindUpdate and OnBSideChange put those saved values back when an option
 * is off. OnEnable subscribes both handlers to EventManager and applies the current state at once,
 * and OnDisable unsubscribes them. Each colour swap runs only when its matching use flag is set.
 */
using UnityEngine;

public class CBSwapper : MonoBehaviour {

    public Texture colorBlindTexture;
    public Shader bSideShader;

    [SerializeField]
    bool useColorBlindColor;
    public Color colorBlindColor;

    [SerializeField]
    bool useColorBlindTintColor;
    [SerializeField]
    public Color colorBlindTintColor;
    Color tintColor;

    Shader aSideShader;
    Texture texture_normal;
    public Color color_normal;

    LineRenderer lineRenderer;
    [SerializeField]
    bool useLineRendererColor;
    [SerializeField]
    Color lineRendererDefaultStartColor;
    [SerializeField]
    Color lineRendererDefaultEndColor;
    [SerializeField]
    Color lineRendererCBStartColor;
    [SerializeField]
    Color lineRendererCBEndColor;

    [SerializeField]
    bool useLightColor;
    Color lightDefaultColor;
    [SerializeField]
    Color lightCBColor;


    void GetNormalColors() {
        aSideShader = renderer.material.shader;
        texture_normal = renderer.material.mainTexture;

        lineRenderer = GetComponent<LineRenderer>();
        if (light) {
            lightDefaultColor = light.color;
        }

        if (renderer.material.HasProperty("_TintColor")) {
            tintColor = renderer.material.GetColor("_TintColor");
        }
        if (renderer.material.HasProperty("_Color")) {
            color_normal = renderer.material.color;
        } else {
            // A material with no _Color property clears useColorBlindColor, so OnColorBlindUpdate
            // never writes material.color to it.
            if (useColorBlindColor) {
                useColorBlindColor = false;
            }
        }
    }

    void OnColorBlindUpdate() {
        // Colour-blind on with a colour-blind texture assigned picks that texture; off with a
        // saved texture picks the saved one; in any other case the current texture is kept.
        renderer.material.mainTexture = OptionColorBlind._isColorBlind && colorBlindTexture ? colorBlindTexture : !OptionColorBlind._isColorBlind && texture_normal ? texture_normal : renderer.material.mainTexture;

        if (light && useLightColor) {
            light.color = OptionColorBlind._isColorBlind ? lightCBColor : lightDefaultColor;
        }

        if (lineRenderer && useLineRendererColor) {
            lineRenderer.SetColors(OptionColorBlind._isColorBlind ? lineRendererCBStartColor : lineRendererDefaultStartColor, OptionColorBlind._isColorBlind ? lineRendererCBEndColor : lineRendererDefaultEndColor);
        }

        if (useColorBlindColor) {
            renderer.material.color = OptionColorBlind._isColorBlind ? colorBlindColor : color_normal;
        }

        if (useColorBlindTintColor) {
            renderer.material.SetColor("_TintColor", OptionColorBlind._isColorBlind ? colorBlindTintColor : tintColor);
        }
    }

    void OnBSideChange() {
        // The B-side shader is used only when one is assigned and SuperConductor reports B-side
        // active; otherwise the shader saved in Awake is restored.
        renderer.material.shader = bSideShader && SuperConductor._bSideActive ? bSideShader : aSideShader;
    }

    void OnEnable() {
        EventManager.onColorBlindChange += OnColorBlindUpdate;
        EventManager.onBSideChange += OnBSideChange;

        // Applies the current option state right away, since the events only fire on later
        // changes.
        OnBSideChange();
        OnColorBlindUpdate();
    }

    void OnDisable() {
        EventManager.onColorBlindChange -= OnColorBlindUpdate;
        EventManager.onBSideChange -= OnBSideChange;
    }

	/// <summary>
	/// Runs before OnEnable, so the defaults are saved before any swap overwrites them.
	/// </summary>
	void Awake () {
        GetNormalColors();
	}
}
