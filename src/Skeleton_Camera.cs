using System.Collections.Generic;
using UnityEngine;

// Prefab that films a recruitable hero's skeleton into renderTexture for the recruit window.
// Its children: Camera (films the body into renderTexture) and Body (the knight, a UnitSkeleton
// mesh). Each is placed far from the others (Window_RecruitHero puts them 1000 units apart), so
// each camera sees only its own knight.
public class Skeleton_Camera : MonoBehaviour {

    private const int RENDER_TEXTURE_SIZE = 256;

    public RenderTexture renderTexture;

    public void Setup(Hero_Recruit_Info heroRecruitInfo) {
        renderTexture = new RenderTexture(RENDER_TEXTURE_SIZE, RENDER_TEXTURE_SIZE, 24);
        transform.Find("Camera").GetComponent<Camera>().targetTexture = renderTexture;

        Transform body = transform.Find("Body");
        body.GetComponent<MeshRenderer>().material.mainTexture = heroRecruitInfo.heroInfo.GetSkeletonSpriteSheet();
        UnitSkeleton.Init_Static();
        body.GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(), 1f);
    }

    public void DestroySelf() {
        transform.Find("Camera").GetComponent<Camera>().targetTexture = null;
        renderTexture = null;
        Destroy(gameObject);
    }
}
