// Stand-in for UnityEngine.UI.Graphic: the colour shared by Text and the images; nothing is drawn.
namespace UnityEngine.UI
{
    // Unity's Graphic : UIBehaviour : MonoBehaviour chain (with MaskableGraphic) collapses to this one base.
    public abstract class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
