// Stand-ins, not the real code, for the parts that the scripts use from Unity's UI package, the Input
// System (PlayerInput, "send messages" behaviour), TextMeshPro and the Feel feedback player.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
    }

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1f;
        float current;
        public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
    }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public int playerIndex { get; private set; } = -1;

        void Awake()
        {
            int[] taken = Engine.Find<PlayerInput>().Select(p => p.playerIndex).ToArray();
            while (taken.Contains(++playerIndex))
            {
            }
        }

        /// <summary>A press of a gamepad button (West, East, North, South) sends On + its name.</summary>
        public void Press(string button) => Engine.SendAll(gameObject, "On" + button);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}

namespace MoreMountains.Feedbacks
{
    /// <summary>The feedbacks are screen work: only the plays are counted.</summary>
    public class MMF_Player : Behaviour
    {
        public int plays;
        public void PlayFeedbacks() => plays++;
    }
}
