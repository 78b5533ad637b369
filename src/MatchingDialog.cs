/*
 * Shows the pre-battle matchup between the local player and the opponent for ring or friend
 * multiplayer battles. Initialize reads the battle setting, works out which room belongs to the
 * local side, and passes host data, prefecture rankings and leader numbers to UpdateView in
 * player-then-enemy order. UpdateView fills both sides and fires one Animator trigger.
 * CheckStateCoroutine then waits for the Animator to reach the destroy state and removes the
 * dialog.
 */
using System.Collections;
using UnityEngine;

public class MatchingDialog : NavigationView
{
	/// <summary>
	/// Fired when the opponent's rank exceeds the player's by at least the master threshold;
	/// END_TRIGGER is fired otherwise.
	/// </summary>
	private const string UPPER_TRIGGER = "onUpper";
	private const string END_TRIGGER = "onEnd";
	/// <summary>
	/// Animator state name that CheckStateCoroutine waits for before removing the dialog.
	/// </summary>
	private const string DESTORY_STATE = "@Destroy";

	[SerializeField]
	private IconSlot[] playerIcons;
	[SerializeField]
	private IconSlot[] enemyIcons;

	[SerializeField]
	private UI2DSprite playerLeaderImage;
	[SerializeField]
	private UI2DSprite enemyLeaderImage;

	[SerializeField]
	private PrefectureButton playerPrefectureButton;
	[SerializeField]
	private PrefectureButton enemyPrefectureButton;

	[SerializeField]
	private UILabel playerRankLabel;
	[SerializeField]
	private UILabel enemyRankLabel;

	[SerializeField]
	private UILabel playerNameLabel;
	[SerializeField]
	private UILabel enemyNameLabel;

	[SerializeField]
	private UILabel enemyUpperLabel;

	[SerializeField]
	private UILabel playerSequenceLabel;
	[SerializeField]
	private UILabel enemySequenceLabel;

	[SerializeField]
	private Animator animator;

	public void Initialize()
	{
		BattleSetting setting = SingletonMonoBehaviour<BattleController>.Instance.battle.setting;
		Battle.Side ownSide = setting.ownSide;

		if(setting.multiPlayMode==MultiPlayController.Mode.VsPlayers)
		{
			RoomRingBattleModel roomRingBattle = setting.roomRingBattle;
			// If Room1 is the local side, room1 data belongs to the player; otherwise every pair
			// is swapped, so the first of each pair of arguments describes the local player in
			// both branches.
			if(roomRingBattle.CheckRoomSide(MultiBattleRoom.Room1) == ownSide){
				this.UpdateView (
					roomRingBattle.host.room1, roomRingBattle.host.room2,
					roomRingBattle.ranking.room1, roomRingBattle.ranking.room2,
					roomRingBattle.party.room1.leader_number, roomRingBattle.party.room2.leader_number
				);
			} else {
				this.UpdateView (
					roomRingBattle.host.room2, roomRingBattle.host.room1,
					roomRingBattle.ranking.room2, roomRingBattle.ranking.room1,
					roomRingBattle.party.room2.leader_number, roomRingBattle.party.room1.leader_number
				);
			}
		} else if(setting.multiPlayMode==MultiPlayController.Mode.VsFriend){
			RoomFriendBattleModel roomFriendBattle = setting.roomFriendBattle;
			if(roomFriendBattle.CheckRoomSide(MultiBattleRoom.Room1) == ownSide){
				this.UpdateView (
					roomFriendBattle.host.room1, roomFriendBattle.host.room2,
					roomFriendBattle.ranking.room1, roomFriendBattle.ranking.room2,
					roomFriendBattle.party.room1.leader_number, roomFriendBattle.party.room2.leader_number
				);
			} else {
				this.UpdateView (
					roomFriendBattle.host.room2, roomFriendBattle.host.room1,
					roomFriendBattle.ranking.room2, roomFriendBattle.ranking.room1,
					roomFriendBattle.party.room2.leader_number, roomFriendBattle.party.room1.leader_number
				);
			}
		}
		
		// Started for every mode, including modes that fill no data, so the dialog still removes
		// itself once the Animator reaches the destroy state.
		StartCoroutine (this.CheckStateCoroutine ());
	}

	private void UpdateView(RoomHostData playerHost,
	                        RoomHostData enemyHost,
	                        RankingPrefectureModel playerRanking,
	                        RankingPrefectureModel enemyRanking,
	                        int playerLeaderNum,
	                        int enemyLeaderNum)
	{
		Battle.Side ownSide = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide;
		UserCharacterModel[] playerCharacters;
		UserCharacterModel[] enemyCharacters;
		// The character lists are picked from ownSide (Former or Latter) rather than from the room
		// mapping used for the host data.
		if(ownSide==Battle.Side.Former)
		{
			playerCharacters = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.formerCharacters;
			enemyCharacters = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.latterCharacters;
		} else {
			playerCharacters = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.latterCharacters;
			enemyCharacters = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.formerCharacters;
		}

		this.SetCharacterImage (this.playerIcons,playerCharacters,this.playerLeaderImage,playerLeaderNum);
		this.SetCharacterImage (this.enemyIcons,enemyCharacters,this.enemyLeaderImage,enemyLeaderNum);

		this.playerPrefectureButton.Initialize (playerRanking);
		this.enemyPrefectureButton.Initialize (enemyRanking);

		this.playerRankLabel.text = playerHost.ring_rank.ToString();
		this.enemyRankLabel.text = enemyHost.ring_rank.ToString();

		this.playerNameLabel.text = playerHost.name;
		this.enemyNameLabel.text = enemyHost.name;

		if(ownSide==Battle.Side.Former)
		{
			this.playerSequenceLabel.text = Localization.Get(LocalizationKey.MatchingDialogFormer);
			this.enemySequenceLabel.text = Localization.Get(LocalizationKey.MatchingDialogLatter);
		} else {
			this.playerSequenceLabel.text = Localization.Get(LocalizationKey.MatchingDialogLatter);
			this.enemySequenceLabel.text = Localization.Get(LocalizationKey.MatchingDialogFormer);
		}

		MstConstant mstConstant = Mst.Instance.mstConstants[0];
		// Example: threshold 5, enemy rank 30, player rank 24. Since 30 - 24 = 6 >= 5, the warning
		// text is shown and UPPER_TRIGGER fires. A lower-ranked enemy gives a negative difference
		// and END_TRIGGER.
		if(mstConstant.room_ring_higher_diff_rank <= enemyHost.ring_rank - playerHost.ring_rank)
		{
			this.enemyUpperLabel.text = mstConstant.room_ring_start_text;
			this.animator.SetTrigger (MatchingDialog.UPPER_TRIGGER);
		}
		else
		{
			this.animator.SetTrigger (MatchingDialog.END_TRIGGER);
		}
	}

	private IEnumerator CheckStateCoroutine()
	{
		AnimatorStateInfo stateInfo = this.animator.GetCurrentAnimatorStateInfo (0);
		// Checks layer 0 once per frame; yield return 0 waits one frame.
		while(!stateInfo.IsName(MatchingDialog.DESTORY_STATE))
		{
			yield return 0;
			stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
		}
		this.Remove ();
	}

	private void SetCharacterImage(IconSlot[] icons,UserCharacterModel[] characters,UI2DSprite leaderImage,int leaderNum)
	{
		// Characters are indexed by icon position, so the array needs at least as many entries as
		// there are icons. A null entry hides that slot.
		for(int i=0; i<icons.Length; i++)
		{
			UserCharacterModel character = characters [i];
			if(character == null)
			{
				icons[i].gameObject.SetActive (false);
				continue;
			}

            icons [i].character = new Character(character);
			// leaderNum is one-based: leader_number 1 matches slot 0.
			if(i+1==leaderNum)
			{
				if(icons[i].characterIconSlot!=null)
				{
					icons[i].characterIconSlot.isShowLeaderIcon = true;
				}
				// The leader portrait stays hidden until its full icon has loaded, then appears at
				// the sprite's native size.
				leaderImage.gameObject.SetActive (false);
				StartCoroutine (character.mstCharacter.LoadFullIcon ((Sprite fullIcon) => {
					leaderImage.gameObject.SetActive (true);
					leaderImage.sprite2D = fullIcon;
					leaderImage.MakePixelPerfect ();
				}));
			}
		}
	}
}
