// Stand-in for UnityEngine.UI.RawImage: holds its texture and colour; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
