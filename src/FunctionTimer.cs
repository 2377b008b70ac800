/*
 * Runs a parameterless callback once after a countdown in seconds. Each timer lives as a component
 * on its own new GameObject. Every NewFunc and NewTimer overload funnels into the five-argument
 * NewTimer, which creates the object, configures it through setTimer and registers it in the
 * shared TimerList. Update subtracts the frame delta and, at zero or below, invokes the callback
 * and calls destroySelf, which unregisters the timer and destroys its object. Init_Static must run
 * before any timer is created, since TimerList starts out null.
 */
using System.Collections.Generic;
using UnityEngine;

public class FunctionTimer : MonoBehaviour
{
    /// <summary>
    /// Registry of live timers that StopTimer and StopAllTimer search by name and that destroySelf
    /// removes entries from.
    /// </summary>
    public static List<FunctionTimer> TimerList;

    public static void Init_Static()
    {
        TimerList = new List<FunctionTimer>();
    }

    private float timer;
    private string name;
    private bool active;
    private bool useUnscaledDeltaTime = false;
    public delegate void Callback();
    public Callback callback;

    public static void NewFunc(Callback callback, float _timer) { NewTimer(callback, _timer, string.Empty, false, false); }
    public static void NewFunc(Callback callback, float _timer, string _name) { NewTimer(callback, _timer, _name, false, false); }
    public static void NewFunc(Callback callback, float _timer, string _name, bool isUnscaledTime) { NewTimer(callback, _timer, _name, isUnscaledTime, false); }
    public static void NewFunc(Callback callback, float _timer, string _name, bool useUnscaledDeltaTime, bool stopAllWithSameName) { NewTimer(callback, _timer, _name, useUnscaledDeltaTime, stopAllWithSameName); }

    public static void NewTimer(Callback callback, float _timer) { NewTimer(callback, _timer, string.Empty, false, false); }
    public static void NewTimer(Callback callback, float _timer, string _name) { NewTimer(callback, _timer, _name, false, false); }
    public static void NewTimer(Callback callback, float _timer, bool useUnscaledDeltaTime) { NewTimer(callback, _timer, string.Empty, useUnscaledDeltaTime, false); }
    public static void NewTimer(Callback callback, float _timer, string _name, bool useUnscaledDeltaTime, bool stopAllWithSameName)
    {
        // Clearing same-named timers first leaves the new timer as the only one registered under
        // _name.
        if (stopAllWithSameName)
        {
            StopAllTimer(_name);
        }

        GameObject gameObject = new GameObject("FunctionTimer Object", typeof(FunctionTimer));
        FunctionTimer functionTimer = gameObject.GetComponent<FunctionTimer>();
        functionTimer.setTimer(callback, _timer, _name, useUnscaledDeltaTime);
        TimerList.Add(functionTimer);
    }

    public static void RemoveTimer(FunctionTimer funcTimer) { TimerList.Remove(funcTimer); }
    public static void StopAllTimer(string _name)
    {
        for (int i = 0; i < TimerList.Count; i++)
        {
            if (TimerList[i].name == _name)
            {
                TimerList[i].destroySelf();
                // destroySelf removes the entry from TimerList and shifts later items down one, so
                // the index steps back to check the item now at i.
                i--;
            }
                
        }
    }
    public static void StopTimer(string _name)
    {
        for (int i = 0; i < TimerList.Count; i++)
        {
            if (TimerList[i].name == _name)
            {
                TimerList[i].destroySelf();
                return;
            }
        }
    }

    public void setTimer(Callback _callback, float _timer, string _name, bool useUnscaledDeltaTime)
    {
        this.callback = _callback;
        this.timer = _timer;
        this.name = _name;
        this.useUnscaledDeltaTime = useUnscaledDeltaTime;
        this.active = true;
    }

    void Update()
    {
        if (!active) { return; }
        if (useUnscaledDeltaTime)
        {
            // Unscaled delta ignores Time.timeScale, so this timer keeps counting down while the
            // game is paused with a time scale of zero.
            this.timer -= Time.unscaledDeltaTime;
        }
        else
        {
            this.timer -= Time.deltaTime;
        }
        // Example: a 1.0 second timer with 0.4 second frames goes 0.6, 0.2, then -0.2 and fires on
        // the third frame, while a zero duration fires on the first Update.
        if (timer <= 0)
        {
            callback();
            destroySelf();
        }
    }

    public void destroySelf()
    {
        RemoveTimer(this);
        Destroy(this.gameObject);
    }
}
