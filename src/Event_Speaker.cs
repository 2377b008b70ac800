using myNameSpace;

/// <summary>
/// Event bus: listeners registered under a name receive every Broadcast trigger with its object.
/// </summary>
public static class Event_Speaker {

    public delegate void EventCallback(Event_Trigger trigger, object obj);

    public static void Add_Listener(EventCallback callback, string name) {
        throw new System.NotImplementedException();
    }

    public static void Remove_Listener(EventCallback callback, string name) {
        throw new System.NotImplementedException();
    }

    public static void Reset_Listeners() {
        throw new System.NotImplementedException();
    }

    public static void Broadcast(Event_Trigger trigger, object obj = null) {
        throw new System.NotImplementedException();
    }
}
