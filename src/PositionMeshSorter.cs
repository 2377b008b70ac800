/*
 * Each LateUpdate sets this object's mesh sorting order from its height, so objects lower on
 * screen draw in front.
 */
using UnityEngine;

public class PositionMeshSorter : MonoBehaviour
{
    public int offset;
    private MeshRenderer meshRenderer;
    public bool runOnlyOnce;

    public int sortingOrderBase = 5000;

    void Awake()
    {
        meshRenderer = transform.GetComponent<MeshRenderer>();
    }

    void LateUpdate()
    {
        // Runs after movement; y 3.7, offset 0 gives (int)4996.3 = 4996.
        meshRenderer.sortingOrder = (int)(sortingOrderBase - transform.position.y + offset);

        if (runOnlyOnce)
            Destroy(this);
    }
}
