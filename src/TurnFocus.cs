using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 行動順: every unit of both sides in the order they act. The first unit of the list is the one
/// whose turn it is; after each turn the front unit goes to the back, and retreated units are
/// passed over, as the footer's turn list shows them.
/// </summary>
public class TurnFocus
{
	private readonly List<UnitController> units;

	/// <summary>
	/// A new order: the two sides' units in turn, the former side first.
	/// </summary>
	public TurnFocus(Battle battle)
	{
		units = Interleave(battle.match.former.units, battle.match.latter.units);
		SkipRetreated();
	}

	/// <summary>
	/// A saved order. With all set it holds both sides; otherwise it is the former side's order and
	/// the latter side is put in between as for a new order.
	/// </summary>
	public TurnFocus(Battle battle, UnitOrderDataForSerialize[] order, bool all)
	{
		var saved = new List<UnitController>();
		foreach (var data in order)
		{
			var unit = battle.match.GetRawUnit(new SideAndUnitIndex(data.side, data.index));
			if (unit != null) saved.Add(unit);
		}
		units = all ? saved : Interleave(saved, battle.match.latter.units);
		SkipRetreated();
	}

	public UnitController focusedUnit { get { return units.Count > 0 ? units[0] : null; } }

	public IEnumerable<UnitController> sortedUnitList { get { return units; } }

	/// <summary>
	/// The front unit goes to the back and the next unit not retreated comes to the front.
	/// </summary>
	public void Next()
	{
		if (units.Count == 0) return;
		var front = units[0];
		units.RemoveAt(0);
		units.Add(front);
		SkipRetreated();
	}

	/// <summary>
	/// 割り込み: the unit is brought to the front and acts now; the rest keep their order.
	/// </summary>
	public void Interrupt(UnitController unit)
	{
		units.Remove(unit);
		units.Insert(0, unit);
	}

	public UnitOrderDataForSerialize[] CreateSerializeData(Match match)
	{
		return units.Select(u => new UnitOrderDataForSerialize { side = u.side, index = match.GetUnitRawIndex(u) }).ToArray();
	}

	private void SkipRetreated()
	{
		for (int i = 0; i < units.Count && units[0].unit.status.isRetreat; i++)
		{
			var front = units[0];
			units.RemoveAt(0);
			units.Add(front);
		}
	}

	private static List<UnitController> Interleave(List<UnitController> former, List<UnitController> latter)
	{
		var list = new List<UnitController>();
		for (int i = 0; i < System.Math.Max(former.Count, latter.Count); i++)
		{
			if (i < former.Count) list.Add(former[i]);
			if (i < latter.Count) list.Add(latter[i]);
		}
		return list;
	}
}
