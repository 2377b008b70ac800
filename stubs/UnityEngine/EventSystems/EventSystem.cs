// Stand-in for UnityEngine.EventSystems.EventSystem: there is no pointer over any UI here.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // The scenes' EventSystem objects are not here, so one stand-in always serves as current.
    public class EventSystem
    {
        private static readonly EventSystem s_Current = new EventSystem();

        public static EventSystem current
        {
            get { return s_Current; }
        }

        // No raycaster sees the pointer: it is never over a UI object.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        // As in Unity the list is cleared first; no raycaster hits anything, so it stays empty.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
