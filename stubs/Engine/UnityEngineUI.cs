// Stand-in for the engine's UI, event system and events; the console is the screen: a line when a Text's text changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;

        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        private string shownText = "";
        public Color color;

        public string text
        {
            get => shownText;
            set
            {
                if (value != shownText)
                {
                    Console.WriteLine(gameObject.name + ": " + value.Replace("\n", " "));
                }
                shownText = value;
            }
        }
    }

    public class Outline : Component
    {
        public Color effectColor;
    }

    public class InputField : Component
    {
        public class SubmitEvent
        {
            private Action<string> listeners;

            public void AddListener(Action<string> call) => listeners += call;
            public void Invoke(string text) => listeners?.Invoke(text);
        }

        public string text = "";
        public bool interactable = true;
        public SubmitEvent onEndEdit = new();
    }

    public class Button : Component
    {
        public UnityEvent onClick = new();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// This is always present, with no EventSystem in the scene. In Unity it is null until an
        /// EventSystem is enabled.
        /// </summary>
        public static EventSystem current { get; } = new();
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}
