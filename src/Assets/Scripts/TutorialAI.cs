/*
 * Flies the player's aircraft for tutorial demonstrations by writing its two aileron pitches and
 * two airbrake values once per frame from a coroutine. Each pass first picks an action from the
 * current lesson and flight state, then applies that action as control values computed from the
 * aircraft's orientation, and the action may move the state on, which the lesson reads on the next
 * frame. Any nonzero control value seen at the top of a frame starts a five-second hands-off
 * period, during which no controls are written. All four values are clamped to [-1, 1] at the end
 * of each pass.
 */
using UnityEngine;
using System.Collections;

public class TutorialAI : MonoBehaviour
{
    /// <summary>
    /// Start overwrites these with Accelerate, LevelOut and Level, so a lesson has to be assigned
    /// after Start to take effect.
    /// </summary>
    public TutorialAILesson tutorialAIlesson = TutorialAILesson.StayInverted;
    public TutorialAIAction tutorialAIaction = TutorialAIAction.LevelOut;
    public TutorialAIState tutorialAIstate;

    public enum TutorialAILesson {Accelerate, AirBrakeLeft, AirBrakeRight, Decelerate, KnifeEdgeLeft, KnifeEdgeRight, BankTurnLeft, BankTurnRight, Flip, InvertFlip, StayInverted, Fly};
    public enum TutorialAIState {Level, Inverted, Climbing, BankedLeft90, BankedRight90, BankTurnCompleted, Diving, Stall};
    public enum TutorialAIAction {LeftBrakeTurn90, RightBrakeTurn90, Decelerate, BankLeft90, BankRight90, KnifeEdgeLeft, KnifeEdgeRight, BankPullUp90, Flip, InvertFlip, Invert, StayInverted, Dive, Climb, LevelOut};

    private Player playerCtrl;
    /// <summary>
    /// Seconds left in the hands-off period; public so other code can read or set it.
    /// </summary>
    public float handsOffTime;

    private void Start()
    {
        tutorialAIlesson = TutorialAILesson.Accelerate;
        tutorialAIaction = TutorialAIAction.LevelOut;
        tutorialAIstate = TutorialAIState.Level;
        playerCtrl = GetComponent<Player>();
        handsOffTime = 0f;
        StartCoroutine(ControlUpdate());
    }

    private IEnumerator ControlUpdate()
    {
        while(true)
        {
            // Yielding first means the first control pass runs on the frame after Start.
            yield return null;
            // Any nonzero control value at the start of the pass restarts the five-second
            // countdown.
            if(playerCtrl.leftAileronPitch != 0f || playerCtrl.rightAileronPitch != 0f || playerCtrl.leftAirbrakeActuation != 0f || playerCtrl.rightAirbrakeActuation != 0f)
            {
                handsOffTime = 5f;
            }
            // During the countdown no controls are written; state and action are reset to Diving
            // and LevelOut so that each lesson re-enters its sequence from a diving start when the
            // countdown ends.
            if(handsOffTime > 0f)
            {
                handsOffTime -= Time.deltaTime;
                tutorialAIstate = TutorialAIState.Diving;
                tutorialAIaction = TutorialAIAction.LevelOut;
                continue;
            }
            // Paused frames skip all control writes, and the extra yield means the pause is
            // checked only every second frame.
            if(EventManager.paused)
            {
                yield return null;
                continue;
            }
            // AirBrakeLeft, KnifeEdgeLeft, BankTurnLeft, Flip and InvertFlip have no case here, so
            // under them the action simply carries over from the previous pass.
            switch(tutorialAIlesson)
            {
                case TutorialAILesson.Fly:
                case TutorialAILesson.Accelerate:
                    // Trace: Dive pushes until forward.y falls to -0.3, which sets Diving; then
                    // Climb pulls until forward.y reaches 0.3, which sets Climbing; Climbing is
                    // not Diving, so the cycle repeats.
                    tutorialAIaction = (tutorialAIstate == TutorialAIState.Diving) ? TutorialAIAction.Climb : TutorialAIAction.Dive;                                   
                break;
                case TutorialAILesson.AirBrakeRight:
                    // Cycle: Level climbs, Climbing dives, and Diving at 20 or more speed starts
                    // the right-brake turn, which runs until speed drops under 5 and sets Stall;
                    // Stall levels out, and LevelOut returns to Level.
                    switch(tutorialAIstate)
                    {
                        case TutorialAIState.Level:
                            tutorialAIaction = TutorialAIAction.Climb;
                        break;
                        case TutorialAIState.Stall:
                            tutorialAIaction = TutorialAIAction.LevelOut;
                        break;
                        case TutorialAIState.Diving:
                            // Once RightBrakeTurn90 is chosen, it stays chosen while Diving even
                            // if speed falls below 20, because only the Stall check in the action
                            // can end it.
                            tutorialAIaction = (tutorialAIaction != TutorialAIAction.RightBrakeTurn90) ? (rigidbody.velocity.magnitude < 20f ? TutorialAIAction.Climb : TutorialAIAction.RightBrakeTurn90) : tutorialAIaction;
                        break;
                        case TutorialAIState.Climbing:
                            tutorialAIaction = TutorialAIAction.Dive;
                        break;
                    }
                break;
                case TutorialAILesson.Decelerate:
                    switch(tutorialAIstate)
                    {
                        case TutorialAIState.Level:
                            tutorialAIaction = TutorialAIAction.Climb;
                        break;
                        case TutorialAIState.Stall:
                            tutorialAIaction = TutorialAIAction.LevelOut;
                        break;
                        case TutorialAIState.Diving:
                            // Same pattern as AirBrakeRight, but with both airbrakes and a steeper
                            // pitch target in the Decelerate action.
                            tutorialAIaction = (tutorialAIaction != TutorialAIAction.Decelerate) ? (rigidbody.velocity.magnitude < 20f ? TutorialAIAction.Climb : TutorialAIAction.Decelerate) : tutorialAIaction;
                        break;
                        case TutorialAIState.Climbing:
                            tutorialAIaction = TutorialAIAction.Dive;
                        break;
                    }
                break;
                case TutorialAILesson.KnifeEdgeRight:
                    switch(tutorialAIstate)
                    {
                        case TutorialAIState.Level:
                            tutorialAIaction = TutorialAIAction.Climb;
                        break;
                        case TutorialAIState.Climbing:
                            // The KnifeEdgeRight action never changes the state, so once it is
                            // reached it holds until the lesson changes or a hands-off period
                            // resets the state.
                            tutorialAIaction = TutorialAIAction.KnifeEdgeRight;
                        break;
                        // A forward.y below -0.5 means the nose is more than 30 degrees below the
                        // horizon; up.y above zero means the aircraft is right side up again.
                        case TutorialAIState.Inverted:
                            if(transform.forward.y < -0.5f)
                            {
                                tutorialAIaction = TutorialAIAction.LevelOut;
                                tutorialAIstate = TutorialAIState.Diving;
                            }
                            else if(transform.up.y > 0f)
                            {
                                // Only the state changes here, so the previous action runs for one
                                // more frame before Level selects Climb.
                                tutorialAIstate = TutorialAIState.Level;
                            }
                            else
                            {
                                tutorialAIaction = TutorialAIAction.StayInverted;
                                tutorialAIstate = TutorialAIState.Inverted;
                            }
                        break;
                        // Diving, Stall and the banked states all land here and level out, and a
                        // steep dive keeps or sets Diving.
                        default:
                            tutorialAIaction = TutorialAIAction.LevelOut;
                            if(transform.forward.y < -0.5f)
                            {
                                tutorialAIstate = TutorialAIState.Diving;
                            }
                        break;
                    }
                break;
                case TutorialAILesson.BankTurnRight:
                    switch(tutorialAIstate)
                    {
                        case TutorialAIState.Level:
                            tutorialAIaction = TutorialAIAction.Climb;
                        break;
                        case TutorialAIState.Climbing:
                            // A dot product above 0.9 means the right wing points within about 26
                            // degrees of straight down; the check uses the orientation left by
                            // earlier frames, not this frame's controls.
                            if(Vector3.Dot(transform.right, Vector3.down) > 0.9f)
                            {
                                tutorialAIstate = TutorialAIState.BankedRight90;
                            }
                            tutorialAIaction = TutorialAIAction.BankRight90;
                        break;
                        case TutorialAIState.BankedRight90:
                            // BankPullUp90 sets no state itself, so this lesson stays in
                            // BankedRight90 unless the state is changed elsewhere.
                            tutorialAIaction = TutorialAIAction.BankPullUp90;
                        break;
                        case TutorialAIState.BankTurnCompleted:
                            tutorialAIaction = TutorialAIAction.LevelOut;
                        break;
                        case TutorialAIState.Inverted:
                            if(transform.forward.y < -0.5f)
                            {
                                tutorialAIaction = TutorialAIAction.LevelOut;
                                tutorialAIstate = TutorialAIState.Diving;
                            }
                            else if(transform.up.y > 0f)
                            {
                                tutorialAIstate = TutorialAIState.Level;
                            }
                            else
                            {
                                tutorialAIaction = TutorialAIAction.StayInverted;
                                tutorialAIstate = TutorialAIState.Inverted;
                            }
                        break;
                        default:
                            tutorialAIaction = TutorialAIAction.LevelOut;
                            if(transform.forward.y < -0.5f)
                            {
                                tutorialAIstate = TutorialAIState.Diving;
                            }
                        break;
                    }
                break;
                case TutorialAILesson.StayInverted:
                    switch(tutorialAIstate)
                    {
                        case TutorialAIState.Level:
                            if(transform.forward.y < -0.5f)
                            {
                                tutorialAIaction = TutorialAIAction.LevelOut;
                                tutorialAIstate = TutorialAIState.Diving;
                            }
                            else if(transform.up.y <= 0f)
                            {
                                tutorialAIstate = TutorialAIState.Inverted;
                            }
                            else
                            {
                                // While upright and not diving steeply, the aircraft keeps rolling
                                // toward inverted.
                                tutorialAIaction = TutorialAIAction.Invert;
                                tutorialAIstate = TutorialAIState.Level;
                            }
                        break;
                        case TutorialAIState.Inverted:
                            if(transform.forward.y < -0.5f)
                            {
                                tutorialAIaction = TutorialAIAction.LevelOut;
                                tutorialAIstate = TutorialAIState.Diving;
                            }
                            else if(transform.up.y > 0f)
                            {
                                tutorialAIstate = TutorialAIState.Level;
                            }
                            else
                            {
                                tutorialAIaction = TutorialAIAction.StayInverted;
                                tutorialAIstate = TutorialAIState.Inverted;
                            }
                        break;
                        default:
                            tutorialAIaction = TutorialAIAction.LevelOut;
                            if(transform.forward.y < -0.5f)
                            {
                                tutorialAIstate = TutorialAIState.Diving;
                            }
                        break;
                    }
                break;
            }
            // LeftBrakeTurn90, BankLeft90, KnifeEdgeLeft, Flip and InvertFlip have no case, so
            // under them the controls keep their last values apart from the clamp below.
            switch(tutorialAIaction)
            {
                case TutorialAIAction.LevelOut:
                    if(transform.forward.y < 0.2f)
                    {
                        // Example: level and upright (forward.y 0, up.y 1) gives 0.2125 on both
                        // sides; nose down at forward.y -0.5 gives 0.3375. Scaling by up.y
                        // reverses the command when upside down and fades it to zero in a knife
                        // edge.
                        playerCtrl.leftAileronPitch = -(transform.forward.y - 0.85f) * transform.up.y * 0.25f;
                        playerCtrl.rightAileronPitch = -(transform.forward.y - 0.85f) * transform.up.y * 0.25f;
                    }
                    else
                    {
                        // Level is set once the nose is 0.2 or more above the horizon, which ends
                        // the LevelOut step for the lesson.
                        tutorialAIstate = TutorialAIState.Level;
                    }
                break;
                case TutorialAIAction.RightBrakeTurn90:
                    // Pitch drives toward forward.y 0.25: for example, 0 gives 0.5 and 0.5 gives
                    // -0.5.
                    playerCtrl.leftAileronPitch = (transform.forward.y - 0.25f) * -2f;
                    playerCtrl.rightAileronPitch = (transform.forward.y - 0.25f) * -2f;
                    if(rigidbody.velocity.magnitude < 5f)
                    {
                        tutorialAIstate = TutorialAIState.Stall;
                    }
                    else
                    {
                        // This loop never zeroes an airbrake itself; LevelOut, Climb, Dive, Invert
                        // and StayInverted leave both airbrake values as they were.
                        playerCtrl.rightAirbrakeActuation = 1f;
                    }
                break;
                case TutorialAIAction.Decelerate:
                    // The target is forward.y 0.75; level flight gives 1.5, which the clamp below
                    // cuts to 1.
                    playerCtrl.leftAileronPitch = (transform.forward.y - 0.75f) * -2f;
                    playerCtrl.rightAileronPitch = (transform.forward.y - 0.75f) * -2f;
                    if(rigidbody.velocity.magnitude < 5f)
                    {
                        tutorialAIstate = TutorialAIState.Stall;
                    }
                    else
                    {
                        playerCtrl.leftAirbrakeActuation = 1f;
                        playerCtrl.rightAirbrakeActuation = 1f;
                    }
                break;
                case TutorialAIAction.Climb:
                    // forward.y 0.3 is roughly 17.5 degrees nose up; below that, the pull scales
                    // with up.y so a banked aircraft pulls less.
                    if(transform.forward.y < 0.3f)
                    {
                        playerCtrl.leftAileronPitch = transform.up.y;
                        playerCtrl.rightAileronPitch = transform.up.y;
                    }
                    else
                    {
                        tutorialAIstate = TutorialAIState.Climbing;
                    }
                break;
                case TutorialAIAction.Dive:
                    if(transform.forward.y > -0.3f)
                    {
                        playerCtrl.leftAileronPitch = -transform.up.y;
                        playerCtrl.rightAileronPitch = -transform.up.y;
                    }
                    else
                    {
                        tutorialAIstate = TutorialAIState.Diving;
                    }
                break;
                case TutorialAIAction.Invert:
                    // Left and right get opposite roll terms of size up.y plus a shared pitch
                    // term. Example: upright and level with no spin gives -1 and 1, and the roll
                    // fades as up.y nears zero. The world-space z angular velocity, clamped to
                    // ±0.25, is added with opposite signs.
                    playerCtrl.leftAileronPitch = -transform.up.y - transform.forward.y * transform.up.y * 0.25f + Mathf.Clamp(rigidbody.angularVelocity.z, -0.25f, 0.25f);
                    playerCtrl.rightAileronPitch = transform.up.y - transform.forward.y * transform.up.y * 0.25f - Mathf.Clamp(rigidbody.angularVelocity.z, -0.25f, 0.25f);
                break;
                case TutorialAIAction.StayInverted:
                    // The roll term follows right.y, so a right wing 0.2 high gives 0.2 and -0.2
                    // plus the shared pitch term, with 0.075 times the clamped spin rate as
                    // damping.
                    playerCtrl.leftAileronPitch = transform.right.y * 1f - transform.forward.y * transform.up.y * 0.25f - Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                    playerCtrl.rightAileronPitch = -transform.right.y * 1f - transform.forward.y * transform.up.y * 0.25f + Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                break;
                case TutorialAIAction.KnifeEdgeRight:
                    playerCtrl.leftAileronPitch = -transform.up.y * 2f - Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                    playerCtrl.rightAileronPitch = transform.up.y * 2f + Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                    // The left brake rises from 0 at forward.y 0.1 to 1 at -0.25 and the right
                    // from 0 at -0.1 to 1 at 0.25; both are scaled by how far the right wing
                    // points down, from 0 at dot 0.4 to 1 at 0.6. Example: forward.y 0.1 and dot
                    // 0.5 give left 0 and right about 0.57 × 0.5 ≈ 0.29.
                    playerCtrl.leftAirbrakeActuation = Mathf.InverseLerp(0.1f, -0.25f, transform.forward.y) * Mathf.InverseLerp(0.4f, 0.6f, Vector3.Dot(transform.right, Vector3.down));
                    playerCtrl.rightAirbrakeActuation = Mathf.InverseLerp(-0.1f, 0.25f, transform.forward.y) * Mathf.InverseLerp(0.4f, 0.6f, Vector3.Dot(transform.right, Vector3.down));
                break;
                case TutorialAIAction.BankRight90:
                    // Same airbrake mix as KnifeEdgeRight, but with a quarter of its roll gain.
                    playerCtrl.leftAileronPitch = -transform.up.y * 0.5f - Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                    playerCtrl.rightAileronPitch = transform.up.y * 0.5f + Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                    playerCtrl.leftAirbrakeActuation = Mathf.InverseLerp(0.1f, -0.25f, transform.forward.y) * Mathf.InverseLerp(0.4f, 0.6f, Vector3.Dot(transform.right, Vector3.down));
                    playerCtrl.rightAirbrakeActuation = Mathf.InverseLerp(-0.1f, 0.25f, transform.forward.y) * Mathf.InverseLerp(0.4f, 0.6f, Vector3.Dot(transform.right, Vector3.down));
                break;
                case TutorialAIAction.BankPullUp90:
                    // Bank depth and twice the nose-down amount are added to both sides, so a
                    // deeper bank or a lower nose pulls harder.
                    playerCtrl.leftAileronPitch = -transform.up.y * 2f + Vector3.Dot(transform.right, Vector3.down) + Vector3.Dot(transform.forward, Vector3.down) * 2f - Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                    playerCtrl.rightAileronPitch = transform.up.y * 2f + Vector3.Dot(transform.right, Vector3.down) + Vector3.Dot(transform.forward, Vector3.down) * 2f + Mathf.Clamp(rigidbody.angularVelocity.z, -1f, 1f) * 0.075f;
                    playerCtrl.leftAirbrakeActuation = Mathf.InverseLerp(0.1f, -0.25f, transform.forward.y) * Mathf.InverseLerp(0.4f, 0.6f, Vector3.Dot(transform.right, Vector3.down));
                    playerCtrl.rightAirbrakeActuation = Mathf.InverseLerp(-0.1f, 0.25f, transform.forward.y) * Mathf.InverseLerp(0.4f, 0.6f, Vector3.Dot(transform.right, Vector3.down));
                    // Right aileron authority scales with speed: 0 at 27 or below, 1 at 32 or
                    // above; for example, 29.5 gives half.
                    playerCtrl.rightAileronPitch *= Mathf.InverseLerp(27f, 32f, rigidbody.velocity.magnitude);
                break;
            }
            // Airbrakes are also clamped to -1 on the low side, although this loop only writes
            // values from 0 to 1.
            playerCtrl.leftAileronPitch = Mathf.Clamp(playerCtrl.leftAileronPitch, -1f, 1f);
            playerCtrl.rightAileronPitch = Mathf.Clamp(playerCtrl.rightAileronPitch, -1f, 1f);
            playerCtrl.leftAirbrakeActuation = Mathf.Clamp(playerCtrl.leftAirbrakeActuation, -1f, 1f);
            playerCtrl.rightAirbrakeActuation = Mathf.Clamp(playerCtrl.rightAirbrakeActuation, -1f, 1f);
        }
    }
}
