using System.Collections.Generic;
using myNameSpace;

/// <summary>
/// Event bus: listeners registered under a name receive every Broadcast trigger with its object.
/// </summary>
public static class Event_Speaker {

    public delegate void EventCallback(Event_Trigger trigger, object obj);

    // The name labels a listener; several listeners may share one (every building view
    // registers as "OvermapHandler_Building").
    private class Listener {
        public EventCallback callback;
        public string name;
    }

    private static List<Listener> listenerList = new List<Listener>();

    public static void Add_Listener(EventCallback callback, string name) {
        Listener listener = new Listener();
        listener.callback = callback;
        listener.name = name;
        listenerList.Add(listener);
    }

    // Removes the listener with this callback (the same method on the same object) and name.
    public static void Remove_Listener(EventCallback callback, string name) {
        for (int i = 0; i < listenerList.Count; i++) {
            if (listenerList[i].name == name && listenerList[i].callback == callback) {
                listenerList.RemoveAt(i);
                return;
            }
        }
    }

    public static void Reset_Listeners() {
        listenerList.Clear();
    }

    // Every listener, in the order they were added. A listener added by a callback hears from
    // the next Broadcast on; one removed by a callback hears nothing more.
    public static void Broadcast(Event_Trigger trigger, object obj = null) {
        foreach (Listener listener in listenerList.ToArray()) {
            if (!listenerList.Contains(listener)) continue;
            listener.callback(trigger, obj);
        }
    }
}
