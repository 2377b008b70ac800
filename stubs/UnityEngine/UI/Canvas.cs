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
        }

        // Null for a screen-space overlay canvas: screen points are then canvas world points.
        public Camera worldCamera
        {
            get { return m_WorldCamera; }
        }
    }
}
