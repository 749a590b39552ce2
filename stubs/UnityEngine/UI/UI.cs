// Stand-in for the Unity engine's UI (UnityEngine, UnityEngine.UI, TMPro): RectTransform, canvas parts, graphics, buttons and input fields.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// These UI classes draw nothing and take no pointer input: unlike Unity's Button, this one
    /// never invokes onClick by itself, and Graphic only holds a colour.
    /// </summary>
    public class RectTransform : Transform { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        /// <summary>Interactable unless it or an enabled parent CanvasGroup says not.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        public Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        /// <summary>Setting a different text shows it in textComponent and raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {

        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
