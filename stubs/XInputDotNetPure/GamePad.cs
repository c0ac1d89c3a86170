// Stand-in for the XInputDotNetPure Xbox pad library: pad states come from the Host (no pad connected until set), vibration is remembered.
using System;

namespace XInputDotNetPure
{
    public enum ButtonState { Pressed, Released }
    public enum PlayerIndex { One, Two, Three, Four }
    public enum GamePadDeadZone { Circular, IndependentAxes, None }

    public struct GamePadButtons
    {
        public readonly ButtonState Start, Back, LeftStick, RightStick, LeftShoulder, RightShoulder, A, B, X, Y;
        public GamePadButtons(ButtonState start, ButtonState back, ButtonState leftStick, ButtonState rightStick, ButtonState leftShoulder, ButtonState rightShoulder, ButtonState a, ButtonState b, ButtonState x, ButtonState y)
        {
            Start = start; Back = back; LeftStick = leftStick; RightStick = rightStick; LeftShoulder = leftShoulder; RightShoulder = rightShoulder; A = a; B = b; X = x; Y = y;
        }
    }

    public struct GamePadDPad
    {
        public readonly ButtonState Up, Down, Left, Right;
        public GamePadDPad(ButtonState up, ButtonState down, ButtonState left, ButtonState right) { Up = up; Down = down; Left = left; Right = right; }
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            public readonly float X, Y;
            public StickValue(float x, float y) { X = x; Y = y; }
        }
        public readonly StickValue Left, Right;
        public GamePadThumbSticks(StickValue left, StickValue right) { Left = left; Right = right; }
    }

    public struct GamePadTriggers
    {
        public readonly float Left, Right;
        public GamePadTriggers(float left, float right) { Left = left; Right = right; }
    }

    public struct GamePadState
    {
        public readonly bool IsConnected;
        public readonly GamePadButtons Buttons;
        public readonly GamePadDPad DPad;
        public readonly GamePadThumbSticks ThumbSticks;
        public readonly GamePadTriggers Triggers;
        public GamePadState(bool isConnected, GamePadButtons buttons, GamePadDPad dPad, GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
        {
            IsConnected = isConnected; Buttons = buttons; DPad = dPad; ThumbSticks = thumbSticks; Triggers = triggers;
        }
    }

    public static class GamePad
    {
        static readonly GamePadState[] states = new GamePadState[4];
        static readonly float[] left = new float[4], right = new float[4];

        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            GamePadState s = states[(int)playerIndex];
            ButtonState u = ButtonState.Released;
            if (!s.IsConnected) return new GamePadState(false, new GamePadButtons(u, u, u, u, u, u, u, u, u, u), new GamePadDPad(u, u, u, u), default(GamePadThumbSticks), default(GamePadTriggers));
            if (deadZone == GamePadDeadZone.None) return s;
            const float l = 7849f / 32767f, r = 8689f / 32767f;
            GamePadThumbSticks t = s.ThumbSticks;
            return new GamePadState(s.IsConnected, s.Buttons, s.DPad,
                new GamePadThumbSticks(Stick(t.Left, l, deadZone), Stick(t.Right, r, deadZone)),
                new GamePadTriggers(Zone(s.Triggers.Left, 30f / 255f), Zone(s.Triggers.Right, 30f / 255f)));
        }

        static float Zone(float v, float dz) { return Math.Abs(v) < dz ? 0 : Math.Sign(v) * Math.Min(1, (Math.Abs(v) - dz) / (1 - dz)); }

        static GamePadThumbSticks.StickValue Stick(GamePadThumbSticks.StickValue v, float dz, GamePadDeadZone deadZone)
        {
            if (deadZone == GamePadDeadZone.IndependentAxes) return new GamePadThumbSticks.StickValue(Zone(v.X, dz), Zone(v.Y, dz));
            float m = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);
            float k = m < dz ? 0 : Zone(m, dz) / m;
            return new GamePadThumbSticks.StickValue(v.X * k, v.Y * k);
        }

        /// <summary>
        /// Motor levels are only stored here for LeftMotor to read back, and no device is driven,
        /// while the real library sends them to the controller through XInput.
        /// </summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            left[(int)playerIndex] = leftMotor; right[(int)playerIndex] = rightMotor;
        }

        internal static float LeftMotor(PlayerIndex playerIndex) { return left[(int)playerIndex]; }

        internal static void SetState(int index, GamePadState state) { states[index] = state; }

        internal static void ResetState()
        {
            Array.Clear(states, 0, 4); Array.Clear(left, 0, 4); Array.Clear(right, 0, 4);
        }
    }
}
