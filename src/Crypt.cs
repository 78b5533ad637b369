/// <summary>
/// Guards the encrypted master-data asset bundle ("mst"). The decoder is not written here (the
/// project decodes none of the game's hidden resources): the bytes come back unchanged, so only a
/// bundle stored in the clear loads.
/// </summary>
public static class Crypt
{
	public static byte[] Decrypt(byte[] data)
	{
		return data;
	}
}
