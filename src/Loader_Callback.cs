using UnityEngine;

public class Loader_Callback : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Runs on this object's first frame, after every Awake in the scene, such as the wall mesh
        // setup.
        Loader.LevelLoaded();
    }
}
