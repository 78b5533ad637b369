/*
 * Wraps an int person id in a Unity-serializable struct, so that ids are not mixed with plain
 * ints; conversion only goes through explicit casts, and equality compares the stored id.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct TacticsCharacter : IEquatable<TacticsCharacter>
{
	[SerializeField]
	private int personId;
	private TacticsCharacter(int personId)
	{
		this.personId = personId;
	}

	/// <summary>
	/// Reserved values are built through the explicit int cast: negative ids mark invalid and
	/// auto-play, and Normal shares Start's id of 1, so Normal == Start is true.
	/// </summary>
	public static readonly TacticsCharacter Invalid = (TacticsCharacter)(-1);
	public static readonly TacticsCharacter AutoPlay = (TacticsCharacter)(-2);
	public static readonly TacticsCharacter Start = (TacticsCharacter)1;
	public static readonly TacticsCharacter Normal = Start;

	public override bool Equals(object obj)
	{
		// Null or any other type yields false.
		if (obj is TacticsCharacter) return Equals((TacticsCharacter) obj);
		return false;
	}
	public bool Equals(TacticsCharacter tc)
	{
		return personId == tc.personId;
	}
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	public override string ToString()
	{
		return personId.ToString();
	}

	// personId 取得用
	public static explicit operator int(TacticsCharacter tc)
	{
		return tc.personId;
	}
	// int 代入用
	public static explicit operator TacticsCharacter(int personId)
	{
		return new TacticsCharacter(personId);
	}

	// 型はセマンティックな意味で定義したいので、自分自身に対するEQとNEQ演算子のみ定義する
	public static bool operator ==(TacticsCharacter lhs, TacticsCharacter rhs)
	{
		return lhs.Equals(rhs);
	}
	public static bool operator !=(TacticsCharacter lhs, TacticsCharacter rhs)
	{
		return !(lhs == rhs);
	}
}
