// Stand-in for UnityEngine.UI.InputField: clicked, it is selected and, while selected, takes typed characters through its validation callback (Backspace deletes the last) and shows them in its Text child.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Unity's InputField : Selectable chain collapses to MonoBehaviour.
    public class InputField : MonoBehaviour, IPointerClickHandler
    {
        // Returns the character to insert, or '\0' to reject it.
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        private OnValidateInput m_OnValidateInput;
        private string m_Text = "";

        public string text { get { return m_Text; } }

        public OnValidateInput onValidateInput
        {
            get { return m_OnValidateInput; }
            set { m_OnValidateInput = value; }
        }

        // A click on the field selects it, which gives it the keyboard until a click elsewhere.
        public void OnPointerClick(PointerEventData eventData) { EventSystem.current.m_Selected = gameObject; }

        private void OnGUI()
        {
            Event e = Event.current;
            if (EventSystem.current.m_Selected != gameObject || e.type != EventType.KeyDown) return;
            // Backspace deletes the character before the caret, which stays at the end.
            if (e.keyCode == KeyCode.Backspace) m_Text = m_Text.Substring(0, System.Math.Max(0, m_Text.Length - 1));
            else
            {
                if (e.character == '\0') return;
                char c = m_OnValidateInput != null ? m_OnValidateInput(m_Text, m_Text.Length, e.character) : e.character;
                if (c == '\0') return;
                m_Text += c;
            }
            // The field shows its text through its Text child, as Unity's default field does.
            Transform shown = transform.Find("Text");
            if (shown != null && shown.GetComponent<Text>() != null) shown.GetComponent<Text>().text = m_Text;
        }
    }
}
