/*
 * Shows a character's values before and after a strengthening or soul-resonance step as paired
 * labels. Initialize stores the two models and the scene context, then fills every widget at once.
 * The full portrait arrives later through a coroutine, so it stays hidden until it loads.
 * After-values that did not change are turned white, while changed ones keep whatever color the
 * label already has. Tapping the background stops effect-sound children and then removes the view.
 */
using shared;
using UnityEngine;

public class CharacterChangingResultView : NavigationView
{

	/// <summary>
	/// Chooses the comment text and whether the level-up effect may appear.
	/// </summary>
	public enum SceneContext
	{
		Composition,
		SoulResonance
	}

	[SerializeField] private UI2DSprite chracterImage;

	[SerializeField] private UILabel commentLabel;

	[SerializeField] private GameObject levelUpEffect;

	[SerializeField] private IconSlot iconSlot;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private ExpBarController expBar;

	[SerializeField] private UILabel beforeLevelLabel;
	[SerializeField] private UILabel beforeMaxLevelLabel;

	[SerializeField] private UILabel afterLevelLabel;
	[SerializeField] private UILabel afterMaxLevelLabel;

	[SerializeField] private UILabel beforeAttackLabel;
	[SerializeField] private UILabel afterAttackLabel;

	[SerializeField] private UILabel beforeDefenseLabel;
	[SerializeField] private UILabel afterDefenseLabel;

	[SerializeField] private UILabel beforeHpLabel;
	[SerializeField] private UILabel afterHpLabel;

	[SerializeField] private UILabel beforeCastleLabel;
	[SerializeField] private UILabel afterCastleLabel;

	[SerializeField] private UILabel beforeMoveLabel;
	[SerializeField] private UILabel afterMoveLabel;

	/// <summary>
	/// Result after the operation; its mstCharacter supplies the portrait, name and comment text.
	/// </summary>
	private UserCharacterStrengthenModel afterBase;
	private UserCharacterModel beforeBase;
	private SceneContext sceneContext;

	/// <summary>
	/// The labels are filled only through this call, so it must run before the view is shown.
	/// </summary>
	public void Initialize(UserCharacterStrengthenModel afterBase, UserCharacterModel beforeBase, SceneContext sceneContext)
	{
		this.afterBase = afterBase;
		this.beforeBase = beforeBase;
		this.sceneContext = sceneContext;

		UpdateView();
	}

	private void UpdateView()
	{
		// Hidden first so no stale sprite shows while the icon loads; the callback re-enables it
		// and sizes it to the sprite's pixels.
		chracterImage.gameObject.SetActive(false);
		StartCoroutine(afterBase.mstCharacter.LoadFullIcon(fullIcon =>
		{
			chracterImage.gameObject.SetActive(true);
			chracterImage.sprite2D = fullIcon;
			chracterImage.MakePixelPerfect ();
		}));

		// Any value outside these two cases leaves the comment label's text as it was.
		if(sceneContext == SceneContext.Composition)
		{
			commentLabel.text = afterBase.mstCharacter.serif_strengthening;
		}
		else if	(sceneContext == SceneContext.SoulResonance)
		{
			commentLabel.text = afterBase.mstCharacter.serif_soul_resonance;
		}

		// Only Composition with a raised level shows the effect: level 10 to 12 shows it, while 12
		// to 12 or any soul resonance hides it.
		levelUpEffect.SetActive( sceneContext == SceneContext.Composition && beforeBase.level < afterBase.level);
		iconSlot.character = new Character(afterBase);
		nameLabel.text = afterBase.mstCharacter.name;
		expBar.Initialize(afterBase);

		beforeLevelLabel.text = beforeBase.level.ToString();
		beforeMaxLevelLabel.text = beforeBase.totalMaxLevel.ToString();

		afterLevelLabel.text = afterBase.level.ToString();
		afterMaxLevelLabel.text = afterBase.totalMaxLevel.ToString();
		// Only an unchanged value is drawn white; attack going from 120 to 135 keeps the label's
		// existing color.
		if(beforeBase.level == afterBase.level)
		{
			afterLevelLabel.color = Color.white;
		}
		if(beforeBase.totalMaxLevel == afterBase.totalMaxLevel)
		{
			afterMaxLevelLabel.color = Color.white;
		}

		beforeAttackLabel.text = beforeBase.totalAttack.ToString();
		afterAttackLabel.text = afterBase.totalAttack.ToString();
		if(beforeBase.totalAttack == afterBase.totalAttack)
		{
			afterAttackLabel.color = Color.white;
		}

		beforeDefenseLabel.text = beforeBase.totalDefense.ToString();
		afterDefenseLabel.text = afterBase.totalDefense.ToString();
		if(beforeBase.totalDefense == afterBase.totalDefense)
		{
			afterDefenseLabel.color = Color.white;
		}

		beforeHpLabel.text = beforeBase.totalHp.ToString();
		afterHpLabel.text = afterBase.totalHp.ToString();
		if(beforeBase.totalHp == afterBase.totalHp)
		{
			afterHpLabel.color = Color.white;
		}

		beforeCastleLabel.text = beforeBase.totalCastleAttack.ToString();
		afterCastleLabel.text = afterBase.totalCastleAttack.ToString();
		if(beforeBase.totalCastleAttack == afterBase.totalCastleAttack)
		{
			afterCastleLabel.color = Color.white;
		}

		beforeMoveLabel.text = beforeBase.totalMove.ToString();
		afterMoveLabel.text = afterBase.totalMove.ToString();
		if(beforeBase.totalMove == afterBase.totalMove)
		{
			afterMoveLabel.color = Color.white;
		}
	}

	public void OnTapBackgroundView()
	{
		// Collects every EffectSeSystem under this view so none keeps playing after the view is
		// removed.
		EffectSeSystem[] children = GetComponentsInChildren<EffectSeSystem>();
		if(children != null && children.Length > 0)
		{
			foreach(EffectSeSystem child in children)
			{
				child.Stop(true);
			}
		}

		Remove ();
	}

}
