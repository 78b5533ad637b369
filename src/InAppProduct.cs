/// <summary>
/// Copies id, title, description and price text from a store item; productItem is left for callers
/// to assign.
/// </summary>
public class InAppProduct
{
    // IAP
    public string productId;
    public string title;
    public string description;
    public string price;

    public ProductItem productItem;

    public InAppProduct(GoogleSkuInfo gki)
    {
        this.productId = gki.productId;
        this.title = gki.title;
        this.description = gki.description;
        this.price = gki.price;
    }
}
