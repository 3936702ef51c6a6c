// Stand-in for the Unity UI and its events: plain UI components, UnityEvent, drag events, and the Animator.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 delta, position;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field here, so setting it fires no onValueChanged, unlike Unity's Toggle.
        /// </summary>
        public bool isOn;
    }

    public class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition, verticalNormalizedPosition;
    }
}

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string currentState;
        public float currentNormalizedTime;
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        /// <summary>
        /// Only records the state name and time for tests to read. The layer is ignored and nothing
        /// animates, unlike Unity's Animator, which plays the state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; currentNormalizedTime = normalizedTime; }
    }
}
