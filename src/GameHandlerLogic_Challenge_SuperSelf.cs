using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the SuperSelf challenge battle: the player survives as long as possible, and the time
/// decides the medals (GameMode_Challenge_SuperSelf.Score, the Window_Challenge_SuperSelf_* windows).
/// </summary>
public class GameHandlerLogic_Challenge_SuperSelf : IGameHandlerLogic {

    public void Awake_Before() {
        throw new System.NotImplementedException();
    }

    public void Awake() {
        throw new System.NotImplementedException();
    }

    public void Start() {
        throw new System.NotImplementedException();
    }

    public void Update() {
        throw new System.NotImplementedException();
    }

    public void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        throw new System.NotImplementedException();
    }
}
