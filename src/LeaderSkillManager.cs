/*
 * Loads leader skill prefabs for each battle side, keeps the resulting skill settings, relays
 * battle events to their behaviours, and draws the aiming guide line. Initialize picks the units
 * whose skills apply, then CreateLeaderSkillCoroutine loads, instantiates and initializes the
 * skills and appends them to the per-side arrays. Every query and save restore reads those two
 * arrays through allLeaderSkills and allLeaderSkillBehaviour, and DeleteLeaderSkillSide empties
 * one side again. The public On* methods forward each battle event to whatever handlers are
 * attached to the matching delegate. ShowGuide traces up to ten circle-cast bounces from the
 * focused unit and reuses a pool of LineRenderers for the segments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleDataExtension;

public class LeaderSkillManager : MonoBehaviour {
	/// <summary>
	/// Resource path of a skill set prefab, with the ID zero-padded to six digits; ID 42 gives
	/// "Skills/LeaderSkill/LeaderSkillSet000042".
	/// </summary>
	private const string leaderSkillFormat = "Skills/LeaderSkill/LeaderSkillSet{0:000000}";
	/// <summary>
	/// Total length of the guide over all its bounces, not the length of each segment.
	/// </summary>
	const float GUIDE_MAX_DIATANCE = 10f;
	const int GUIDE_REFLECT_COUNT = 10;

	/// <summary>
	/// Skill sets of the former side, in load order; CreateLeaderSkillCoroutine appends new sets
	/// after the existing ones, and DeleteLeaderSkillSide sets the field to null.
	/// </summary>
	[UnityEngine.SerializeField, ReadOnlyField]
	LeaderSkillSetting[] formerLeaderSkills;
	[UnityEngine.SerializeField, ReadOnlyField]
	LeaderSkillSetting[] latterLeaderSkills;

	[UnityEngine.SerializeField]
	Prefab guideLinePrefab;

	/// <summary>
	/// Pool of guide segments indexed by bounce number; ShowGuide grows it on demand and HideGuide
	/// only disables entries.
	/// </summary>
	List<LineRenderer> guideLineList = new List<LineRenderer>();

	public int skillIndex;

	public System.Action onStartStarge;		//ステージ開始時の通知
	public System.Action onStartStep;		//ステップ開始時の通知
	public System.Action onShoot;			//弾発射時の通知
	public System.Action<Battle.Side> onChangeTurn;	//ターンを進める処理の通知
	public System.Action<UnitController, UnitController> onHit; //コマがあったった時の通知
	public System.Action onComboChange;		//コンボ数が変わった時の通知
	public System.Action onDamage;			//コマがダメージを受けた時の通知
	public System.Action onChangeCastleHp;	//城のHPが変わった時の通知
	public System.Action onChangeGimmickCount;	//ギミックのカウントが変わった時の通知

	/// <summary>
	/// Builds a new array on every read: former sets first, then latter, and a null side is
	/// skipped.
	/// </summary>
	public LeaderSkillSetting[] allLeaderSkills {
		get {
			List<LeaderSkillSetting> list = new List<LeaderSkillSetting>();
			if(formerLeaderSkills != null) {
				list.AddRange(formerLeaderSkills);
			}
			if(latterLeaderSkills != null) {
				list.AddRange(latterLeaderSkills);
			}
			return list.ToArray();
		}
	}
	/// <summary>
	/// Flattens the behaviours of every set in the same former-then-latter order; SetReadableData
	/// matches saved data against this list.
	/// </summary>
	public LeaderSkillBehaviour[] allLeaderSkillBehaviour {
		get {
			List<LeaderSkillBehaviour> list = new List<LeaderSkillBehaviour>();
			if(formerLeaderSkills != null) {
				foreach(LeaderSkillSetting setting in formerLeaderSkills) {
					list.AddRange(setting.GetLeaderSkillList());
				}
			}
			if(latterLeaderSkills != null) {
				foreach(LeaderSkillSetting setting in latterLeaderSkills) {
					list.AddRange(setting.GetLeaderSkillList());
				}
			}
			return list.ToArray();
		}
	}

	//スキルインスタンスの作成と初期化
	public IEnumerator Initialize(Battle battle) {

		//先行のスキルキャラをリスト化
		List<UnitController> formerSkillUnits = new List<UnitController>();
		List<int> formerIds = new List<int>();
		// A side's leader and helper skills are gathered on the first step, or for a side matching
		// setting.antiSide.
		if(SingletonMonoBehaviour<BattleController>.Instance.battle.IsFirstStep() || SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide == Battle.Side.Former) {
			if( battle.match.former.leaderUnit != null) {
				formerSkillUnits.Add(battle.match.former.leaderUnit);
			}
			// The helper's skill is added only when IsHelperFriend is true, so a side can
			// contribute zero, one or two IDs.
			if( battle.match.former.IsHelperFriend() ) {
				formerSkillUnits.Add(battle.match.former.helperUnit);
			}
			foreach( UnitController formerUnit in formerSkillUnits) {
				formerIds.Add(formerUnit.unit.leaderSkillID);
			}
		}
	
		//後攻のスキルキャラをリスト化
		List<UnitController> latterSkillUnits = new List<UnitController>();
		List<int> latterIds = new List<int>();
		if(SingletonMonoBehaviour<BattleController>.Instance.battle.IsFirstStep() || SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide == Battle.Side.Latter) {
			if(battle.match.latter.leaderUnit != null) {
				latterSkillUnits.Add(battle.match.latter.leaderUnit);
			}
			if(battle.match.latter.IsHelperFriend()) {
				latterSkillUnits.Add(battle.match.latter.helperUnit);
			}
			foreach(UnitController latterUnit in latterSkillUnits) {
				latterIds.Add(latterUnit.unit.leaderSkillID);
			}
		}

		string formerIdString = string.Empty;

		foreach ( int id in formerIds ) {
			formerIdString = formerIdString + id.ToString() + ":";
		}

		Debug.Log("former leaderSkillID" + formerIdString);

		string latterIdString = string.Empty;
		
		foreach ( int id in latterIds ) {
			latterIdString = latterIdString + id.ToString() + ":";
		}
		
		Debug.Log("latter leaderSkillID" + latterIdString);

		// The ID lists and unit lists are built in the same order, so index i of one belongs to
		// index i of the other.
		yield return StartCoroutine(CreateLeaderSkillCoroutine(formerIds,latterIds,formerSkillUnits,latterSkillUnits));
	}

	/// <summary>
	/// Loads both sides first, then instantiates, then runs each set's LoadingSkillParts one at a
	/// time, so every set has its prefab before any initialization starts.
	/// </summary>
	public IEnumerator CreateLeaderSkillCoroutine(List<int> formerIds,List<int> latterIds,List<UnitController> formerSkillUnits,List<UnitController> latterSkillUnits) {
		GameObject[] loadedFormerAssets = null;
		GameObject[] loadedLatterAssets = null;

		//先行リーダースキルをロード
		yield return StartCoroutine(LoadLeaderSkills(formerIds.ToArray(), (GameObject[] loadedAssets)=>{ loadedFormerAssets = loadedAssets; }));	
		//後攻リーダースキルをロード
		yield return StartCoroutine(LoadLeaderSkills(latterIds.ToArray(), (GameObject[] loadedAssets)=>{ loadedLatterAssets = loadedAssets; }));	
		List<LeaderSkillSetting> formerLeaderSkillList = new List<LeaderSkillSetting>();
		List<LeaderSkillSetting> latterLeaderSkillList = new List<LeaderSkillSetting>();
		List<UnitController> formerUnitList = new List<UnitController>();
		List<UnitController> latterUnitList = new List<UnitController>();
		int formerIndex = 0;
		int latterIndex = 0;
		//ロードしたリーダースキルをインスタンス化
		foreach(var prefab in loadedFormerAssets) {
			// The index advances before the null check, so a skipped ID of 0 or a failed load
			// still keeps later prefabs paired with their units.
			UnitController formerUnit = formerSkillUnits[formerIndex++];
			if (prefab == null) {
				continue;
			}
			GameObject go = Instantiate(prefab.gameObject) as GameObject;
			// Instances become children of this manager, so DeleteLeaderSkillSide can destroy them
			// and they share its lifetime.
			go.transform.parent = this.transform;
			LeaderSkillSetting skill = go.GetComponent<LeaderSkillSetting>();
			formerLeaderSkillList.Add(skill);
			formerUnitList.Add(formerUnit);
		}

		foreach(var prefab in loadedLatterAssets) {
			UnitController latterUnit = latterSkillUnits[latterIndex++];
			if(prefab == null ) {
				continue;
			}
			GameObject go = Instantiate(prefab.gameObject) as GameObject;
			go.transform.parent = this.transform;
			LeaderSkillSetting skill = go.GetComponent<LeaderSkillSetting>();
			latterLeaderSkillList.Add(skill);
			latterUnitList.Add(latterUnit);
		}

		//インスタンスの初期化
		int formerCount = 0;
		foreach(var skill in formerLeaderSkillList) {
			UnitController formerSkillUnit = formerUnitList[formerCount];
			yield return StartCoroutine(skill.LoadingSkillParts(this,formerSkillUnit));
			formerCount++;
		}

		int latterCount = 0;
		foreach(var skill in latterLeaderSkillList) {
			UnitController lattreSkillUnit = latterUnitList[latterCount];
			yield return StartCoroutine(skill.LoadingSkillParts(this,lattreSkillUnit));
			latterCount++;
		}

		// Existing sets are put in front, so a second call adds skills instead of replacing the
		// first ones.
		if(formerLeaderSkills != null) {
			formerLeaderSkillList.InsertRange(0,formerLeaderSkills);
		}
		if(latterLeaderSkills != null) {
			latterLeaderSkillList.InsertRange(0,latterLeaderSkills);
		}

		formerLeaderSkills = formerLeaderSkillList.ToArray();
		latterLeaderSkills = latterLeaderSkillList.ToArray();
	}

	//指定リーダースキルのIDからリソースをロードしてくる
	private IEnumerator LoadLeaderSkills(int[] mstLeaderSkillIds, Action<GameObject[]> onLoadEnd) {

		List<GameObject> loadedAssetList = new List<GameObject>();
		// Loads run one after another, and each ID adds exactly one entry (null on failure), so
		// the result has the same length and order as the input.
		foreach (int id in mstLeaderSkillIds) {
			yield return StartCoroutine(LoadLeaderSkill(id, (GameObject prefab) => {
				loadedAssetList.Add(prefab);
			}));
		}

		if (onLoadEnd != null ) {
			onLoadEnd(loadedAssetList.ToArray());
		}
	}

	//指定リーダースキルのIDからリソースをロードしてくる
	private IEnumerator LoadLeaderSkill(int mstLeaderSkillId, Action<GameObject> onLoadEnd) {
		// ID 0 means no skill. The callback gets null, so the array of loaded assets keeps one
		// entry per ID.
		if(mstLeaderSkillId == 0) {
			if (onLoadEnd != null ) {
				onLoadEnd(null);
			}
			yield break;
		}
		// The format string turns the ID into the zero-padded prefab path.
		string path = string.Format(leaderSkillFormat, mstLeaderSkillId);
		Debug.Log("LeaderSkill try load : " + path);

		bool isLoadEnd = false;
		GameObject loadedPrefab = null;
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, (GameObject go) => {
			isLoadEnd = true;
			if (go == null) {
				Debug.LogWarning("LeaderSkillManager : assetNotfoud : " + path);
			}
			loadedPrefab = go;
		});

		// Polls once per frame until the asset bundle callback has run; if the callback runs
		// during Load, the loop is skipped.
		while (isLoadEnd == false) {
			yield return 0;
		}

		if (onLoadEnd != null ) {
			onLoadEnd(loadedPrefab);
		}
	}

	//セーブ・ロードのためのデータセット
	public void SetReadableData (BattleDataReadable battleDataReadable) {
		// Saved entries are matched by behaviour.index; behaviours without a saved entry keep
		// their current state.
		if (battleDataReadable.IsExistLeaderSkillDatas()) {
			foreach ( var behaviour in allLeaderSkillBehaviour ) {
				LeaderSKillForSerialize data = System.Array.Find(battleDataReadable.GetLeaderSkillDatas() , (LeaderSKillForSerialize obj)=>{ return obj.index == behaviour.index; });
				if (data == null) {
					continue;
				}
				behaviour.guidStr = data.guidStr;
				behaviour.skillActive = data.skillActive;
				behaviour.deactiveCount = data.deactiveCount;
				// Restored behaviours that were active are activated again, so a resumed battle
				// has their effects back.
				if(behaviour.skillActive) {
					behaviour.AcitveLeaderSkill();
				}
			}
		}
	}

	//指定リーダースキルタイプだけを配列にして返す
	List<LeaderSkillBehaviour> GetSkillList(LeaderSkill.MainBehaviour skillType) {
		// Searches every loaded set on each call, so the result always reflects the current
		// arrays, including after DeleteLeaderSkillSide.
		List<LeaderSkillBehaviour> leaderSkillBehaviours = new List<LeaderSkillBehaviour>();
		foreach(LeaderSkillSetting setting in this.allLeaderSkills) {
			leaderSkillBehaviours.AddRange(setting.GetLeaderSkillTypes(skillType));
		}
		return leaderSkillBehaviours;
	}

	public GimmickValueChange[] GetGimmickValueChanges(GimmickController gimmickController) {
		List<LeaderSkillBehaviour> behaviours = GetSkillList(LeaderSkill.MainBehaviour.GimmickValueChange);
		List<GimmickValueChange> valueChanges = new List<GimmickValueChange>();
		foreach(var behaviour in behaviours) {
			// A behaviour counts only when it has gimmick data, its gimmick flag is on, and the
			// hit filter accepts this gimmick for its side.
			if (behaviour.leaderSkillGimmick == null || ! behaviour.gimmickActive) {
				continue;
			}
			if ( ! SkillHitFilter.CanHitGimmick(gimmickController, behaviour.hitFilter, behaviour.ownSide)) {
				continue;
			}
			valueChanges.Add(behaviour.leaderSkillGimmick.valueChange);
		}
		return valueChanges.ToArray();
	}

	//進行軸表示スキルの処理
	//自分のターンで表示可能に設定されていた場合
	//InputAirHockeyManagerから呼ばれる
	public void ShowGuide(UnitController focusUnit, Vector2 arrowVector) {
		//一旦消す
		HideGuide();

		if (!IsShowGuide(focusUnit.side)) {
			return;
		}

		CircleCollider2D focusUnitCollider = focusUnit.GetComponentInChildren<CircleCollider2D>();
		Vector2 castPosition = focusUnit.transform.position;
		// Casting a circle of the unit's own radius traces the path of the piece's edge, not just
		// its center.
		float castRadius = focusUnitCollider.radius;
		Vector2 arrowRay = arrowVector;
		float castInterval = GUIDE_MAX_DIATANCE;
		Collider2D previousCollider = null;
		for(int i = 0; i < GUIDE_REFLECT_COUNT; i++) {
			RaycastHit2D[] hitAll = Physics2D.CircleCastAll(castPosition, castRadius, arrowRay, castInterval, GetCollisionLayerMask(focusUnit));
			if (hitAll == null) {
				break;
			}

			LineRenderer lr;
			// Segment i reuses pooled renderer i when one exists; otherwise a new one is made from
			// guideLinePrefab.
			if (guideLineList.Count <= i) {
				GameObject go = Util.InstantiateTo(this.transform, guideLinePrefab);
				lr = go.GetComponent<LineRenderer>();
				guideLineList.Add(lr);
			}
			else {
				lr = guideLineList[i];
				lr.enabled = true;
			}
			// The previous wall is excluded because the next cast starts touching it and would hit
			// it again at distance zero.
			RaycastHit2D hit = RaycastHitTarget(hitAll, focusUnit, previousCollider);	
			lr.SetPosition(0, castPosition);
			if (hit.collider == null) {
				// With nothing hit, the last segment runs the remaining distance along the ray and
				// tracing stops.
				lr.SetPosition(1, castPosition + arrowRay.normalized * castInterval);
				break;
			}
			else {
				lr.SetPosition(1, hit.centroid);
				previousCollider = hit.collider;

				//反射前後のベクトルから反射ベクトルの導出(壁のMaterialにバウンス係数を設定しておく)
				//入射ベクトルの成分分解
				Vector2 normal2 = hit.normal;
				// normal1 is the incoming ray's component along the surface normal, flipped;
				// adding it once cancels that component, and adding it scaled by bounciness gives
				// the rebound. For ray (1,-1), normal (0,1) and bounciness 1, normal1 is (0,1) and
				// the new ray is (1,1); with bounciness 0.5 it is (1,0.5).
				Vector2 normal1 = normal2 * - Vector2.Dot(arrowRay, normal2); 
				arrowRay = arrowRay + normal1 + normal1 * previousCollider.sharedMaterial.bounciness;

				// The remaining distance shrinks by each segment's length, so all segments
				// together never exceed GUIDE_MAX_DIATANCE.
				castInterval -= Vector2.Distance(castPosition, hit.centroid);
				castPosition = hit.centroid;
			}

		}
	}

	bool IsShowGuide(Battle.Side side) {
		BattleController bc = SingletonMonoBehaviour<BattleController>.Instance;
		// Computer turns, auto-played turns and turns this client is not responsible for never
		// show a guide, even when the stage enables it.
		if(bc.battle.currentPlayer.isComputer) {
			return false;
		}
		else if (bc.battle.currentPlayer.isAutoLocalPlayer) {
			return false;
		}
		else if (!bc.liveBattleReporter.IsResponsibleForThisTurn()) {
			return false;
		}
		if(bc.battle.setting.stageSetting.mstStage.guide_display) {
			return true;
		}
		else {
			List<LeaderSkillBehaviour> leaderSkillBehaviours = GetSkillList(LeaderSkill.MainBehaviour.ShowGuide);
			foreach(var behaviour in leaderSkillBehaviours) {
				// Otherwise an active ShowGuide skill shows the guide only for its own side.
				if (behaviour.guideActive && behaviour.ownSide == side) {
					return true;
				}
			}
		}
		return false;
	}

	//自機とひっかかったcolliderを除いて、1番手前のヒット対象を返します
	RaycastHit2D RaycastHitTarget(RaycastHit2D[] hitAll, UnitController focusUnit, Collider2D hitCollider) {
		// Defaults to an empty hit whose collider is null, which ShowGuide reads as no hit.
		RaycastHit2D hitTarget = new RaycastHit2D();
		// CircleCastAll returns hits ordered by distance, so the first hit that is not filtered
		// out is the nearest.
		foreach(var hit in hitAll) {
			UnitController uc = hit.collider.GetComponentInParent<UnitController>();
			// Hits on any collider under the moving unit itself are skipped along with the wall
			// just left.
			if (uc == focusUnit || hit.collider == hitCollider) {
				continue;
			}
			hitTarget = hit;
			break;
		}
		return hitTarget;
	}

	public void HideGuide() {
		foreach (LineRenderer lr in guideLineList) {
			lr.enabled = false;
		}
	}

	public void DeleteLeaderSkillSide(Battle.Side side) {
		LeaderSkillSetting[] deletData;
		if (side == Battle.Side.Former) {
			deletData = formerLeaderSkills;
			// The field is cleared first, so allLeaderSkills and every skill lookup leave out this
			// side from now on.
			formerLeaderSkills = null;
		}
		else {
			deletData = latterLeaderSkills;
			latterLeaderSkills = null;
		}
		foreach(var setting in deletData) {
			foreach(var behaviour in setting.GetLeaderSkillList()) {
				// Each behaviour is deactivated and its handlers are removed from every event
				// before its set's object is destroyed.
				behaviour.DeactiveLeaderSkill();
				onStartStarge -= behaviour.OnStartStage;
				onStartStep -= behaviour.OnStartStep;
				onShoot -= behaviour.OnShoot;
				onChangeTurn -= behaviour.OnChangeTurn;
				onHit -= behaviour.OnHit;
				onChangeCastleHp -= behaviour.OnChangeCastleHp;
				onComboChange -= behaviour.OnComboChange;
				onDamage -= behaviour.OnDamage;
				onChangeGimmickCount -= behaviour.OnChangeGimmickCount;
			}
			Destroy(setting.gameObject);
		}
	}

	//ステージ開始時の通知時
	public void OnStartStage() {
		// A delegate with no handlers attached is null, so each raise method checks before
		// invoking.
		if( onStartStarge != null) {
			onStartStarge();
		}
	}

	//ステップ開始時の通知時
	public void OnStartStep() {
		if( onStartStep != null) {
			onStartStep();
		}
	}

	//弾発射時の通知時
	public void OnShoot() {
		if( onShoot != null) {
			onShoot();
		}
	}

	//ターンを進める処理の通知時
	public void OnChangeTurn(Battle.Side side) {
		if( onChangeTurn != null ) {
			onChangeTurn(side);
		}
	}

	//コマがあったった時の通知
	public void OnHit(UnitController moveUnit, UnitController otherUnit) {
		if ( onHit != null ) {
			onHit(moveUnit, otherUnit);
		}
	}

	//コンボ数が変わった時の通知
	public void OnComboChange() {
		if( onComboChange != null ) {
			onComboChange();
		}
	}

	//コマがダメージを受けた時の通知
	public void OnDamage() {
		if( onDamage != null ) {
			onDamage();
		}
	}

	//城のHPが変わった時の通知
	public void OnChangeCastleHp() {
		if( onChangeCastleHp != null ) {
			onChangeCastleHp();
		}
	}

	//ギミックのカウントが変わった時の通知
	public void OnChangeGimmickCount() {
		if( onChangeGimmickCount != null ) {
			onChangeGimmickCount();
		}
	}

	int GetCollisionLayerMask(UnitController uc) {
		int mask;

		// A penetrable unit gets one fixed mask; other units get a mask chosen by their side, with
		// a last mask for any other side value.
		if (uc.isPenetrable) {
			mask = 3584;
		} else if (uc.side == Battle.Side.Former) {
			mask = 3157504;
		} else if (uc.side == Battle.Side.Latter) {
			mask = 2629120;
		} else {
			mask = 3685888;
		}
		return mask;
	}
}
