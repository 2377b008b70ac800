// Stand-in for UnityEngine.UI.Text: holds its string, font, size, colour, alignment and wrap modes; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        // Unity's defaults for a new Text: empty, no font, size 14, upper-left, wrapping, truncated.
        private string m_Text = "";
        private Font m_Font;
        private int m_FontSize = 14;
        private TextAnchor m_Alignment;
        private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        private VerticalWrapMode m_VerticalOverflow;

        public string text
        {
            get { return m_Text; }
            // As in Unity, null is kept as an empty string.
            set { m_Text = value ?? ""; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        public VerticalWrapMode verticalOverflow
        {
            get { return m_VerticalOverflow; }
            set { m_VerticalOverflow = value; }
        }

        // Height the text needs when wrapped to the width of its rect (Unity's layout rule); the
        // measurement is TextGenerator's estimate, lines * fontSize.
        public float preferredHeight
        {
            get
            {
                RectTransform rectTransform = transform as RectTransform;
                float width = rectTransform == null ? 0f : rectTransform.rect.width;
                return TextGenerator.EstimateHeight(m_Text, GetGenerationSettings(new Vector2(width, 0f)));
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            TextGenerationSettings settings = new TextGenerationSettings();
            settings.fontSize = m_FontSize;
            settings.generationExtents = extents;
            settings.horizontalOverflow = m_HorizontalOverflow;
            return settings;
        }
    }
}
