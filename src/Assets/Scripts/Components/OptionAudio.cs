/*
 * Registers itself as the static optionaudio instance in Awake.
 */
using UnityEngine;

public class OptionAudio : GUITile
{
    public override void Awake()
    {
        base.Awake();
        optionaudio = this;
    }

    public static OptionAudio optionaudio;
}
