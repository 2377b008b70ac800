using System.Collections.Generic;
using UnityEngine;

// A knight drawn from one full-knight sprite sheet (GameSettings full-knight entries) instead of parts.
public class SkeletonFullKnight : ISkeleton {

    // Name of the GameSettings full-knight sprite entry.
    public string fullKnightSpriteName;

    public Texture2D GetSkeletonSpriteSheet() {
        throw new System.NotImplementedException();
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        throw new System.NotImplementedException();
    }

    public string SaveSkeleton() {
        throw new System.NotImplementedException();
    }

    public string SaveSkeleton(Skeleton.SaveType saveType) {
        throw new System.NotImplementedException();
    }

    public string SaveSkeleton(Skeleton.SaveType saveType, Skeleton.SeparatorType separatorType) {
        throw new System.NotImplementedException();
    }

    public ISkeleton Clone() {
        throw new System.NotImplementedException();
    }
}
