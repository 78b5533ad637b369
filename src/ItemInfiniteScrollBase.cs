/*
 * Base for scroll items; InfiniteScrollBase writes the data row each one shows into row.
 */
using UnityEngine;

public abstract class ItemInfiniteScrollBase : ViewController
{
    public int row = 0;
}
