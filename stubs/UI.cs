// Stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events): toggles, sliders and buttons,
// written from how the game and the host use them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (Action call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call) { listeners.Add(call); }

        public void Invoke(T arg)
        {
            foreach (Action<T> call in listeners.ToArray()) call(arg);
        }
    }
}

namespace UnityEngine.UI
{
    public class Toggle : Behaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on = true;
        private ToggleGroup inGroup;

        // As in Unity, a toggle turned on turns the others of its group off, and the group's last one stays on.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                // There is no allowSwitchOff here, so turning off a group's last toggle is always
                // refused; Unity refuses it only when allowSwitchOff is false.
                if (!value && inGroup != null && !inGroup.toggles.Exists(t => t != this && t.on)) return;
                on = value;
                if (value && inGroup != null)
                    foreach (Toggle other in inGroup.toggles.ToArray())
                        if (other != this) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return inGroup; }
            set
            {
                if (inGroup != null) inGroup.toggles.Remove(this);
                inGroup = value;
                if (value != null) value.toggles.Add(this);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        [NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float> { }

        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();
        public bool interactable = true;
        private float current;

        public float value
        {
            get { return current; }
            set
            {
                if (current == value) return;
                // Unity clamps the value to minValue and maxValue (0 to 1 by default); this stub
                // stores any float.
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
