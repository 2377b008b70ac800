using UnityEngine;

// A knight's look: either a Skeleton built from separate parts or a SkeletonFullKnight sheet.
public interface ISkeleton {

    Texture2D GetSkeletonSpriteSheet();
    Texture2D GetSkeletonSpriteSheetOvermap();

    string SaveSkeleton();
    string SaveSkeleton(Skeleton.SaveType saveType);
    string SaveSkeleton(Skeleton.SaveType saveType, Skeleton.SeparatorType separatorType);

    ISkeleton Clone();
}
