using System.Collections.Generic;
using UnityEngine;

// A knight put together from separate sprite parts; saved as a string and rebuilt with LoadSkeleton.
public class Skeleton : ISkeleton {

    // How the parts are written in the save string.
    public enum SaveType {
        SpriteName,
    }

    // How the saved fields are joined.
    public enum SeparatorType {
        SingleCharacter,
    }

    public Skeleton() {
        throw new System.NotImplementedException();
    }

    public static ISkeleton GetNewSkeleton(bool isEnemy, bool canBeFullKnight) {
        throw new System.NotImplementedException();
    }

    public static ISkeleton LoadSkeleton(string save) {
        throw new System.NotImplementedException();
    }

    public static ISkeleton LoadSkeleton(string save, SaveType saveType, SeparatorType separatorType) {
        throw new System.NotImplementedException();
    }

    // Converts a skeleton string saved by version 1.04c or older to the current format.
    public static string FixOldSkeletonSaves_V014c(string save) {
        throw new System.NotImplementedException();
    }

    public Texture2D GetSkeletonSpriteSheet() {
        throw new System.NotImplementedException();
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        throw new System.NotImplementedException();
    }

    public string SaveSkeleton() {
        throw new System.NotImplementedException();
    }

    public string SaveSkeleton(SaveType saveType) {
        throw new System.NotImplementedException();
    }

    public string SaveSkeleton(SaveType saveType, SeparatorType separatorType) {
        throw new System.NotImplementedException();
    }

    public ISkeleton Clone() {
        throw new System.NotImplementedException();
    }
}
