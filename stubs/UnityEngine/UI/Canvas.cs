// Stand-in for UnityEngine.Canvas: holds its scale factor and camera; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        private float m_ScaleFactor = 1f;
        private Camera m_WorldCamera;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        // Null for a screen-space overlay canvas: screen points are then canvas world points.
        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }
    }
}
