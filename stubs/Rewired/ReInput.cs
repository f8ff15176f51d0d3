// Stand-in for Rewired (the input-device manager): players' buttons and axes are values the host or a test sets (ReInput.SetButton/SetAxis); none by default, and no joystick; EngineHost.Reset clears them.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    // A value set takes effect at the next frame (latched before the frame's Updates): a button
    // reads as Down in the first frame it is held and Up in the first frame it is let go.
    public static class ReInput
    {
        static readonly Dictionary<int, Player> all = new Dictionary<int, Player>();
        static readonly Dictionary<string, bool> set = new Dictionary<string, bool>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Dictionary<string, bool> now = new Dictionary<string, bool>(), before = new Dictionary<string, bool>();

        static ReInput()
        {
            EngineHost.BeforeUpdate += () => { before = now; now = new Dictionary<string, bool>(set); };
            EngineHost.Resetting += () => { set.Clear(); axes.Clear(); now.Clear(); before.Clear(); };
        }

        public static PlayerHelper players { get { return new PlayerHelper(); } }
        public static ControllerHelper controllers { get { return new ControllerHelper(); } }

        // ---- for the host and tests ----
        public static void SetButton(int playerId, string actionName, bool held) { set[playerId + "/" + actionName] = held; }
        public static void SetAxis(int playerId, string actionName, float value) { axes[playerId + "/" + actionName] = value; }

        internal static bool Held(Dictionary<string, bool> state, int playerId, string actionName)
        {
            bool held;
            return state.TryGetValue(playerId + "/" + actionName, out held) && held;
        }
        internal static bool Now(int playerId, string actionName) { return Held(now, playerId, actionName); }
        internal static bool Before(int playerId, string actionName) { return Held(before, playerId, actionName); }
        internal static float Axis(int playerId, string actionName)
        {
            float value;
            return axes.TryGetValue(playerId + "/" + actionName, out value) ? value : 0f;
        }

        public sealed class PlayerHelper
        {
            // Players are made on first use, one per id.
            public Player GetPlayer(int playerId)
            {
                Player p;
                if (!all.TryGetValue(playerId, out p)) all[playerId] = p = new Player(playerId);
                return p;
            }
        }

        public sealed class ControllerHelper
        {
            public int joystickCount { get { return 0; } }
        }
    }

    public class Player
    {
        public int id { get; private set; }

        internal Player(int id) { this.id = id; }

        public bool GetButton(string actionName) { return ReInput.Now(id, actionName); }
        public bool GetButtonDown(string actionName) { return ReInput.Now(id, actionName) && !ReInput.Before(id, actionName); }
        public float GetAxis(string actionName) { return ReInput.Axis(id, actionName); }
    }
}
