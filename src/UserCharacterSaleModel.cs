/*
 * Holds the server's reply to a sale, with the zeni amount in sale_zeni.
 */
using ZaldeTia;

public class UserCharacterSaleModel : BaseModel 
{
	public int sale_zeni;
}
