using UnityEngine;

/// <summary>
/// One dash trail of Combo_SuperSlash (the t_pfEffect_SuperSlash_Dash prefab), from one position to
/// the next.
/// </summary>
public class Effect_SuperSlash_Dash : MonoBehaviour {

    public static void AllDashesSpawned() {
        throw new System.NotImplementedException();
    }

    public void Setup(Vector3 startPosition, Vector3 endPosition, float time) {
        throw new System.NotImplementedException();
    }
}
