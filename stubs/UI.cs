// Stand-in for Unity's UnityEngine.Events, UnityEngine.UI and UnityEngine.EventSystems: events with
// listeners, the UI components the scripts use, and the pointer handler interfaces. Not the engine;
// nothing is drawn or clicked here: the host invokes onClick and the pointer handlers itself.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Base of both events; Instantiate gives a clone a fresh, empty event.
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float current, min, max = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        // Changing the range clamps the value again, without notifying.
        public float minValue { get => min; set { min = value; current = Mathf.Clamp(current, min, max); } }
        public float maxValue { get => max; set { max = value; current = Mathf.Clamp(current, min, max); } }
        public float value { get => current; set => Set(value, true); }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool notify)
        {
            input = Mathf.Clamp(input, min, max);
            if (input == current)
                return;
            current = input;
            if (notify)
                onValueChanged.Invoke(current);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour { }
}
