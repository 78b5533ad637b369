/*
 * Product id with start and optional stop time; FindById returns the first matching array entry,
 * or null.
 */
using System;

public class ProductItem
{
    public string product_id;
    public DateTime start_at;
    public Nullable<DateTime> stop_at;

    public static ProductItem FindById(ProductItem[] items, string productId)
    {
        return Array.Find<ProductItem>(items, (ProductItem item) => {
            return item.product_id == productId;
        });
    }
}
