// Stand-in for Unity's UI components (UnityEngine.UI): texts, images, buttons, input fields,
// dropdowns and scroll views, holding what the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool preserveAspect;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke()
            {
                foreach (Action call in listeners.ToArray()) call();
            }
        }
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Dropdown : Behaviour
    {
        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// A plain field here: setting it fires no onValueChanged and does no clamping, unlike
        /// Unity's Dropdown.value.
        /// </summary>
        public int value;
        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> texts) => texts.ForEach(t => options.Add(new OptionData { text = t }));

        public class OptionData
        {
            public string text;
        }
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition;
    }
}
