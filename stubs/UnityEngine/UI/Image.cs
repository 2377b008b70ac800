// Stand-in for UnityEngine.UI.Image: holds its sprite and colour; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
