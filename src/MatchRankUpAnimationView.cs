/*
 * Plays a two-stage screen after a match rank-up: first the new ring rank, the user's name and a
 * leader character icon, then a grid of rank-up rewards. Initialize stores the data and starts the
 * first stage. A timer or a tap moves to the reward stage through ViewRouting, and sceneState plus
 * canRemove decide what a later tap does. A tap can remove the view only after the rewards
 * Animator has finished.
 */
using UnityEngine;
using System.Collections;

public class MatchRankUpAnimationView : NavigationView
{

	/// <summary>
	/// Stage being shown. ViewRouting reads it, so each tap advances at most one stage.
	/// </summary>
	private enum SceneState
	{
		RankUp,
		Reward
	}
	
	[SerializeField]
	private GameObject rankUpView;

	[SerializeField]
	private UILabel rankUpCurrentRankLabel;

	[SerializeField]
	private GameObject rankUpCharacterIconContainer;

	[SerializeField]
	private Prefab characterIconSlotPrefab;

	[SerializeField]
	private UILabel rankUpUserNameLabel;

	[SerializeField]
	private float waitSecondsForRankUp = 0;

	[SerializeField]
	private GameObject rewardsView;

	[SerializeField]
	private UIScrollView rewardScrollView;

	[SerializeField]
	private UIGrid rewardGridContainer;

	[SerializeField]
	private Prefab matchRankUpRewardItemPrefab;

	[SerializeField]
	private GameObject rankUpBackgroundView;

	private SceneState sceneState;

	private UserCharacterModel leaderCharacter;

	private BattleResult battleResult;

	private RankUpRewardModel[] rewards;

	/// <summary>
	/// Set only when the rewards Animator finishes; until then, taps in the Reward stage are
	/// ignored.
	/// </summary>
	private bool canRemove = false;

	public void Initialize(UserCharacterModel _leaderCharacter, BattleResult _battleResult)
	{
		this.leaderCharacter = _leaderCharacter;
		this.battleResult = _battleResult;
		// May be null or empty, in which case the reward stage shows an empty grid.
		this.rewards = battleResult.roomRingResult.rank_up_rewards;
		this.canRemove = false;
		// A missing Animator is only logged and setup continues, but the skip and completion steps
		// later read these Animators.
		if(rankUpView.GetComponent<Animator>() == null)
		{
			Debug.LogError("Error: rankUpViewにAnimatorが設定されていません.");
		}

		if(rankUpBackgroundView != null && rankUpBackgroundView.GetComponent<Animator>() == null)
		{
			Debug.LogError("Error: rankUpBackgroundViewにAnimatorが設定されていません.");
		}

		if(rewardsView.GetComponent<Animator>() == null)
		{
			Debug.LogError("Error: rewardsViewにAnimatorが設定されていません.");
		}

		this.ShowRankUpView ();
	}
	
	public void OnTapView()
	{
		this.ViewRouting (skip: true);
	}

	/// <summary>
	/// Example: a tap before waitSecondsForRankUp elapses shows the rewards with skipping and sets
	/// the state to Reward. A second tap then falls to the canRemove branch and removes the view
	/// only if the reward animation has finished.
	/// </summary>
	private void ViewRouting(bool skip)
	{
		if(this.sceneState == SceneState.RankUp)
		{
			this.ShowRankUpRewardView(skip);
		}
		else if(this.canRemove)
		{
			this.Remove();
		}
	}

	private void ShowRankUpView()
	{
		this.sceneState = SceneState.RankUp;
		this.rankUpView.SetActive (true);
		if(this.rankUpBackgroundView != null)
		{
			this.rankUpBackgroundView.SetActive(true);
		}
		this.rewardsView.SetActive (false);
		
		this.rankUpCurrentRankLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.ring_rank.ToString();
		
		CharacterIconSlot characterIconSlot = this.InstantiateView (this.rankUpCharacterIconContainer, this.characterIconSlotPrefab) as CharacterIconSlot;
		if(characterIconSlot != null)
		{
			characterIconSlot.SetSimpleIconView(true);
			Character character = new Character(this.leaderCharacter);
			characterIconSlot.LoadIconForDeactive (this, character);
		}
		
		this.rankUpUserNameLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.name;
		
		// After the delay, the rewards are shown without skipping unless a tap has already
		// activated rewardsView, so the reward stage is not built twice.
		StartCoroutine (WaitAndCall (this.waitSecondsForRankUp, () => {
			if(this.rewardsView.activeSelf == false)
			{
				this.ViewRouting(skip: false);
			}
		}));
	}
	
	private void ShowRankUpRewardView(bool skip)
	{
		// Set first so that a tap arriving during this stage goes to the removal branch instead of
		// rebuilding the rewards.
		this.sceneState = SceneState.Reward;
		
		if(skip)
		{
			Animator animatorRankUp = this.rankUpView.GetComponent<Animator>();

			// Jumps the rank-up animations to their final frame so the skipped stage ends in its
			// finished pose.
			AnimationUtil.SkipToLastKeyFrame(animatorRankUp, null, "InitialState");

			if(this.rankUpBackgroundView != null)
			{
				Animator animatorRankUpBackground = this.rankUpBackgroundView.GetComponent<Animator>();
				AnimationUtil.SkipToLastKeyFrame(animatorRankUpBackground, null, "InitialState");
			}
		}

		this.rewardsView.SetActive (true);
		
		if(this.rewards != null && this.rewards.Length > 0)
		{
			foreach(RankUpRewardModel reward in this.rewards)
			{
				MatchRankUpRewardItem item = this.InstantiateView (this.rewardGridContainer.gameObject, this.matchRankUpRewardItemPrefab) as MatchRankUpRewardItem;
				
				if(item != null)
				{
					item.Initialize(reward, this);
				}
			}
		}
		
		// The grid is laid out at once, then the scroll view is reset so its bounds use the newly
		// added items.
		this.rewardGridContainer.repositionNow = true;
		this.rewardGridContainer.Reposition();
		this.rewardScrollView.ResetPosition ();

		Animator animator = this.rewardsView.GetComponent<Animator>();
		StartCoroutine (WaitForAnimationCompleted (animator, () => {
			this.canRemove = true;
		}));
	}

	private IEnumerator WaitAndCall(float waitingTime, System.Action callback = null)
	{
		yield return new WaitForSeconds (waitingTime);
		
		if(callback != null)
		{
			callback();
		}
	}

	private IEnumerator WaitForAnimationCompleted(Animator animator, System.Action callback = null)
	{
		// Polls layer 0 once per frame. Yielding a value that is not a YieldInstruction, here
		// false, waits one frame.
		while(!AnimationUtil.IsPlayCompleted(animator, 0))
		{
			yield return false;
		}

		if(callback != null)
		{
			callback();
		}
	}
}
