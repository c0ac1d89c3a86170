/*
 * Keeps a static reference, the tutorial AI's current manoeuvre and its control state.
 */
using UnityEngine;

public class AITutorialPlayer : MonoBehaviour
{
    public static AITutorialPlayer aiTutorialPlayer;
    public enum AI_Manoeuvre { neutral, climb, dive, turnLeft, turnRight, rollLeft, rollRight, brake }
    public AI_Manoeuvre ai_manoeuvre;
    public InputHandler.PlayerControlState playerControlState;

    void Awake()
    {
        aiTutorialPlayer = this;
    }

    // the AI flies, the human keeps the menu buttons
    public static InputHandler.PlayerControlState AIOverrideControlState(InputHandler.PlayerControlState human, InputHandler.PlayerControlState ai)
    {
        ai.start = human.start;
        ai.back = human.back;
        ai.north = human.north;
        ai.south = human.south;
        ai.east = human.east;
        ai.west = human.west;
        ai.confirm = human.confirm;
        ai.cancel = human.cancel;
        // Every flight value comes from ai unchanged; only the eight button fields are
        // overwritten.
        return ai;
    }
}
