// Stand-in for Unity's UI, events and event-system types; the host's click and typed text reach them.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Calls wired in a scene or prefab, as the inspector sets them: a method sent to an object.
        internal readonly List<KeyValuePair<GameObject, string>> persistent = new List<KeyValuePair<GameObject, string>>();
        public int GetPersistentEventCount() { return persistent.Count; }
        protected void InvokePersistent() { foreach (var call in persistent.ToArray()) if (call.Key) call.Key.SendMessage(call.Value); }
    }
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in calls.ToArray()) a(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        /// <summary>
        /// Unlike Unity, whose one-argument events also run inspector-set calls, this stub's Invoke
        /// runs only listeners added in code and skips persistent.
        /// </summary>
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public class PointerEventData
    {
        public int clickCount;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// This stub ignores eventData, so any pointer button fires onClick; Unity's Button reacts
        /// only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class InputField : Behaviour
    {
        public class SubmitEvent : UnityEvent<string> { }
        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    public class LayoutElement : Behaviour
    {
        public float minHeight;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game keeps one scene; nothing here is called.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.Networking
{
    /// <summary>Imported by the game but not called: it uses WWW.</summary>
    public class UnityWebRequest { }
}
