// Stand-in for Unity's uGUI components (Text, Image, Button, Slider, InputField, Dropdown, ...) as plain behaviours.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        // null stands for the default UI material.
        public Material material;
        // Whether a press on it is caught here (see PointerInput.Click).
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public Font font;
        public int fontSize = 14;

        // Never null, as in Unity.
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [NonSerialized] private Sprite m_OverrideSprite;

        // Reads back the sprite shown: the override if set, else sprite.
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
        }

        // No real pixels here: a sprite's native size is taken as 100x100.
        public void SetNativeSize()
        {
            if (overrideSprite == null)
                return;
            if (transform is RectTransform rect)
                rect.sizeDelta = new Vector2(100f, 100f);
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        // The target graphic: the Image on the same object (added if missing, as every uGUI control has one).
        public Image image
        {
            get
            {
                Image found = GetComponent<Image>();
                return found != null ? found : (Image)gameObject.AddComponent(typeof(Image));
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [NonSerialized] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable)
                return;
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value = 0f;
        [NonSerialized] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        // Clamped to [minValue, maxValue]; listeners hear only real changes.
        void Set(float input)
        {
            float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (m_Value == v)
                return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new List<OptionData>();
        [SerializeField] private int m_Value;

        // Clamped to the options; with no options listed (scene built without them) any index >= 0 is kept.
        public int value
        {
            get { return m_Value; }
            set { m_Value = options.Count == 0 ? Math.Max(0, value) : Math.Clamp(value, 0, options.Count - 1); }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
    }

    public class ScrollRect : UIBehaviour
    {
    }
}
