/*
 * Per-character leader skill configuration, filled in the inspector with one array of setting
 * objects per skill kind. LoadingSkillParts is a coroutine. It asks the asset bundle manager for
 * the shared behaviour prefab, waits frame by frame until the callback stores it, then runs
 * Initialize. Initialize clones one child behaviour per array entry and initializes it with that
 * entry. It then subscribes each created behaviour to the manager's battle events and numbers it
 * from the manager's counter. The Get methods expose the created list, either whole or filtered by
 * kind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラ毎に「リーダースキルオブジェクト」アタッチするスクリプト
/// </summary>
public class LeaderSkillSetting : MonoBehaviour
{
	/// <summary>
	/// Asset path of the prefab that is cloned once per configured skill entry.
	/// </summary>
	const string leaderSkillPath = "Skills/LeaderSkill/LeaderSkillBehaviour";


	[SerializeField]
	string description = "(Description for Development)";

	GameObject leaderSkillObject;

	MstCharacterLeaderSkill mstLeaderSkill;

	#region Multiple SkillKind
	public LeaderSkillAddHealth[] leaderSkillAddHealths;
	#endregion

	public LeaderSkillHitResult[] leaderSkillHitResults;
	public LeaderSkillCure[] leaderSkillCure;
	public LeaderSkillGuide[] leaderSkillGuide;
	public LeaderSkillGimmick[] leaderSkillGimmick;
	public LeaderSkillCastleHp[] leaderSkillCastleHp;
	#region script variables
	/// <summary>
	/// SkillInstantiate fills this in creation order: all add-health entries first, then
	/// hit-result, cure, guide, gimmick and castle-HP entries.
	/// </summary>
	List<LeaderSkillBehaviour> leaderSkillList = new List<LeaderSkillBehaviour>();
	 
	#endregion

	/// <summary>
	/// スキル要素毎のコンポーネントをアタッチ
	/// </summary>
	public IEnumerator LoadingSkillParts(LeaderSkillManager sManager, UnitController owner)
	{
		
		// Cleared first so that the wait loop below waits for this load's callback and not an
		// earlier value.
		leaderSkillObject = null;
		// On a missing asset the callback logs an error and destroys this game object.
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(leaderSkillPath, (go) => 
		{
			if(go == null)
			{
				Debug.LogError("UnitFactory : assetNotfoud : " + leaderSkillPath);
				Destroy(gameObject);
			}
			leaderSkillObject = go;
			return;
		});
		// Yields one frame per check until the callback has stored the prefab, whether the
		// callback ran at once or later.
		while(leaderSkillObject == null)
		{
			yield return 0;
		}
		Initialize(sManager, owner);
	}

	/// <summary>
	/// Every array must be non-null, since each loop reads Length; an empty array simply creates
	/// nothing. Subscription runs only after all entries exist, so each behaviour is hooked exactly
	/// once.
	/// </summary>
	void Initialize(LeaderSkillManager sManager, UnitController owner)
	{
		for(int i = 0; i < leaderSkillAddHealths.Length; i++)
		{
			LeaderSkillBehaviour leaderSkill = this.SkillInstantiate();
			leaderSkill.InitializeAddHealth(owner, leaderSkillAddHealths[i]);
		}
		for(int i = 0; i < leaderSkillHitResults.Length; i++)
		{
			LeaderSkillBehaviour leaderSkill = this.SkillInstantiate();
			leaderSkill.InitializeHitResult(owner, leaderSkillHitResults[i]);
		}
		for(int i = 0; i < leaderSkillCure.Length; i++)
		{
			LeaderSkillBehaviour leaderSkill = this.SkillInstantiate();
			leaderSkill.InitializeHpCure(owner, leaderSkillCure[i]);
		}
		for(int i = 0; i < leaderSkillGuide.Length; i++)
		{
			LeaderSkillBehaviour leaderSkill = this.SkillInstantiate();
			leaderSkill.InitializeShowGuide(owner, leaderSkillGuide[i]);
		}
		for(int i = 0; i < leaderSkillGimmick.Length; i++)
		{
			LeaderSkillBehaviour leaderSkill = this.SkillInstantiate();
			leaderSkill.InitializeGimmickValueChange(owner, leaderSkillGimmick[i]);
		}
		for(int i = 0; i < leaderSkillCastleHp.Length; i++)
		{
			LeaderSkillBehaviour leaderSkill = this.SkillInstantiate();
			leaderSkill.InitializeCastleHp(owner, leaderSkillCastleHp[i]);
		}
		foreach(LeaderSkillBehaviour leaderSkill in leaderSkillList)
		{
			sManager.onStartStarge += leaderSkill.OnStartStage;
			sManager.onStartStep += leaderSkill.OnStartStep;
			sManager.onShoot += leaderSkill.OnShoot;
			sManager.onChangeTurn += leaderSkill.OnChangeTurn;
			sManager.onHit += leaderSkill.OnHit;
			sManager.onChangeCastleHp += leaderSkill.OnChangeCastleHp;
			sManager.onComboChange += leaderSkill.OnComboChange;
			sManager.onDamage += leaderSkill.OnDamage;
			sManager.onChangeGimmickCount += leaderSkill.OnChangeGimmickCount;
			// The counter lives on the manager, so numbering continues across characters. Example:
			// if it holds 3 and this character has two skills, they get 3 and 4 and the counter
			// ends at 5.
			leaderSkill.index = sManager.skillIndex;
			sManager.skillIndex++;
		}
	}

	/// <summary>
	/// Clones the loaded prefab under this transform and records its LeaderSkillBehaviour;
	/// LoadingSkillParts must already have stored the prefab.
	/// </summary>
	LeaderSkillBehaviour SkillInstantiate()
	{
		GameObject skillObject = Util.InstantiateTo(transform, leaderSkillObject);
		LeaderSkillBehaviour skillBehaviour = skillObject.GetComponent<LeaderSkillBehaviour>();
		leaderSkillList.Add(skillBehaviour);
		return skillBehaviour;
	}

	#region Get Skill Behaviours
	/// <summary>
	/// Returns the internal list itself, so any change the caller makes affects this setting.
	/// </summary>
	public List<LeaderSkillBehaviour> GetLeaderSkillList()
	{
		return leaderSkillList;
	}
	/// <summary>
	/// Builds a new list of the behaviours whose kind equals type, in creation order; it is empty
	/// when none match.
	/// </summary>
	public List<LeaderSkillBehaviour> GetLeaderSkillTypes(LeaderSkill.MainBehaviour type)
	{
		List<LeaderSkillBehaviour> selectedLeaderSkillBehaviour = new List<LeaderSkillBehaviour>();
		foreach(LeaderSkillBehaviour leaderSkill in leaderSkillList)
		{
			if(leaderSkill.behaviourKind == type)
			{
				selectedLeaderSkillBehaviour.Add(leaderSkill);
			}
		}
		return selectedLeaderSkillBehaviour;
	}
	
	#endregion

	/// <summary>
	/// Timings that switch a skill on and off, plus optional battle conditions checked at those
	/// timings; LeaderSkillBehaviour.Initialize reads these.
	/// </summary>
	[System.Serializable]
	public class LeaderSkillCondition
	{
		public SwitchingTiming activeTiming;
		public SwitchingTiming deactiveTiming;
		public bool notActiveEqualDeactive;
		public BattleAnalyzer.BattleCondition activeCondition;
		public BattleAnalyzer.BattleCondition deactiveCondition;
	}
	/// <summary>
	/// Two optional prefabs; when both are absent InstantiateHitFilter returns no filter.
	/// </summary>
	[System.Serializable]
	public class LeaderSkillHitFilter
	{
		public Prefab canHitFilter;
		public Prefab hittableFilter;
	}
	[System.Serializable]
	public class LeaderSkillAddHealth
	{
		/// <summary>
		/// The whole object goes to HealthLeaderSkill; the behaviour itself reads only hitFilter
		/// and leaderSkillCondition.
		/// </summary>
		public Prefab healthPrefab;
		public float value;
		public LeaderSkillHitFilter hitFilter;
		public LeaderSkillCondition leaderSkillCondition;
		public BattleAnalyzer.BattleConditionValue conditionValue;
	}
	[System.Serializable]
	public class LeaderSkillHitResult
	{
		/// <summary>
		/// The whole object goes to HitResultLeaderSkill; the behaviour builds its filter only from
		/// hitFilter, not triggerFilter.
		/// </summary>
		public SkillHitResult hitResult;
		public bool triggerAttacker;
		public LeaderSkillHitFilter triggerFilter;
		public bool hitAttacker;
		public LeaderSkillHitFilter hitFilter;
		public LeaderSkillCondition leaderSkillCondition;
	}
	[System.Serializable]
	public class LeaderSkillCure
	{
		public float value;
		public LeaderSkillHitFilter hitFilter;
		public LeaderSkillCondition leaderSkillCondition;
	}
	[System.Serializable]
	public class LeaderSkillGuide
	{
		/// <summary>
		/// Only this count and the condition are used; the guide kind builds no hit filter.
		/// </summary>
		public int deactiveCount;
		public LeaderSkillCondition leaderSkillCondition;
	}
	[System.Serializable]
	public class LeaderSkillGimmick
	{
		/// <summary>
		/// The whole setting is stored on the behaviour's leaderSkillGimmick property rather than
		/// in a skill object.
		/// </summary>
		public GimmickValueChange valueChange;
		public LeaderSkillHitFilter hitFilter;
		public LeaderSkillCondition leaderSkillCondition;
	}
	[System.Serializable]
	public class LeaderSkillCastleHp
	{
		/// <summary>
		/// Only hpRate reaches the skill object; the hit filter and condition go through
		/// Initialize.
		/// </summary>
		public float hpRate;
		public LeaderSkillHitFilter hitFilter;
		public LeaderSkillCondition leaderSkillCondition;
	}
	
	/// <summary>
	/// None is the value for unset timings and the one AcitveLeaderSkill passes. No event handler
	/// passes None, so a timing left at None is never switched by events.
	/// </summary>
	public enum SwitchingTiming
	{
		None,
		OnStartStage,
		OnStartStep,
		OnShoot,
		OnChangeTurn,
		OnStartOwnTurn,
		OnHit,
		OnChangeCastleHp,
		OnChangeGimmickCount,
		OnComboChange,
		OnDamage,
	}

}
