/*
 * Fills one player slot of the multiplayer reception list. The caller sets playerSlot,
 * playerNumber, isMyself and displayCharacter and then calls Initialize, which picks the occupied
 * or empty layout, shows either the party edit button or the status sprites, chooses the rank row
 * by mode and event type, and rebuilds the leader icon. Assigning isPreparingFinished later
 * switches the button and status sprites between the preparing and prepared looks. Callbacks for
 * the edit button and for long presses on the icon are passed straight through.
 */
using UnityEngine;

public class EntryReceptionItemView : ViewController
{
	// Sprite名のプレフィックス
	private const string PLAYER_SLOT_NUMBER_SPRITE_PREFIX = "EntryReception_{0}P";
	
	#region Exported members
	[SerializeField] private GameObject availableView; 			// 接続済みのプレイヤー
	[SerializeField] private GameObject notAvailableView;		// まだ接続していないプレイヤー
	[SerializeField] private UISprite playerNumberSprite;		// プレイヤーのスロットNo
	[SerializeField] private UIButton partyEditButton;
	[SerializeField] private UISprite preparingStatusSprite;	// 準備中のステータス
	[SerializeField] private UISprite preparedStatusSprite;		// 準備完了のステータス
	[SerializeField] private GameObject availableCharacterIconContainer;
	[SerializeField] private GameObject unavailableCharacterIconContainer;
	[SerializeField] private UISprite unknownCharacterSprite;	// キャラアイコンが表示できないときのアイコン
	[SerializeField] private Prefab characterIconPrefab;
	[SerializeField] private UILabel userLevelLabel;
	[SerializeField] private UILabel prefectureNameLabel;
	[SerializeField] private UILabel userNameLabel;
	[SerializeField] private UILabel userBattleRankTitleLabel;
	[SerializeField] private UILabel userBattleRankLabel;
	#endregion

	#region Callbacks
	public System.Action onClickPartyEditButton;
	public System.Action<CharacterIconSlot> onLongPressCharacterIconSlot;
	#endregion

	#region Parameters
	/// <summary>
	/// Null means nobody is in this slot yet, and Initialize then shows the empty layout.
	/// </summary>
	public RoomSlotModel playerSlot { get; set; }	// 保持しているプレイヤーモデル
	public int playerNumber;						// プレイヤーの順番(1~4)
	public bool isMyself;							// デバイス保持者が操作可能かどうか
	/// <summary>
	/// The setter redraws the status at once. The backing field on its own does not touch the view.
	/// </summary>
	public bool isPreparingFinished
	{
		get
		{
			return this._isPreparingFinished;
		}
		set
		{
			this._isPreparingFinished = value;
			UpdatePreparingStatusView();
		}
	}	// 準備状態
	public UserCharacterModel displayCharacter;		// 表示中のキャラ
	#endregion

	#region Internal Parameters
	private MultiPlayController.Mode multiModeCategory;
	private bool _isPreparingFinished;
	#endregion

	#region Methods
	/// <summary>
	/// Reads playerSlot, playerNumber, isMyself and displayCharacter, so the caller must set these
	/// first.
	/// </summary>
	public void Initialize(MultiPlayController.Mode multiModeCategory, int mstStageId)
	{
		this.multiModeCategory = multiModeCategory;
		playerNumberSprite.spriteName = string.Format(PLAYER_SLOT_NUMBER_SPRITE_PREFIX, playerNumber);

		if (playerSlot != null)
		{
			availableView.SetActive(true);
			notAvailableView.SetActive(false);

			// Sets the initial look, which ignores isPreparingFinished. Later assignments of that
			// property go through UpdatePreparingStatusView.
			if(isMyself)
			{
				//自分の場合の処理
				partyEditButton.gameObject.SetActive(true);
				preparingStatusSprite.gameObject.SetActive(false);
				preparedStatusSprite.gameObject.SetActive(false);
			}
			else
			{
				//他のホストの表示の場合
				partyEditButton.gameObject.SetActive(false);
				preparingStatusSprite.gameObject.SetActive(true);
				preparedStatusSprite.gameObject.SetActive(false);
			}

			//共通の処理
			//ホストの情報を更新
			userLevelLabel.text = playerSlot.user.level.ToString();
			userNameLabel.text = playerSlot.user.name;
			// In VsCpu mode the rank row shows a bond level only for a drop-item-deposit event
			// stage whose player is a friend, and is hidden in every other case. Other modes show
			// ring_rank as the battle rank.
			if (multiModeCategory == MultiPlayController.Mode.VsCpu)
			{
				//イベントにおける判定
				//一応、選ばれたステージがイベントクエストかどうか判定する
				int stageEventId, stageEventTypeId;
				if (MstStage.FindByID(mstStageId).mst_stage_event_id != null && MstStage.FindByID(mstStageId).mst_stage_event_id != null)
				{
					stageEventId = MstStage.FindByID(mstStageId).mst_stage_event_id.Value;
					// Value is read after the null check, and the event type is then looked up
					// from the event id.
					stageEventTypeId = MstStageEvent.FindByID(stageEventId).type_id;
					
					//イベントクエストがキャラを預けてクエストを行う系のイベントかどうか判定する
					if (stageEventTypeId == (int)MstStageEventTypeId.ドロップアイテム預かり && FriendUtil.isFriend(playerSlot.user.id))
					{
						//フレンドである場合
						userBattleRankTitleLabel.text = Localization.Format(LocalizationKey.BondLevel);
						// When no friend record is found, the title shows the bond level but the
						// rank label keeps its earlier text.
						UserFriendModel userFriend = UserFriendModel.FindByID(playerSlot.user.id);
						if (userFriend != null)
						{
							userBattleRankLabel.text = userFriend.bond_level.ToString();
						}
					}
					else
					{
						//フレンドでない場合全て非表示にする
						userBattleRankTitleLabel.gameObject.SetActive(false);
						userBattleRankLabel.gameObject.SetActive(false);
					}
				}
				else
				{
					//イベントクエストでない場合は非表示にする
					userBattleRankTitleLabel.gameObject.SetActive(false);
					userBattleRankLabel.gameObject.SetActive(false);
				}
			}
			else
			{
				//CPU戦以外の場合はランクを表示する
				userBattleRankTitleLabel.text = Localization.Format(LocalizationKey.BattleRank);
				userBattleRankLabel.text = playerSlot.user.ring_rank.ToString();
			}
			prefectureNameLabel.text = playerSlot.user.mstPrefecture.name;

			// A present player gets an unshaded icon. An empty slot uses the other container with
			// a shaded icon.
			UpdateLeaderCharacter(availableCharacterIconContainer, displayCharacter, false);
		}
		else
		{
			availableView.SetActive(false);
			notAvailableView.SetActive(true);
			UpdateLeaderCharacter(unavailableCharacterIconContainer, displayCharacter, true);
		}
	}
	#endregion

	#region Interface Events
	public void OnClickPartyEditButton()
	{
		if (onClickPartyEditButton != null)
			onClickPartyEditButton();
	}
	#endregion

	/// <summary>
	/// Clears the old icon slots in the container, then adds one icon from the prefab for the
	/// leader, or shows the unknown sprite when there is no leader.
	/// </summary>
	public void UpdateLeaderCharacter(GameObject container, UserCharacterModel leaderCharacter, bool isShaded=false)
	{
		if (container == null)
		{
			return;
		}

		// Object.Destroy takes effect at the end of the frame, so the old slots are still children
		// while the new icon is added.
		var characterIconSlots = container.GetComponentsInChildren<CharacterIconSlot>();
		foreach (var slot in characterIconSlots)
		{
			Destroy(slot.gameObject);
		}

		if (leaderCharacter != null)
		{
			unknownCharacterSprite.gameObject.SetActive(false);

			// NGUITools.AddChild creates the prefab as a child of the container.
			GameObject newIconObject = NGUITools.AddChild(container, characterIconPrefab.gameObject);
			var characterIconSlot = newIconObject.GetComponentInChildren<CharacterIconSlot>();
			if (characterIconSlot != null)
			{
				characterIconSlot.character = new Character(leaderCharacter);
				characterIconSlot.isShowLevel = true;
				characterIconSlot.isShaded = isShaded;
				characterIconSlot.onLongPress = this.onLongPressCharacterIconSlot;
			}
			else
			{
				// If the prefab has no CharacterIconSlot, the new object is dropped and the
				// unknown sprite stays hidden.
				Destroy(newIconObject);
			}
		}
		else
		{
			unknownCharacterSprite.gameObject.SetActive(true);
		}
	}

	private void UpdatePreparingStatusView()
	{
		// For your own slot, the edit button is shown until you are ready and is then replaced by
		// the prepared sprite. For other players, the preparing sprite switches to the prepared
		// sprite.
		if(isMyself)
		{
			//自分の場合の処理
			partyEditButton.gameObject.SetActive(!isPreparingFinished);
			preparingStatusSprite.gameObject.SetActive(false);
			preparedStatusSprite.gameObject.SetActive(isPreparingFinished);
		}
		else
		{
			//他のホストの表示の場合
			partyEditButton.gameObject.SetActive(false);
			preparingStatusSprite.gameObject.SetActive(!isPreparingFinished);
			preparedStatusSprite.gameObject.SetActive(isPreparingFinished);
		}
	}
}
