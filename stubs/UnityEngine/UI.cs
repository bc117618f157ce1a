// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// the UI components (Text, Image, Button) and the EventSystem. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        internal override bool NeedsRect => true;

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            color = ((Graphic)s).color;
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            text = ((Text)s).text;
        }
    }

    public class Image : Graphic
    {
        public enum OriginVertical { Bottom, Top }

        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public int fillOrigin { get; set; }

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            var o = (Image)s;
            sprite = o.sprite; fillAmount = o.fillAmount; fillOrigin = o.fillOrigin;
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        internal override bool NeedsRect => true;

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            interactable = ((Selectable)s).interactable;
        }
    }

    // Listeners are not copied by Instantiate.
    public class Button : Selectable
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    // EventSystem.current is the one of the loaded scene (set in its Awake).
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public bool IsPointerOverGameObject() => Host.PointerOverUI;
        void Awake() => current = this;
    }
}
