// Stand-in for UnityEngine.UI.InputField: holds the validation callback set on it; nothing is drawn.
namespace UnityEngine.UI
{
    // Unity's InputField : Selectable chain collapses to MonoBehaviour.
    public class InputField : MonoBehaviour
    {
        // Returns the character to insert, or '\0' to reject it.
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        private OnValidateInput m_OnValidateInput;

        public OnValidateInput onValidateInput
        {
            get { return m_OnValidateInput; }
            set { m_OnValidateInput = value; }
        }
    }
}
