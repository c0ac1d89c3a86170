// Stand-in for Unity 4.6's LayerMask: layer names of Unity's built-in layers and the game's user layers.
namespace UnityEngine;

public struct LayerMask
{
    public static int NameToLayer(string layerName) => layerName switch
    {
        "Default" => 0, "TransparentFX" => 1, "Ignore Raycast" => 2, "Water" => 4, "UI" => 5,
        "Gate" => 8, "Enemy" => 9, "Obstacle" => 10, _ => -1
    };
}
