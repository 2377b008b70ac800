// Stand-in for UnityEngine.EventSystems.EventSystem with its input module: the host's pointer moves onto a UI object and clicks it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // The scenes' EventSystem objects are not here, so one stand-in always serves as current.
    public class EventSystem
    {
        private static readonly EventSystem s_Current = new EventSystem();

        // The object the pointer is over, and the selected object (an InputField there takes the keyboard).
        private GameObject m_PointerEnter;
        internal GameObject m_Selected;

        public static EventSystem current
        {
            get { return s_Current; }
        }

        // The pointer is over a UI object while the object it was moved onto is live and active.
        public bool IsPointerOverGameObject()
        {
            return m_PointerEnter != null && m_PointerEnter.activeInHierarchy;
        }

        // As in Unity the list is cleared first; no raycaster hits anything, so it stays empty.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        // The pointer moves onto the object and clicks it, as the input module does: exit for the objects it leaves and
        // enter for those it enters (each with its parents, up to the parent they share), then down and click for the
        // nearest handler up from it; a click takes the selection away unless its handler selects.
        public void Click(GameObject target)
        {
            PointerEventData eventData = new PointerEventData(this);
            List<GameObject> left = Chain(m_PointerEnter);
            List<GameObject> entered = Chain(target);
            foreach (GameObject go in left)
            {
                if (entered.Contains(go)) break;
                foreach (IPointerExitHandler handler in Handlers<IPointerExitHandler>(go)) handler.OnPointerExit(eventData);
            }
            m_PointerEnter = target;
            foreach (GameObject go in entered)
            {
                if (left.Contains(go)) break;
                foreach (IPointerEnterHandler handler in Handlers<IPointerEnterHandler>(go)) handler.OnPointerEnter(eventData);
            }
            m_Selected = null;
            foreach (IPointerDownHandler handler in Nearest<IPointerDownHandler>(target)) handler.OnPointerDown(eventData);
            foreach (IPointerClickHandler handler in Nearest<IPointerClickHandler>(target)) handler.OnPointerClick(eventData);
        }

        private static List<GameObject> Chain(GameObject go)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain;
        }

        // The handlers on the nearest object, from the target up, that has any.
        private static List<T> Nearest<T>(GameObject target)
        {
            foreach (GameObject go in Chain(target))
            {
                List<T> handlers = Handlers<T>(go);
                if (handlers.Count > 0) return handlers;
            }
            return new List<T>();
        }

        private static List<T> Handlers<T>(GameObject go)
        {
            List<T> handlers = new List<T>();
            foreach (T handler in go.GetComponents<T>())
            {
                Behaviour behaviour = handler as Behaviour;
                if (behaviour == null || behaviour.isActiveAndEnabled) handlers.Add(handler);
            }
            return handlers;
        }
    }
}
