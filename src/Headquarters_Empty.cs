using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Headquarters_Empty : IHeadquarters {

    private Vector3 position;
    private bool m_isEnemy;
    private List<Squad> squadList;

    public Headquarters_Empty(Headquarters.Info info, bool isEnemy) {
        Headquarters.AddInstance(this);
        // The callback has no cases, so every "Headquarters" event is ignored.
        Event_Speaker.Add_Listener(Event_Callback, "Headquarters");
        position = info.position;
        m_isEnemy = isEnemy;
        squadList = new List<Squad>();
    }

    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
        default:
            break;
        }
    }

    public Vector3 GetPosition() {
        return position;
    }

    public bool IsEnemy() {
        return m_isEnemy;
    }

    public List<Vector3> GetWildernessRoamPositionList() {
        return MapAreas.specialAreasDic["RoamPositions"];
    }

    public void Update() {
          
    }
    
    public Vector3 GetHeroSpawnPosition() {
        return position;
    }

    public Vector3 GetSquadSpawnPosition() {
        return position;
    }

    public Vector3 GetWildernessPosition(Unit unit) {
        return position;
    }
    
    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        return position;
    }

    public Vector3 GetDefenderPosition(Unit unit) {
        return position;
    }
    
    /// <summary>
    /// Builds a fresh one-element list on each call, so callers can modify it without affecting
    /// this object.
    /// </summary>
    public List<Vector3> GetIdlePositionList() {
        List<Vector3> list = new List<Vector3>();
        list.Add(position);
        return list;
    }
    
    public List<CapturePoint> GetCapturePointList() {
        return new List<CapturePoint>();
    }
    public void SetIdlePositionList(List<Vector3> list) {
        
    }

    public void RefreshSquadUnits(int unitsMax) {
    }

    public void AddSquad(Squad squad) {
        squadList.Add(squad);
        // Links the squad back to this headquarters as well as recording it locally.
        squad.SetHeadquarters(this);
    }
    
    public void ReCalculateUnitsMax() {
    }

    /// <summary>
    /// There are no hero squads here, so callers must handle null.
    /// </summary>
    public Squad GetHeroSquad() {
        return null;
    }
}
