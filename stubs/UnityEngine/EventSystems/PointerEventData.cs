// Stand-in for UnityEngine.EventSystems.PointerEventData: a pointer event and its screen position.
namespace UnityEngine.EventSystems
{
    // Unity's PointerEventData : BaseEventData : AbstractEventData chain collapses to this class.
    public class PointerEventData
    {
        private Vector2 m_Position;

        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
    }
}
