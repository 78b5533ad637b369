/*
 * Serializable container describing one battle: the quest mode, the multiplayer mode and player
 * type, which side the local player holds and which it faces, and for each of the former and
 * latter sides the character links, party, characters, helper and spawner settings. It also holds
 * whichever stage, room or ring battle model applies. It has no behaviour of its own; other code
 * fills and reads its public fields.
 */
using UnityEngine;

[System.Serializable]
public class BattleSettingData {

	public QuestMode							questMode;

	public MultiPlayController.Mode				multiPlayMode;
    public MultiPlayController.PlayerType       multiPlayerType;

	public Battle.Side							ownSide;
	public Battle.Side                          antiSide;

	public BattleSetting.PlayerCharacterLink	formerLinks;
	public BattleSetting.PlayerCharacterLink	latterLinks;
	public UserPartyModel						formerPartyModel;
	public UserPartyModel						latterPartyModel;
    public UserCharacterModel[]				    formerCharacters;
    public UserCharacterModel[]				    latterCharacters;
    public HelperModel                          formerHelper;
    public HelperModel                          latterHelper;
    public UserStageBattlesModel				userStageBattle;
	public RoomStageBattleModel                 roomStageBattle;
    public RoomRingBattleModel                  roomRingBattle;
    public RoomFriendBattleModel                roomFriendBattle;
    public StageSetting							stageSetting;

	public UnitSpawnerSetting[]					formerSpawnerSettings;
	public UnitSpawnerSetting[]					latterSpawnerSettings;
}
