/*
 * Spins its object about the Z axis at two full turns per second.
 */
using UnityEngine;

public class EndlessNewsletter_Loading_Rotator : MonoBehaviour
{
    float rotation;

    void Awake()
    {
        rotation = 0;
    }

    void Update()
    {
        transform.localEulerAngles = new Vector3(0, 0, -rotation);
        // Grows 720 degrees per second and is never wrapped.
        rotation += 360 * Time.deltaTime * 2;
    }
}
