// Stand-in for the XInput gamepad library (XInputDotNetPure): only what the game calls. Rumble is
// not felt here; each pad's last motor speeds are kept for the host to show.
namespace XInputDotNetPure
{
    public enum PlayerIndex { One = 0, Two = 1, Three = 2, Four = 3 }

    public static class GamePad
    {
        static readonly float[] leftMotors = new float[4], rightMotors = new float[4];

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            int i = (int)playerIndex;
            if (i < 0 || i > 3) return;
            leftMotors[i] = leftMotor;
            rightMotors[i] = rightMotor;
        }

        internal static void Reset() { System.Array.Clear(leftMotors, 0, 4); System.Array.Clear(rightMotors, 0, 4); }

        /// <summary>The last speeds SetVibration gave the pad's motors (0 when it never rumbled).</summary>
        public static (float left, float right) GetVibration(PlayerIndex playerIndex)
        {
            int i = (int)playerIndex;
            return i < 0 || i > 3 ? (0f, 0f) : (leftMotors[i], rightMotors[i]);
        }
    }
}
