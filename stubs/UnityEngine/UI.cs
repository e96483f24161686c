// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events: the UI components the
// scripts use, clickable buttons and their events. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        internal UnityEvent Copy()
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.listeners.AddRange(listeners);
            return copy;
        }

        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public sealed class EventSystem : UIBehaviour
    {
        static GameObject pointerTarget;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() => current = this;

        /// <summary>
        /// The pointerId is ignored, and the result is true whenever a queued click has set a
        /// target this frame, unlike Unity, which raycasts under that pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => pointerTarget != null;

        /// <summary>A finger presses this object in the next frame, which selects it, and releases it in the frame after, which clicks it: the engine's input module.</summary>
        public static void QueueClick(GameObject target, Action onClick)
        {
            Input.QueueTouch(Vector2.zero);
            Input.QueueAction(() =>
            {
                pointerTarget = target;
                if (current != null) current.currentSelectedGameObject = target;
                Input.QueueAction(onClick);
            });
        }

        internal static void ClearPointer()
        {
            pointerTarget = null;
            if (current) current.currentSelectedGameObject = null;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Material materialValue;

        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>The material drawn with; a default one of its own until one is set.</summary>
        public virtual Material material
        {
            get => materialValue ?? (materialValue = new Material((Shader)null) { name = "Default UI Material" });
            set => materialValue = value;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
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
        float valueField;

        /// <summary>Kept between the slider's ends, 0 and 1.</summary>
        public float value { get => valueField; set => valueField = Mathf.Clamp01(value); }
    }

    /// <summary>Places its active children in rows of cells, constraintCount to a row.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public int constraintCount { get; set; } = 3;

        /// <summary>
        /// Cells are placed in Update, rows centred on x = 0 and starting at y = 0, with no
        /// spacing, padding or alignment, unlike Unity's layout pass. For example, with 3 to a row
        /// and 100-wide cells, the fourth active child goes to (-100, -100).
        /// </summary>
        private void Update()
        {
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                int column = i % constraintCount, row = i / constraintCount;
                child.localPosition = new Vector3((column - (constraintCount - 1) / 2f) * cellSize.x, -row * cellSize.y, 0);
                i++;
            }
        }
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    }
}
