/*
 * Sets a sprite's sorting order from its height each LateUpdate, with an optional one-shot mode
 * that notifies a callback and removes this component.
 */
using UnityEngine;


public class PositionSpriteSorter : MonoBehaviour
{
    public int offset;
    private SpriteRenderer spriteRenderer;
    private int sortingOrderBase = 5000;
    public bool runOnlyOnce;
    public MyUtils.DelVoid onSetSortingOrderOnce;

    void Awake()
    {
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
    }


    public void SetOffset(int offset)
    {
        this.offset = offset;
    }

    void LateUpdate()
    {
        // Casts before adding offset: y 3.7, offset 2 gives 4996 + 2 = 4998.
        spriteRenderer.sortingOrder = (int) (sortingOrderBase - transform.position.y) + offset;

        // Order is set before the callback, so it can read the final value; Destroy removes only
        // this component.
        if (runOnlyOnce)
        {
            if (onSetSortingOrderOnce != null)
                onSetSortingOrderOnce();
            
            Destroy(this);
        }
    }
}
