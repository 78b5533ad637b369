/*
 * Animates one friend's bond gain after a stage. It fills labels with the friend's level, name,
 * prefecture and bond values, and slides a gauge by the exp gained, playing a level-up effect each
 * time a level boundary is crossed. Setting helper fills the labels and starts UpdateRankPointBar,
 * so userStageResult must be set first. That coroutine finds the friend's before and after bond
 * status and works out remaining points from the per-level need_exp of MstBondLevelUp. It then
 * runs one UpdateRankPointBar_GetPoint slide for each level gained, each followed by
 * ShowRankUpAnimation, and a final partial slide. sceneState moves from ViewRankPoint to
 * ViewRankPointFinished when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendBondLevelItemView : ViewController {



	// ------------------------------------------------------------------------------------
	// Constants
	// ------------------------------------------------------------------------------------

	enum SceneState {
		ViewRankPoint,
		ViewRankPointFinished,
		ViewRankUpAnimationFinished,
	}



	// ------------------------------------------------------------------------------------
	// SerializeField
	// ------------------------------------------------------------------------------------
	[SerializeField] UILabel	userLevelLabel;				// ユーザーのレベル
	[SerializeField] UILabel	userNameLabel;				// 名前
	[SerializeField] UILabel	userPrefectureLabel;		// 都道府県名
	[SerializeField] UILabel	bondLevelLavel;				// 現在の絆レベル
	[SerializeField] UILabel	bondPtLabel;				// 絆ポイントラベル
	[SerializeField] UILabel	bondUpPtLabel;				// 絆の増加量
	[SerializeField] UISlider	bondRankPointSlider;		// 増える分の絆ポイントを放り込め
	[SerializeField] Prefab		questResultBondLvUpAnimation;	// 絆のコンポーネントを使う



	// ------------------------------------------------------------------------------------
	// Members
	// ------------------------------------------------------------------------------------
	private readonly float	UI_ANIMATION_TIME	= 2f;	// 2秒がデフォルトのアニメーション時間
	/// <summary>
	/// Must be assigned before helper, because the helper setter starts a coroutine that reads it
	/// immediately.
	/// </summary>
	public	UserStageResultModel		userStageResult;

	HelperModel							_helper;	// HelperModelの参照
	SceneState							sceneState;	// 何を表示してるのか スキップ用の状態変数くん
	bool								isRankUp;	// ランクアップするかフラグ
	bool								forceStopAnimation;

	// ------------------------------------------------------------------------------------
	// Private Methid
	// ------------------------------------------------------------------------------------

	public HelperModel helper {
		get { return _helper; }
		set {
			_helper = value;
			// Assigning null only clears the reference and starts nothing.
			if ( _helper != null ) {
				Initialize( _helper );
			}
		}
	}
	/// <summary>
	/// 絆コントローラへの情報の設置。
	/// Bondコントローラに突っ込んで、キャラは継続しだいで
	/// </summary>
	/// <param name="helperData">Helper data.</param>
	private void Initialize( HelperModel helperData ) {
		userLevelLabel.text		= helperData.level.ToString();
		userNameLabel.text		= helperData.name;
		userPrefectureLabel.text= helperData.mstPrefecture.name;
		// The level-up effect stays hidden until ShowRankUpAnimation turns it on.
		questResultBondLvUpAnimation.gameObject.SetActive(false);
		StartCoroutine( UpdateRankPointBar() );
	}

	/// <summary>
	/// 絆のランクポイントのアニメーションやつ
	/// </summary>
	/// <returns>The rank point bar.</returns>
	IEnumerator UpdateRankPointBar() {

		sceneState = SceneState.ViewRankPoint;

		int beforeLevel = 0;
		int afterLevel = 0;
		int beforeExp = 0;
		int afterExp = 0;
		int currentRankGetPoint = 0;
		int startRemainingPoint = 0;

		//開始前のスキル情報を取得
		foreach(var beforeBondStatus in userStageResult.before_bonds_status)
		{
			// If the friend has no entry, beforeLevel and beforeExp stay 0; the same holds for the
			// after values below.
			if(beforeBondStatus.friend_user_id == helper.id)
			{
				beforeLevel = beforeBondStatus.bond_level;
				beforeExp = beforeBondStatus.bond_exp;
				break;
			}
		}

		//終了後のスキル情報を取得
		foreach(var aftreBondStatus in userStageResult.after_bonds_status)
		{
			if(aftreBondStatus.friend_user_id == helper.id)
			{
				afterLevel = aftreBondStatus.bond_level;
				afterExp = aftreBondStatus.bond_exp;
				break;
			}
		}

		// bond_exp behaves as a running total, so the gain is the plain difference between after
		// and before.
		int expUp = afterExp - beforeExp;

		//絆のレベルを更新
		bondLevelLavel.text = afterLevel.ToString();

		//増加後のスキルポイント更新
		bondUpPtLabel.text = expUp.ToString();

		MstBondLevelUp mstBondLevelUp = MstBondLevelUp.FindLevel(beforeLevel + 1);

		//次のレベルアップまでに必要なスキルポイントを取得
		int rankUpNeedPoint = mstBondLevelUp.need_exp;

		//現在のスキルレベルまでにかけたスキルポイントを取得
		int levelPt = 0;
		// levelPt sums need_exp of levels 2 through beforeLevel, so beforeExp minus levelPt is the
		// exp already earned inside the current level; with need_exp 100 for level 2 and 150 for
		// level 3, level 2 and exp 130 give levelPt 100, 30 earned, and rankUp 150 - 30 = 120.
		if(afterLevel > 1)
		{
			for(int i = 2; i <= beforeLevel; i++)
			{
				mstBondLevelUp = MstBondLevelUp.FindLevel (i);
				levelPt += mstBondLevelUp.need_exp;
			}
		}

		//残りのスキルポイントを計算
		int rankUp = rankUpNeedPoint - (beforeExp - levelPt);

		if(beforeLevel == afterLevel)	//レベルアップごとに獲得してなかった場合
		{
			// Without a level-up, what is left to the next level is rankUp minus the gain: with
			// rankUp 120 and a gain of 50 the label shows 70.
			bondPtLabel.text = (rankUp - expUp).ToString();
		}
		else	//レベルアップごとに獲得してた場合
		{
			int levelUpNum = 0;
			// The sum of need_exp for levels 2 through afterLevel+1 is the total exp needed to
			// reach the next level; with 100, 150 and 200, level 3 and exp 300 give 450 - 300 =
			// 150 remaining.
			for(int i = 2; i <= (afterLevel + 1); i++)
			{
				mstBondLevelUp = MstBondLevelUp.FindLevel (i);
				levelUpNum += mstBondLevelUp.need_exp;
			}

			bondPtLabel.text = (levelUpNum - afterExp).ToString();
		}

		//獲得したスキルポイント取得
		int totalGetBondPoint = afterExp - beforeExp;
		int totalBondLevelUp = afterLevel - beforeLevel;

		//総獲得スキルポイントが0以上の場合
		if(totalGetBondPoint > 0)
		{
			SeManager.instance.PlaySoundLoop (SeManager.SeType.se_ui_gauge_up);

			//次のスキルレベルまで必要なスキルポイント取得
			mstBondLevelUp = MstBondLevelUp.FindLevel(beforeLevel + 1);
			rankUpNeedPoint = mstBondLevelUp.need_exp;

			int numNeedExp = 0;

			//開始前のスキルレベルと最終スキルレベルを比較して加算するレベルを求める
			for(int i = 1; i <= (afterLevel + 1); i++)
			{
				mstBondLevelUp = MstBondLevelUp.FindLevel (i);
				numNeedExp += mstBondLevelUp.need_exp;
			}
				
			currentRankGetPoint = rankUpNeedPoint - (numNeedExp - beforeExp);

			float increasingRankPointBarValue = 0;

			// 1レベ内の増加分ちょい減らしていく 
			if(beforeLevel == afterLevel)	//レベルアップがない場合
			{
				// With 30 earned of 150, the bar starts at 0.2 and 120 points remain.
				bondRankPointSlider.value = (float)currentRankGetPoint / (float)rankUpNeedPoint;
				startRemainingPoint = rankUpNeedPoint - currentRankGetPoint;
			}
			else	//レベルアップがあった場合
			{
				// The bar starts at the share already earned inside the level: with rankUp 120 of
				// 150 it starts at 30/150 = 0.2.
				bondRankPointSlider.value = (float)(rankUpNeedPoint - rankUp) / (float)rankUpNeedPoint;
				startRemainingPoint = rankUpNeedPoint - rankUp;
			}

			int endRemainingPoint = 0;	//終了後の残りのスキルポイント
			isRankUp = true;	//レベルアップ状態に変更する

			int levelUpCount = afterLevel - beforeLevel;

			// Each pass either fills the bar for one level gained, or slides the leftover gain
			// once no levels remain, which ends the loop.
			while(isRankUp)
			{
				if(levelUpCount > 0)
				{
					// The slide covers the remaining share of the level, so starting at 0.2 it
					// slides 0.8 and fills the bar.
					increasingRankPointBarValue = (float)startRemainingPoint / rankUpNeedPoint;
					endRemainingPoint = 0;

					//残りの獲得ポイント計算
					totalGetBondPoint -= rankUp;

					//一つ次のレベルのスキルポイントを計算して次のアニメーションスキップする
					beforeLevel++;
					mstBondLevelUp = MstBondLevelUp.FindLevel(beforeLevel + 1);
					startRemainingPoint = mstBondLevelUp.need_exp;
					rankUpNeedPoint = mstBondLevelUp.need_exp;
					rankUp = mstBondLevelUp.need_exp;
					levelUpCount--;

					isRankUp = true;
				}
				else
				{
					// Example without a level-up: 30 earned of 150 and a gain of 50 slide 50/150 ≈
					// 0.33, and endRemainingPoint becomes 150 - 80 = 70.
					increasingRankPointBarValue = (float)totalGetBondPoint / rankUpNeedPoint;
					endRemainingPoint = (rankUpNeedPoint - (currentRankGetPoint + totalGetBondPoint));
					totalGetBondPoint = 0;
					isRankUp = false;
				}

            	yield return StartCoroutine( UpdateRankPointBar_GetPoint( increasingRankPointBarValue, startRemainingPoint, endRemainingPoint ) );

            	// isRankUp is still true only on a level-up pass, so the effect plays once for
            	// each level gained.
            	if ( isRankUp ) {
                	yield return StartCoroutine( ShowRankUpAnimation() );
            	}

				totalBondLevelUp--;
			}
			// Matches the PlaySoundLoop call made before the slides began.
			SeManager.instance.StopSound ();
		} else {
			// 表示すべき獲得スキルポイントが0以下の場合は0で初期化しとく
			bondRankPointSlider.value = 0;
		}
		sceneState = SceneState.ViewRankPointFinished;
	}

	/// <summary>
	/// 絆ポイントコルーチン用
	/// </summary>
	/// <returns>The rank point bar get point.</returns>
	/// <param name="increasingRankPointValue">Increasing rank point value.</param>
	/// <param name="startRemainingPoint">Start remaining point.</param>
	/// <param name="endRemainingPoint">End remaining point.</param>
	IEnumerator UpdateRankPointBar_GetPoint( float increasingRankPointValue, int startRemainingPoint, int endRemainingPoint ) {
		// Both steps are computed once, from the first frame's deltaTime: with deltaTime 0.016 and
		// a slide of 0.8, the bar moves 0.0064 per tick over about 125 ticks.
		float slidingStepBar = Time.deltaTime * increasingRankPointValue / UI_ANIMATION_TIME;
		int changingStepLabel = ( int ) ( Time.deltaTime * ( startRemainingPoint - endRemainingPoint ) / UI_ANIMATION_TIME );

		// Truncation to int can give 0 for small point differences, so the label step is held at 1
		// or more.
		if ( changingStepLabel <= 0 ) { 
			changingStepLabel = 1;
		}
		// The last step is added whole, so the slider can move up to one step past the requested
		// amount.
		while ( increasingRankPointValue > 0 ) {
			increasingRankPointValue -= slidingStepBar;
			bondRankPointSlider.value += slidingStepBar;

			startRemainingPoint -= changingStepLabel;
			if ( startRemainingPoint <= 0 ) {
				startRemainingPoint = 0;
			}

			// Each tick waits half of the current frame time before the next step.
			yield return new WaitForSeconds( Time.deltaTime / 2  );
		}
	}

	// ランクアップアニメーション呼びたいんじゃ
	void ShowRankUpAnimationView() {
		StartCoroutine( ShowRankUpAnimation() );
	}

	// ランクアップアニメーションも呼びたいんじゃ
	IEnumerator ShowRankUpAnimation() {
		// The effect shows for one second, then the slider resets to 0 so the next level's slide
		// starts from empty.
		questResultBondLvUpAnimation.gameObject.SetActive(true);
		yield return new WaitForSeconds( 1f );
		questResultBondLvUpAnimation.gameObject.SetActive(false);
		bondRankPointSlider.value = 0;
	}
}
