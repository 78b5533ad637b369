/*
 * Describes one slot of a party: whether it holds the leader or a helper, its Character, and its
 * index. Three constructors take a user character to wrap in a new Character, a ready Character,
 * or nothing for an empty slot with a null character. The properties are set only by the
 * constructors.
 */
using System;
using ZaldeTia;

[Serializable]
public class PartyMember
{
	public bool isLeader { get; private set; }

	public bool isHelper { get; private set; }

	public Character character { get; private set; }

	public int memberIndex { get; private set; }

	public PartyMember(bool isLeader, bool isHelper, UserCharacterModel userCharacter, int memberIndex)
	{
		this.isLeader = isLeader;
		this.isHelper = isHelper;
		character = new Character(userCharacter);
		this.memberIndex = memberIndex;
	}

	public PartyMember(bool isLeader, bool isHelper, Character character, int memberIndex)
	{
		this.isLeader = isLeader;
		this.isHelper = isHelper;
		this.character = character;
		this.memberIndex = memberIndex;
	}

	public PartyMember(bool isLeader, bool isHelper, int memberIndex)
	{
		this.isLeader = isLeader;
		this.isHelper = isHelper;
		character = null;
		this.memberIndex = memberIndex;
	}
}
