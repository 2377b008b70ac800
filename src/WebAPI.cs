using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subscribes to the curated Workshop list and reports how much of it is installed.
/// </summary>
public static class WebAPI {

    public static void BeginSubscribeToCuratedWorkshopList(MyUtils.DelVoid_Bool onComplete) {
        throw new System.NotImplementedException();
    }

    public static void GetCuratedWorkshopListState(out int current, out int total) {
        throw new System.NotImplementedException();
    }
}
