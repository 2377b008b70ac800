// Stand-in for UnityEngine.TextGenerator: lays text out in fixed-size cells, as no font is rasterised here.
using System.Collections.Generic;

namespace UnityEngine
{
    // The measurement is a deterministic estimate, not font metrics: every character is
    // fontSize * 0.5 wide and every line fontSize high. With HorizontalWrapMode.Wrap and a positive
    // width, a line breaks after as many characters as fit in that width; '\n' always breaks.
    public class TextGenerator
    {
        private const float CharWidthPerFontSize = 0.5f;

        private readonly List<UIVertex> m_Verts;

        public TextGenerator(int initialCapacity)
        {
            m_Verts = new List<UIVertex>((initialCapacity + 1) * 4);
        }

        // Four corners per character (top-left, top-right, bottom-right, bottom-left), '\n' included
        // as an empty quad, so character i starts at vertex i * 4. Positions are relative to the top
        // left of the text, y growing upward as in Unity.
        public IList<UIVertex> verts
        {
            get { return m_Verts; }
        }

        public int vertexCount
        {
            get { return m_Verts.Count; }
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            float advance = settings.fontSize * CharWidthPerFontSize;
            float lineHeight = settings.fontSize;
            int charsPerLine = CharsPerLine(settings);
            int line = 0;
            int column = 0;
            foreach (char c in str)
            {
                if (c != '\n' && charsPerLine > 0 && column >= charsPerLine)
                {
                    line++;
                    column = 0;
                }
                float left = column * advance;
                float right = c == '\n' ? left : left + advance;
                float top = -line * lineHeight;
                float bottom = top - lineHeight;
                AddVertex(left, top);
                AddVertex(right, top);
                AddVertex(right, bottom);
                AddVertex(left, bottom);
                if (c == '\n')
                {
                    line++;
                    column = 0;
                }
                else
                {
                    column++;
                }
            }
            return true;
        }

        // Lines the text takes with these settings, times fontSize; an empty text takes none.
        internal static float EstimateHeight(string str, TextGenerationSettings settings)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0f;
            }
            int charsPerLine = CharsPerLine(settings);
            int lines = 0;
            foreach (string paragraph in str.Split('\n'))
            {
                if (charsPerLine > 0 && paragraph.Length > charsPerLine)
                {
                    lines += (paragraph.Length + charsPerLine - 1) / charsPerLine;
                }
                else
                {
                    lines++;
                }
            }
            return lines * settings.fontSize;
        }

        // 0 means no wrapping.
        private static int CharsPerLine(TextGenerationSettings settings)
        {
            float advance = settings.fontSize * CharWidthPerFontSize;
            if (settings.horizontalOverflow != HorizontalWrapMode.Wrap || settings.generationExtents.x <= 0f || advance <= 0f)
            {
                return 0;
            }
            return Mathf.Max(1, Mathf.FloorToInt(settings.generationExtents.x / advance));
        }

        private void AddVertex(float x, float y)
        {
            UIVertex vertex = new UIVertex();
            vertex.position = new Vector3(x, y, 0f);
            m_Verts.Add(vertex);
        }
    }
}
