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

    float Held(AI_Manoeuvre manoeuvre)
    {
        return (ai_manoeuvre == manoeuvre) ? 1.0f : 0.0f;
    }

    // the manoeuvre's controls, for both control schemes
    void Update()
    {
        playerControlState.pitch = Held(AI_Manoeuvre.climb);
        playerControlState.pitch_ = Held(AI_Manoeuvre.dive);
        playerControlState.yaw = Held(AI_Manoeuvre.turnLeft);
        playerControlState.yaw_ = Held(AI_Manoeuvre.turnRight);
        playerControlState.roll = Held(AI_Manoeuvre.rollLeft);
        playerControlState.roll_ = Held(AI_Manoeuvre.rollRight);
        playerControlState.brake = Held(AI_Manoeuvre.brake);
        playerControlState.leftAileron = Mathf.Max(playerControlState.pitch, playerControlState.roll);
        playerControlState.leftAileron_ = Mathf.Max(playerControlState.pitch_, playerControlState.roll_);
        playerControlState.rightAileron = Mathf.Max(playerControlState.pitch, playerControlState.roll_);
        playerControlState.rightAileron_ = Mathf.Max(playerControlState.pitch_, playerControlState.roll);
        playerControlState.leftAirbrake = Mathf.Max(playerControlState.yaw, playerControlState.brake);
        playerControlState.rightAirbrake = Mathf.Max(playerControlState.yaw_, playerControlState.brake);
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
        return ai;
    }
}
