// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): events, Text,
// Image, Button, Slider, GridLayoutGroup and EventSystem keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Unity's UnityEvent also calls the persistent listeners set up in the Inspector. This stub
    /// keeps none of those, so only listeners added through AddListener ever run.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        // Listeners added from code are not serialized, so a copied event starts without them.
        [NonSerialized]
        private List<UnityAction> listeners;

        private List<UnityAction> Listeners
        {
            get { return listeners ?? (listeners = new List<UnityAction>()); }
        }

        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        /// <summary>Calls the listeners present when it starts, so a listener may change the list.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in Listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        [SerializeField]
        private string m_Text = "";

        /// <summary>null is kept as "".</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Stand-in only: a tap on the button. Invokes onClick when the button is active in the
        /// hierarchy, enabled and interactable.
        /// </summary>
        public void Press()
        {
            if (gameObject.activeInHierarchy && enabled && interactable)
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float m_MinValue = 0f;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private float m_Value;

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                this.value = m_Value;
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        /// <summary>Kept within minValue..maxValue.</summary>
        public float value
        {
            get { return m_Value; }
            // Unity's Slider also rounds the value when wholeNumbers is set, and it raises
            // onValueChanged when the value changes. This stub has neither and only clamps, so
            // setting minValue or maxValue re-clamps the value without notifying anyone.
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField]
        private Vector2 m_CellSize = new Vector2(100f, 100f);

        [SerializeField]
        private Vector2 m_Spacing = Vector2.zero;

        [SerializeField]
        private int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = value; }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        [SerializeField]
        private int m_DragThreshold = 10;

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }
    }
}
