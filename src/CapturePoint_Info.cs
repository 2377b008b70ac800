/*
 * Scene component that holds a point's name and comma-separated link text.
 */
using UnityEngine;

public class CapturePoint_Info : MonoBehaviour {
    
    public string Name;
    public string links;

}
