/*
 * Calls a bool-returning callback every frame until it returns true, hosting each updater as a
 * component on its own GameObject. NewFunc creates the updater, registers it in the shared
 * FuncList and returns it so callers can pause, resume or destroy it. StopFunc and StopAllFunc
 * find updaters by name. destroySelf unregisters the updater and destroys its object. Init_Static
 * must run before NewFunc, since FuncList starts out null.
 */
using System.Collections.Generic;
using UnityEngine;

public class FunctionUpdater : MonoBehaviour
{

    public static List<FunctionUpdater> FuncList;

    public static void Init_Static() { FuncList = new List<FunctionUpdater>(); }

    private string name;
    private bool active;
    public delegate bool Callback();
    public Callback callback;

    public static FunctionUpdater NewFunc(Callback callback, string _name, bool stopAllWithSameName)
    {
        if (stopAllWithSameName)
        {
            StopAllFunc(_name);
        }
        return NewFunc(callback, _name);
    }

    public static FunctionUpdater NewFunc(Callback callback, string _name = "")
    {
        GameObject gameObject = new GameObject("FunctionUpdater Object", typeof(FunctionUpdater));
        FunctionUpdater functionUpdater = gameObject.GetComponent<FunctionUpdater>();
        functionUpdater.setFunc(callback, _name);
        FuncList.Add(functionUpdater);

        return functionUpdater;
    }
    public static void RemoveFunc(FunctionUpdater funcUpdater) { FuncList.Remove(funcUpdater); }
    public static void DestroyFunc(FunctionUpdater funcUpdater)
    {
        // Unity's overloaded null check also treats an already destroyed updater as null, so it is
        // skipped.
        if(funcUpdater != null)
        {
            funcUpdater.destroySelf();
        }
    }

    public static void StopFunc(string _name)
    {
        for (int i = 0; i < FuncList.Count; i++)
        {
            if (FuncList[i].name == _name)
            {
                FuncList[i].destroySelf();
                return;
            }
        }
    }
    public static void StopAllFunc(string _name)
    {
        for (int i = 0; i < FuncList.Count; i++)
        {
            if (FuncList[i].name == _name)
            {
                FuncList[i].destroySelf();
                // The removal in destroySelf shifts later entries down, so the index steps back to
                // recheck position i.
                i--;
            }
        }
    }

    public void setFunc(Callback _callback, string _name)
    {
        this.callback = _callback;
        this.name = _name;
        this.active = true;
    }

    public void PauseFunc()
    {
        active = false;
    }

    public void ResumeFunc()
    {
        active = true;
    }

    void Update()
    {
        if (!active) { return; }
        // Returning true ends the updater, and a paused updater does not call the callback at all.
        if (callback())
        {
            destroySelf();
        }
    }

    public void destroySelf()
    {
        RemoveFunc(this);
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }

}
