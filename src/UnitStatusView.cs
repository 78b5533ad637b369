/*
 * Keeps an overlay in step with a battle unit each frame. It shows the HP gauge and HP stars, the
 * skill or revive turn counter with its OK/GO labels, taunt and sealing markers, rotating ailment
 * and buffer icons, the turn countdown and the current player's name. Update calls UpdateView,
 * which runs Initialize the first time a unit is set. It then hides or shows the object by stun or
 * retreat state, and refreshes the gauge, timer and name only while the object stays active.
 * Rotation indices, last-shown kinds, the one-shot OK sound flag and the gauge widths captured at
 * initialization carry over between frames.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;

/// <summary>
/// ユニット状態表示するビュー
/// </summary>
public class UnitStatusView : FollowView {

	#region Type Definition
	#endregion

	#region Public Components
	#endregion

	#region Public Data
	#endregion

	#region Static Public Data
	/// <summary>
	/// Joined with an ailment name to form the ailment icon sprite name, in both the immediate and
	/// the delayed swap.
	/// </summary>
	public static string AILMENT_SPRITE_NAME_PREFIX = "StatusAnomalyIcon_";

	/// <summary>
	/// Generic buffer icons are built as this prefix plus the kind name plus the Buff or Debuff
	/// suffix below, chosen by the sign of valueChange.
	/// </summary>
	public static string BUFFER_ICON_NAME = "StatusBuffIcon_";
	public static string BUFFER_ICON_NAME_BUFF = "Buff";
	public static string BUFFER_ICON_NAME_DEBUFF = "Debuff";
	#endregion

	#region Serialize Data
	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private UISlider slider;

	[SerializeField]
	private UILabel restTurnLabel;
	[SerializeField]
	private UISprite restTurnHexJitsuzaiSprite;
	[SerializeField]
	private UISprite restTurnHexTokusanSprite;
	[SerializeField]
	private UISprite restTurnHexShinpiSprite;

	[SerializeField]
	private UILabel okLabel;

	[SerializeField]
	private UILabel goLabel;
	[SerializeField]
	private UISprite tauntSkillHoldSprite;

	[SerializeField]
	private UISprite tauntIconSprite;

	[SerializeField]
	private UILabel tauntAngleHoldLabel;

	[SerializeField]
	private UISprite bufferHealthSprite;

	[SerializeField]
	private UILabel bufferHealthRateLabel;

	[SerializeField]
	private Animator bufferAnimator;

	[SerializeField]
	private UISprite ailmentHealthSprite;
	[SerializeField]
	private Animator ailmentAnimator;

	/// <summary>
	/// Delay between firing the "Out" animator trigger and swapping the icon sprite, so the new
	/// sprite lands while the old one is animating out.
	/// </summary>
	readonly float ICON_SPRITE_CHANGING_TIME = 0.3f;
	/// <summary>
	/// Seconds the UpdateView accumulator must reach before the ailment and buffer icons advance
	/// one step.
	/// </summary>
	readonly float HEALTH_ICON_ROTATING_INTERVAL = 1f;

	//スライダーの色
	[SerializeField]
	private UISprite sliderSprite;
	[SerializeField]
	private Color formerColor;
	[SerializeField]
	private Color latterColor;
	[SerializeField]
	private Color neutralColor;

	[SerializeField]
	private Color skillRemainTurnColor;
	[SerializeField]
	private Color reviveRemainTurnColor;

	/// <summary>
	/// Base stars mark how many gauge layers the maximum HP needs. The player or enemy stars mark
	/// filled layers for the current HP. Their lengths also set the HP at which HpOverCheck pins
	/// the gauge to full.
	/// </summary>
	[SerializeField]
	private UISprite[] hpStarBase;

	[SerializeField]
	private UISprite[] hpStarPlayer;

	[SerializeField]
	private UISprite[] hpStarEnemy;

	[SerializeField]
	private UILabel timeLimitLabel;

	[SerializeField]
	private UILabel AddStunTurnLabel;

	[SerializeField]
	private UILabel AddStunTurnCountLabel;

	[SerializeField]
	private UnitTap unitTap;

	[SerializeField]
	private UIWidget playerNameView;
	
	[SerializeField]
	private UISprite sprPlayerNameBkgr;

	[SerializeField]
	private UISprite sprEnemyNameBkgr;

	[SerializeField]
	private UILabel playerNameLabel;

	/// <summary>
	/// While this is null, UpdateView returns at once and nothing is initialized.
	/// </summary>
	public Unit unit;
	public bool isHideUnitDead;      // ターン終了時に死亡しているユニットを隠す
	private UnitController targetUnit;
	/// <summary>
	/// HP held by one full gauge layer, read from the master constants in Initialize.
	/// </summary>
	public int hitPointPerOneGauge;
	private bool isOwnSide;
	/// <summary>
	/// Stays false until the first UpdateView that has a unit, so Initialize runs only once.
	/// </summary>
	private bool initializeComplete;
	#endregion

	#region Private Data
	/// <summary>
	/// Lowest slider value shown while HP is above zero, so a nearly empty gauge stays visible.
	/// </summary>
	[SerializeField]
	private float minSlider = 0.1f;

	[SerializeField]
	private UISprite sliderBackGround;

	[SerializeField]
	private UISprite sliderForeGround;

	/// <summary>
	/// Full widths captured in Initialize. HpGaugeReducation scales from these, so later width
	/// changes never compound.
	/// </summary>
	private Vector2 sliderBackGroundSize;

	private Vector2 sliderForeGroundSize;

	/// <summary>
	/// Lower bound on the width fraction that HpGaugeReducation applies to the gauge bars.
	/// </summary>
	[SerializeField]
	private float mostMinSliderValue = 0.15f;

	private float healthTimeCounting = 0.0f;
	private const float SHOW_STUN_TURN_LABEL = 1.5f;

	/// <summary>
	/// Rotation positions into the filtered ailment and buffer arrays. They persist between ticks
	/// and wrap to zero when they reach the length.
	/// </summary>
	private int currentHealthIndex = 0;
	private int currentBufferIndex = 0;
	private UnitHealth.AilmentKind lastRotatedAilmentKind = UnitHealth.AilmentKind.None;
	private UnitHealth.BufferKind lastRotatedBufferKind = UnitHealth.BufferKind.None;

	/// <summary>
	/// Set when the OK sound plays, and cleared by any nonzero remaining turn count, so the sound
	/// plays once each time the count reaches zero.
	/// </summary>
	private bool isOncePlaySoundSkillStartOK = false;	// スキルスタート時にのみ鳴らす
	#endregion


	#region Unity Lifecycle
	#endregion

	#region Public Function
	#endregion

	#region Private Function
	/// <summary>
	/// Base star count is max HP over the gauge size, less one when it divides exactly. With a
	/// gauge of 1000, a max of 3000 gives 2 stars and a max of 3500 gives 3, so the stars count the
	/// layers below the one the slider draws.
	/// </summary>
	private void Initialize() {
		gameObject.SetActive(true);

		hitPointPerOneGauge = Mst.Instance.mstConstants[0].character_hp_bar_size;
		isOwnSide = unit.status.side == BattleController.Instance.battle.setting.ownSide;

		sliderBackGroundSize = sliderBackGround.localSize;
		sliderForeGroundSize = sliderForeGround.localSize;

		initializeComplete = true;

		// HP星 更新
		int maxDisplayable = unit.bufferedMaxHp / hitPointPerOneGauge;
		if (unit.bufferedMaxHp % hitPointPerOneGauge == 0) {
			// HPが割り切れる場合は1つ減らす
			maxDisplayable--;
		}
		for (int i = 0; i < hpStarBase.Length; i++) {
			if (i < maxDisplayable) {
				hpStarBase[i].gameObject.SetActive(true);
			} else {
				hpStarBase[i].gameObject.SetActive(false);
			}
		}

		// キャラアイコンの背景アイコン表示切替
		restTurnHexJitsuzaiSprite.cachedGameObject.SetActive(unit.character.type == CharacterType.Jitsuzai);
		restTurnHexTokusanSprite.cachedGameObject.SetActive(unit.character.type == CharacterType.Tokusan);
		restTurnHexShinpiSprite.cachedGameObject.SetActive(unit.character.type == CharacterType.Shinpi);

		// Registers this view on the followed target's UnitController before tap handling is set
		// up with that controller.
		targetUnit = target.GetComponent<UnitController>();
		targetUnit.statusView = GetComponent<UnitStatusView>();

		unitTap.Initialize(targetUnit);
		}


	public override void Update() {
		base.Update();
		UpdateView();
	}

	public void UpdateView() {
		if (unit == null) {
			return;
		}

		if (!initializeComplete) {
			Initialize();
		}

		// A stunned unit shows its revive countdown and is hidden only when isHideUnitDead is set.
		// A retreated unit is always hidden. Any other unit is re-shown when isHideUnitDead is set
		// and shows its skill countdown.
		if (unit.status.isStun) {
			if (isHideUnitDead) {
				gameObject.SetActive(false);
			}
			UpdateReviveTurn();
		} else if (unit.status.isRetreat) {
			gameObject.SetActive(false);
		} else {
			if (isHideUnitDead) {
				gameObject.SetActive(true);
			}
			UpdateRestTurn();
		}

		// The slider colour is set from the side even when the view has just been hidden.
		if (isOwnSide) {
			sliderSprite.color = formerColor;
		} else {
			sliderSprite.color = latterColor;
		}


		// The gauge, timer, icons and name are refreshed only while the object is active.
		if (gameObject.activeSelf == false) {
			return;
		}

		UpdateSilder();
		UpdateTimeLimitView();

		// When the accumulated time reaches one second it resets to zero, dropping the remainder,
		// and both icon rotations advance one step.
		healthTimeCounting += Time.deltaTime;
		if (healthTimeCounting >= HEALTH_ICON_ROTATING_INTERVAL) {
			healthTimeCounting = 0.0f;
			UpdateAilmentHealthView();
			UpdateBufferHealthView();
		}

		UpdatePlayerName();
	}
	
	/// <summary>
	/// The name shows only outside solo mode, for the focused unit, for a real current player,
	/// while the battle is selecting or aiming, and not for an enemy in multi-play against CPU.
	/// Every other case clears it through HidePlayerNameView.
	/// </summary>
	private void UpdatePlayerName() {
		if (!gameObject.activeSelf) { return; }
		var battle = BattleController.Instance;
		if (battle.battle.setting.questMode == QuestMode.Solo) {
			HidePlayerNameView();
			return;
		}

		if (battle.focusedUnit != this.targetUnit) {
			HidePlayerNameView();
			return;
		}

		if (battle.battle.setting.questMode == QuestMode.Multi && battle.battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu && this.targetUnit.isEnemy) {
			HidePlayerNameView();  // vsCPUのときはCPUを表示しない
			return;
		}

		var player = battle.battle.match.currentPlayer;
		if (player == null || player.isRealPlayer == false) {
			HidePlayerNameView();
			return;
		}

		if (battle.state == Battle.State.Selecting || battle.state == Battle.State.Aiming) {
			playerNameView.alpha = 1f;
			// Exactly one background is opaque: the enemy one for enemy units and the player one
			// otherwise.
			sprPlayerNameBkgr.alpha = targetUnit.isEnemy ? 0f : 1f;
			sprEnemyNameBkgr.alpha  = targetUnit.isEnemy ? 1f : 0f;
			playerNameLabel.text = player.model.name;
		} else {
			playerNameLabel.text = String.Empty;
			playerNameView.alpha = 0f;
		}
	}

	private void UpdateTimeLimitView() {
		var battle = BattleController.Instance;
		// The label is visible only on the focused unit once the countdown has started.
		this.timeLimitLabel.cachedGameObject.SetActive(battle.focusedUnit == this.targetUnit && battle.IsCountdownStarted());
		if (this.timeLimitLabel.cachedGameObject.activeSelf) {
			// Seconds left are truncated and then raised by one, so 2.4 seconds shows 3 and 0.2
			// shows 1.
			int timelimit = (int)(battle.GetTimeLimit() - Time.realtimeSinceStartup) + 1;
			this.timeLimitLabel.text = timelimit.ToString();

			Color color = battle.battle.match.currentPlayer.isLocalPlayer ? Color.yellow : Color.white;
			timeLimitLabel.color = color;
		}
	}

	/// <summary>
	/// Under taunt, the marker sprite always shows, the hold label only while aiming, and the icon
	/// only while focused. Without taunt, the same marker shows for a sealing ailment. Skipped when
	/// targetUnit is null.
	/// </summary>
	private void UpdateRestTurn() {
		int restTurn = unit.status.skillRemainTurn;

		if (targetUnit != null) {
			if (targetUnit.healthController.HasTauntAilment()) { // 挑発状態
				tauntSkillHoldSprite.gameObject.SetActive(true); // タゲ取り特殊異常スプライト表示
				if (targetUnit.isAiming) {  //捕まれているなら
					tauntAngleHoldLabel.gameObject.SetActive(true); // 挑発ターン数表示
				} else {
					tauntAngleHoldLabel.gameObject.SetActive(false); // 挑発ターン数非表示
				}
				if (SingletonMonoBehaviour<BattleController>.Instance.focusedUnit == targetUnit) {
					tauntIconSprite.gameObject.SetActive(true); // 挑発表示
				} else {
					tauntIconSprite.gameObject.SetActive(false); // 挑発非表示
				}
			} else {
				tauntAngleHoldLabel.gameObject.SetActive(false); // 挑発ターン数非表示
				tauntIconSprite.gameObject.SetActive(false); // 挑発非表示

				if (targetUnit.healthController.hasSealingAilment()) { // スキル停止系の異常状態
						tauntSkillHoldSprite.gameObject.SetActive(true); // タゲ取り特殊異常スプライト表示
					} else {
						tauntSkillHoldSprite.gameObject.SetActive(false);
					}
			}
		}

		// A nonzero count shows the number in the skill colour. Zero shows GO when the skill is on
		// standby, otherwise OK.
		if (restTurn != 0) {
			SetLabelActive(true, false, false);
			restTurnLabel.color = skillRemainTurnColor;
			restTurnLabel.text = restTurn + string.Empty;
		} else {
			if (unit.status.isSkillStandby) {
				SetLabelActive(false, false, true);
			} else {
				SetLabelActive(false, true, false);
			}
		}
		PlayOkSound(restTurn);  // スキル発動OKのとき流す音再生
	}


	/// <summary>
	/// UpdateRestTurn is not called while the unit is stunned, so the flag keeps its value through
	/// a stun.
	/// </summary>
	private void PlayOkSound(int rest){
		if( rest == 0){
			if (!isOncePlaySoundSkillStartOK) {
				isOncePlaySoundSkillStartOK = true;
				SeManager.instance.PlaySound(SeManager.SeType.se_skill_start_ok, 0f, 1f, true);
			}
		} else {
			isOncePlaySoundSkillStartOK = false;
		}
	}

	// バッファヘルスアイコンの更新
	private void UpdateBufferHealthView() {
		if (!unit.hasSomeHealth) {
			bufferHealthSprite.gameObject.SetActive(false);
			bufferHealthRateLabel.gameObject.SetActive(false);
			return;
		}

		UnitHealth[] bufferHealths = UnitHealth.GetDistinctBuffer(unit.status.healths);

		// 少なくとも１以上のバッファ・デバフ（状態異常以外）を保持している場合
		if (bufferHealths.Length > 0) {
			currentBufferIndex++;
			if (currentBufferIndex >= bufferHealths.Length) {
				currentBufferIndex = 0;
			}

			// 直近で更新しようとしたバッファ状態と同じ場合はスキップ(在庫が2つ以上ある時)
			var currentBuffer = bufferHealths[currentBufferIndex];
			if (currentBuffer == null) {
				bufferHealthSprite.gameObject.SetActive(false);
				bufferHealthRateLabel.gameObject.SetActive(false);
				return;
			}
			if(currentBuffer.bufferKind == lastRotatedBufferKind && bufferHealths.Length > 1) {
				currentBufferIndex++;
				if(currentBufferIndex >= bufferHealths.Length) {
					currentBufferIndex = 0;
				}
				currentBuffer = bufferHealths[currentBufferIndex];
			}

			// string表示
			lastRotatedBufferKind = currentBuffer.bufferKind;

			bufferHealthSprite.gameObject.SetActive(true);
			var spriteName = string.Empty;
			// Four kinds use fixed sprite names. Any other kind gets the Buff suffix when
			// valueChange is zero or positive and Debuff when it is negative.
			if (currentBuffer.bufferKind == UnitHealth.BufferKind.CauseDamageIncrease) {
				spriteName = BUFFER_ICON_NAME + "DamageIncrease";
			} else if (currentBuffer.bufferKind == UnitHealth.BufferKind.ReceiveDamageDecrease) {
				spriteName = BUFFER_ICON_NAME + "DamageDecrease";
			} else if (currentBuffer.bufferKind == UnitHealth.BufferKind.EveryTurnDamage) {
				spriteName = "LeaderSkillEffectIcon_EveryTurnDamage";
			} else if (currentBuffer.bufferKind == UnitHealth.BufferKind.EveryTurnHeal) {
				spriteName = "LeaderSkillEffectIcon_EveryTurnHeal";
			} else {
				spriteName = BUFFER_ICON_NAME + currentBuffer.bufferKind.ToString();
				if (currentBuffer.valueChange >= 0) {
					spriteName += BUFFER_ICON_NAME_BUFF;
				} else {
					spriteName += BUFFER_ICON_NAME_DEBUFF;
				}
			}

			// 増加率か増加数か
			var bufferRateString = string.Empty;
			// For rate entries the label shows the value with a percent sign, so 20 becomes "20%".
			if (currentBuffer.biasType == UnitHealth.BiasType.Rate) {
				bufferHealthRateLabel.gameObject.SetActive(true);
				bufferRateString = currentBuffer.valueChange.ToString() + "%";
			}

			// With the sprite showing, a different name and more than one entry, the "Out"
			// animation plays and the sprite and label are swapped after the delay. The closure
			// holds this tick's buffer and strings. Otherwise the swap is immediate.
			if (bufferHealthSprite.gameObject.activeSelf
				&& !bufferHealthSprite.spriteName.Equals(spriteName)
				&& 1 < bufferHealths.Length) {
				bufferAnimator.SetTrigger("Out");
				StartCoroutine(WaitAndCall(ICON_SPRITE_CHANGING_TIME, () => {
					bufferHealthSprite.spriteName = spriteName;
					if (bufferHealthRateLabel.gameObject.activeSelf) {
						SetBufferHealthLabelTextColor(currentBuffer);
						bufferHealthRateLabel.text = bufferRateString;
					}
				}));
			} else {
				SetBufferHealthLabelTextColor(currentBuffer);
				bufferHealthSprite.gameObject.SetActive(true);
				bufferHealthSprite.spriteName = spriteName;

				if (bufferHealthRateLabel.gameObject.activeSelf) {
					bufferHealthRateLabel.text = bufferRateString;
				}
			}
		} else {
			bufferHealthSprite.gameObject.SetActive(false);
			bufferHealthRateLabel.gameObject.SetActive(false);
		}
	}


	// 状態異常ヘルスアイコンの更新
	public void UpdateAilmentHealthView() {
		if (!unit.hasSomeHealth) {
			ailmentHealthSprite.gameObject.SetActive(false);
			return;
		}

		UnitHealth[] ailmentHealths = System.Array.FindAll<UnitHealth>(unit.status.healths, (UnitHealth health) => {
			return health.healthMode == UnitHealth.HelthMode.Ailment;
		});

		// 少なくとも１以上の状態異常を保持している場合
		if (ailmentHealths.Length > 0) {
			currentHealthIndex++;
			if (currentHealthIndex >= ailmentHealths.Length) {
				currentHealthIndex = 0;
			}

			// 直近で更新しようとした状態異常と同じ場合はスキップ(在庫が2つ以上ある時)
			var currentAilment = ailmentHealths[currentHealthIndex];
			if (currentAilment == null || currentAilment.ailmentKind == UnitHealth.AilmentKind.None) {
				ailmentHealthSprite.gameObject.SetActive(false);
				return;
			}
			if (currentAilment.ailmentKind == lastRotatedAilmentKind && ailmentHealths.Length > 1) {
				currentHealthIndex++;
				if (currentHealthIndex >= ailmentHealths.Length) {
					currentHealthIndex = 0;
				}
				currentAilment = ailmentHealths[currentHealthIndex];

			}

			// string表示
			lastRotatedAilmentKind = currentAilment.ailmentKind;

			string ailmentName;
			// A Penetrate ailment uses SpecialPenetration when it is forever and Penetration
			// otherwise. Every other kind uses its enum name.
			if (currentAilment.ailmentKind == UnitHealth.AilmentKind.Penetrate) {
				if (currentAilment.isForever) {
					ailmentName = "SpecialPenetration";
				} else {
					ailmentName = "Penetration";
				}
			} else {
				ailmentName = currentAilment.ailmentKind.ToString();
			}

			// The animated swap follows the same rule as the buffer icon. The sprite name is built
			// again inside the delayed call.
			if (ailmentHealthSprite.gameObject.activeSelf
				&& !ailmentHealthSprite.spriteName.Equals(AILMENT_SPRITE_NAME_PREFIX + ailmentName)
				&& 1 < ailmentHealths.Length) {
				ailmentAnimator.SetTrigger("Out");
				StartCoroutine(WaitAndCall(ICON_SPRITE_CHANGING_TIME, () => {
					ailmentHealthSprite.spriteName = AILMENT_SPRITE_NAME_PREFIX + ailmentName;
				}));
			} else {
				ailmentHealthSprite.gameObject.SetActive(true);
				ailmentHealthSprite.spriteName = AILMENT_SPRITE_NAME_PREFIX + ailmentName;
			}
		} else {
			ailmentHealthSprite.gameObject.SetActive(false);
		}
	}



	/// <summary>
	/// Runs only from the stun branch. It shows the respawn count in the revive colour and hides
	/// both OK and GO.
	/// </summary>
	private void UpdateReviveTurn() {
		int restTurn = unit.status.respawnRemainTurn;
		SetLabelActive(true, false, false);
		restTurnLabel.color = reviveRemainTurnColor;
		restTurnLabel.text = restTurn + string.Empty;
	}


	/// <summary>
	/// HPゲージ設定
	/// </summary>
	private void UpdateSilder() {
		// With a gauge of 1000 and a max of 2500, a current HP of 2300 lies in the partial top
		// layer. The bars shrink to 0.5 width and the slider reads 300/500 = 0.6. At 1800 the bars
		// stay full width and the slider reads 0.8.
		int maxHp = unit.bufferedMaxHp;
		int nowHp = unit.hp;
		bool isHpOver = false;

		//最大HPが一星の限界HP以下ならば
		if (maxHp <= hitPointPerOneGauge) {
			HpGaugeReducation(maxHp);
		}else {
			//最大までに何個のHPスライダーが必要かを求める
			int maxStarNum = maxHp / hitPointPerOneGauge;

			// The top layer is partial only when HP is above the whole layers and HpOverCheck is
			// false. isHpOver records this for the slider maths below.
			if (nowHp > maxStarNum * hitPointPerOneGauge && !HpOverCheck(isOwnSide, nowHp)) {
				int remainder = maxHp % hitPointPerOneGauge;
				HpGaugeReducation(remainder);
				isHpOver = true;
			}     else {
				HpGaugeReducation(hitPointPerOneGauge);
			}
		}
		 


		

		//スライダー数設定
		int hpSliderNum = nowHp / hitPointPerOneGauge;
		if (nowHp % hitPointPerOneGauge == 0) {
			hpSliderNum--;

		}

		// Only the array for this unit's side is lit, and the other side's stars are all hidden.
		if (isOwnSide) {
			for (int i = 0; i < hpStarPlayer.Length; i++) {
				if (i < hpSliderNum) {
					hpStarPlayer[i].gameObject.SetActive(true);
				} else {
					hpStarPlayer[i].gameObject.SetActive(false);
				}
			}

			foreach(var s in hpStarEnemy) {
				s.gameObject.SetActive(false);
			}
		}  else {
			for (int i = 0; i < hpStarEnemy.Length; i++) {
				if (i < hpSliderNum) {
					hpStarEnemy[i].gameObject.SetActive(true);
				} else {
					hpStarEnemy[i].gameObject.SetActive(false);
				}
			}

			foreach (var s in hpStarPlayer) {
				s.gameObject.SetActive(false);
			}
		}

	//set slider
		//最大HPが一段階のHPスライダーのhpよりも大きいのなら
		if (maxHp > hitPointPerOneGauge) {
			//プレイヤーのターンならばHPスライダーが一周したかを確認する
			if (HpOverCheck(isOwnSide, nowHp)) {
				slider.value = 1;

			}  else {
				//一段階下げられた後のスライダーならば
				if (isHpOver) {
					//スライダー1のmaxHp
					float oneHitPoint = maxHp % hitPointPerOneGauge;
					//減ったhp
					float nowStarHp = nowHp % hitPointPerOneGauge;
					//スライダーで表すhpのバー割合
					float starBarRatio = nowStarHp / oneHitPoint;

					slider.value = starBarRatio;
				} else {
					// An exact multiple such as 2000 shows a full slider rather than an empty one.
					if (nowHp > 0 && nowHp % hitPointPerOneGauge == 0) {
						slider.value = 1;
					} else {
						int sliderStartingHp = nowHp % hitPointPerOneGauge;
						float sliderValue = (float)sliderStartingHp / hitPointPerOneGauge;

						slider.value = sliderValue;
					}
				}
			}
		}else {
			// With one layer or less, the slider is simply current over max HP.
			float sliderValue = (float)nowHp / maxHp;
			slider.value = sliderValue;
		}


		//一番最後のHPであり、最小の0.1以下ならば
		if (nowHp > 0) {
			if (slider.value < minSlider) {


				//maxHPが１個目のゲージのhp以下ならば
				if (maxHp < hitPointPerOneGauge) {
					//hpバーの最小値をゲージの長さに合わせて補正する
					slider.value = minSlider * (hitPointPerOneGauge / unit.bufferedMaxHp);
				}  else  {
					slider.value = minSlider;
				}
			}
		}
	}

	/// <summary>
	/// A coroutine that the caller must start. It shows the added stun turns for
	/// SHOW_STUN_TURN_LABEL seconds and then hides both labels.
	/// </summary>
	public IEnumerator ShowAddStunTrunLabel(int addTurnCount)
	{
		AddStunTurnLabel.gameObject.SetActive(true);
		AddStunTurnCountLabel.gameObject.SetActive(true);
		AddStunTurnCountLabel.text = addTurnCount.ToString();

		yield return new WaitForSeconds(SHOW_STUN_TURN_LABEL);

		AddStunTurnLabel.gameObject.SetActive(false);
		AddStunTurnCountLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Every call here passes exactly one true flag, so one of the counter, OK or GO shows at a
	/// time.
	/// </summary>
	private void SetLabelActive(bool restTurn, bool ok, bool go) {
		restTurnLabel.gameObject.SetActive(restTurn);
		okLabel.gameObject.SetActive(ok);
		goLabel.gameObject.SetActive(go);
	}

	//true:プレイヤー　false:敵
	private bool HpOverCheck(bool isPlayer, int nowHp) {
		// True once HP reaches gauge × (star count + 1). With a gauge of 1000 and 3 player stars,
		// this is 4000 and above.
		if (isPlayer) {
			//プレイヤーの現在のHPが、プレイヤーが持っているHPスライダー数よりも大きいならば
			if (nowHp >= hitPointPerOneGauge * (hpStarPlayer.Length + 1)) {
				return true;
			}
		}else {
			if (nowHp >= hitPointPerOneGauge * (hpStarEnemy.Length + 1)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The width fraction is hp over the gauge, with mostMinSliderValue as the floor. So 500 gives
	/// 0.5, and 100 gives 0.15 instead of 0.1. The pixel width is truncated to an integer.
	/// </summary>
	private void HpGaugeReducation(int hp) {
		float gaugeNum = (float)hp / (float)hitPointPerOneGauge;
		if (gaugeNum < mostMinSliderValue) {
			gaugeNum = mostMinSliderValue;
		}
		sliderBackGround.width = (int)(sliderBackGroundSize.x * gaugeNum);
		sliderForeGround.width = (int)(sliderForeGroundSize.x * gaugeNum);
	}

	/// <summary>
	/// Waits the given scaled time before the callback runs, and skips a null callback. Unity stops
	/// the coroutine if this object is deactivated first.
	/// </summary>
	IEnumerator WaitAndCall(float timing, System.Action callback)
	{
		yield return new WaitForSeconds(timing);
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Damage over time is red and healing over time is cyan. Other kinds go by sign, with zero or
	/// more cyan and negative red.
	/// </summary>
	private void SetBufferHealthLabelTextColor(UnitHealth currentBuffer)
	{
		if (currentBuffer.bufferKind == UnitHealth.BufferKind.EveryTurnDamage)
		{
			bufferHealthRateLabel.color = Color.red;
		}
		else if (currentBuffer.bufferKind == UnitHealth.BufferKind.EveryTurnHeal)
		{
			bufferHealthRateLabel.color = Color.cyan;
		}
		else if (currentBuffer.valueChange >= 0)
		{
			bufferHealthRateLabel.color = Color.cyan;
		}
		else
		{
			bufferHealthRateLabel.color = Color.red;
		}
	}

	private void HidePlayerNameView() {
		playerNameView.alpha = 0f;
		playerNameLabel.text = String.Empty;
	}

	#endregion

}
