// Stand-in for UnityEngine.EventSystems.RaycastResult: one hit of an event-system raycast (none happen here).
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
    }
}
