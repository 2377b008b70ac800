/*
 * Satisfies IGameHandlerLogic without acting: the four lifecycle hooks are empty, and
 * Event_Callback reads GameHandler.overmapNode, then returns for every trigger, UnitDied_ByPlayer
 * included.
 */
using CodeMonkey.Utils;
using myNameSpace;
using UnityEngine;

public class GameHandlerLogic_Empty : IGameHandlerLogic
{
    private Transform logicTransform;

    public GameHandlerLogic_Empty()
    {
    }

    public void Awake_Before()
    {
    }

    public void Awake()
    {
    }

    public void Start()
    {
    }

    public void Update()
    {
    }

    public void Event_Callback(Event_Trigger trigger, object obj)
    {
        OvermapNode overmapNode = GameHandler.overmapNode;
        if (trigger != Event_Trigger.UnitDied_ByPlayer)
        {
            return;
        }
    }
}
