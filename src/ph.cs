/// <summary>
/// A unit and its index, paired while searching a party (Party.GetUnitIndex).
/// </summary>
public class ph<T1, T2>
{
	public T1 unit;
	public T2 index;

	public ph(T1 unit, T2 index)
	{
		this.unit = unit;
		this.index = index;
	}
}
