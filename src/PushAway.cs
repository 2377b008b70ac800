/*
 * Shoves this object 10 units directly away from whatever trigger collider it enters.
 */
using UnityEngine;

public class PushAway : MonoBehaviour
{
    public bool ignoreNext;

    void Awake()
    {

    }

    void Update()
    {
        // Clears the flag each frame, so a skip lasts only until the next Update.
        ignoreNext = false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (ignoreNext) // Prevents enter stay
            return;

        transform.position += -(col.transform.position - transform.position).normalized * 10;
        PushAway other = col.transform.GetComponent<PushAway>();
        // Flags the other pusher so its enter event for this contact skips pushing back.
        if (other != null)
            other.ignoreNext = true;
    }
}
