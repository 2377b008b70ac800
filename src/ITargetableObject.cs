using UnityEngine;

/// <summary>
/// A projectile or thrown object in battle (Object_Arrow, Object_StunRock, ...), found by id
/// through GameHandler.GetITargetableObjectWithUniqueId.
/// </summary>
public interface ITargetableObject {
    void GetCountered();
}
