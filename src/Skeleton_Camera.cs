using System.Collections.Generic;
using UnityEngine;

// Prefab that films a recruitable hero's skeleton into renderTexture for the recruit window.
public class Skeleton_Camera : MonoBehaviour {

    public RenderTexture renderTexture;

    public void Setup(Hero_Recruit_Info heroRecruitInfo) {
        throw new System.NotImplementedException();
    }

    public void DestroySelf() {
        throw new System.NotImplementedException();
    }
}
