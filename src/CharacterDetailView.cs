/*
 * Drives a character detail screen: it fills labels, icons and a set of status pages from a
 * UserCharacterModel, and in picture-book mode it also fetches and shows training ranking data.
 * Initialize sets the show mode before the model, because the model setter at once runs
 * UpdateVisual, which reads the mode. Textures, the special-skill prefab and ranking data load
 * through coroutines and callbacks that fill widgets later. Only one detail page is active at a
 * time; swipes and arrow buttons move between pages and wrap around at both ends. While the user
 * is in a multiplayer room, handlers are hooked onto guiController and MultiPlayController so that
 * leaving the screen asks for confirmation; closing the view unhooks them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class CharacterDetailView : NavigationView
{
	/// <summary>
	/// plusColor and plusColorEnd are NGUI color tags placed around bonus values, so "+20" is drawn
	/// in its own color after the base number.
	/// </summary>
	private const string plusColor = "[50ff54]";
	private const string plusColorEnd = "[-]";
	/// <summary>
	/// The skill id is zero-padded to six digits, so id 123 gives the asset path ending in
	/// "SpecialSkillSet000123".
	/// </summary>
	private const string specialSkillFormat = "Skills/SpecialSkills/SpecialSkillSet{0:000000}";
	private const string SKILL_EMIT_GUIDE_ICON_NAME = "SkillEmitGuideIcon_";

	/// <summary>
	/// Page indexes into detailStatusWidgetList that the showMode setter selects first for the
	/// unit-get and picture-book modes.
	/// </summary>
	private const int UNIT_GET_DEFAULT_WIDGET = 3;
	private const int PICTURE_BOOK_DEFAULT_WIDGET = 4;

	/// <summary>
	/// Filled by the LoadSpecialSkill callback; CreateSpecialSkillRoutine polls it each frame until
	/// it becomes non-null.
	/// </summary>
	private GameObject turnSkillObject = null;
	/// <summary>
	/// Set once a special-skill load starts, so a second CreateSpecialSkillRoutine returns at once
	/// instead of starting another load.
	/// </summary>
	private bool loading = false;
	/// <summary>
	/// Holds the SpecialSkillSetting read from the instantiated skill prefab, which is checked at
	/// the start of CreateSpecialSkillRoutine.
	/// </summary>
	private SpecialSkillSetting specialSkillSetting = null;

	public System.Action onBackView = null;

	public enum ShowMode
	{
		Default,
		UnitGet,
		PictureBook,
	}
	private ShowMode _showMode;

	/// <summary>
	/// _showMode is stored before showDetailWidgetNum is assigned, because that setter clamps
	/// against maxDetailWidgetPage, which reads the new mode, and then activates a page at once.
	/// </summary>
	private ShowMode showMode {
		set {
			switch(value) {
			case ShowMode.PictureBook:
				_showMode = ShowMode.PictureBook;
				showDetailWidgetNum = PICTURE_BOOK_DEFAULT_WIDGET;
				break;
			case ShowMode.UnitGet:
				_showMode = ShowMode.UnitGet;
				showDetailWidgetNum = UNIT_GET_DEFAULT_WIDGET;
				break;
			default:
				_showMode = ShowMode.Default;
				showDetailWidgetNum = 0;
				break;
			}
		}
		get { return _showMode; }
	}

	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel levelLabel;
	[SerializeField]
	private UILabel expLabel;
	[SerializeField]
	private UILabel costLabel;
	[SerializeField]
	private UILabel belongLabel;
	[SerializeField]
	private UILabel typeLabel;
	[SerializeField]
	private UILabel subTypeLabel;
	[SerializeField]
	private UILabel furiganaLabel;
	[SerializeField]
	private UILabel leaderSkillNameLabel;
	[SerializeField]
	private UILabel leaderSkillDescriptionLabel;
	[SerializeField]
	private UILabel comboSkillNameLabel;
	[SerializeField]
	private UILabel comboSkillDescriptionLabel;
	[SerializeField]
	private UILabel specialSkillNameLabel;
	[SerializeField]
	private UILabel specialSkillDescriptionLabel;
	[SerializeField]
	private UILabel specialSkillLevelLabel;
	[SerializeField]
	private UILabel specialSkillMaxLevelLabel;
	[SerializeField]
	private UILabel commentTextLabel;
	[SerializeField]
	private UILabel trainingPointLabel;
	[SerializeField]
	private UISprite characterLockIconSprite;
	[SerializeField]
	private UISprite evolutionOKIconSprite;
	[SerializeField]
	private UI2DSprite fullIconTexture;
	[SerializeField]
	private UI2DSprite fullIconTexture_Center;
	[SerializeField]
	private UI2DSprite unitThumbnailSprite;
	[SerializeField]
	private TypeIcon detailTypeIcon;
	[SerializeField]
	private TypeIcon characterNameTypeIcon;
	[SerializeField]
	private UITexture skillRangeTexture;
	[SerializeField]
	private UIWidget TurnWaitWidget;
	[SerializeField]
	private UILabel TurnWaitLabel;
	[SerializeField]
	private UISprite[] skillEmitGuideIcons;
	[SerializeField]
	private UILabel firstPlayerName;
	[SerializeField]
	private UILabel firstPlayerGrowthPoint;
	[SerializeField]
	private UILabel firstPlayerLevel;
	[SerializeField]
	private UILabel firstPlayerAttack;
	[SerializeField]
	private UILabel firstPlayerDiffence;
	[SerializeField]
	private UILabel firstPlayerHP;
	[SerializeField]
	private UILabel firstPlayerAttackCastle;
	[SerializeField]
	private UILabel firstPlayerMove;
	[SerializeField]
	private UILabel firstPlayerSpecialSkill;
	[SerializeField]
	private UIButton firstPlayerButton;
	[SerializeField]
	private UIWidget[] secondLaterWidget;
	[SerializeField]
	private UILabel[] secondLaterName;
	[SerializeField]
	private UILabel[] secondLaterPoint;
	[SerializeField]
	private UIButton[] secondLaterButton;
	[SerializeField]
	private UIWidget myselfWidget;
	[SerializeField]
	private UILabel myRanking;
	[SerializeField]
	private UILabel myGrowthPoint;
	[SerializeField]
	private UIButton backButton;
	[SerializeField]
	private UISprite characterNameBgSprite;
	/// <summary>
	/// Indexed by prefecture region id minus one in UpdateLabel, so region ids must run from 1 up
	/// to the array length.
	/// </summary>
	[SerializeField]
	private Color32[] characterNameBgColor;
	[SerializeField]
	private ExpBarController expBar;
	[SerializeField]
	private UIButton showCharacterButton;
	[SerializeField]
	private UIWidget titleViewWidget;
	[SerializeField]
	private UIWidget nameContentsWidget;
	[SerializeField]
	private UIWidget detailContentsWidget;
	[SerializeField]
	private UIWidget fotterContentsWidget;

	[SerializeField]
	private UILabel rankingAttackOmikiParameterLabel;
	[SerializeField]
	private UILabel rankingDefenseOmikiParameterLabel;
	[SerializeField]
	private UILabel rankingHPOmikiParameterLabel;
	[SerializeField]
	private UILabel rankingCastleAttackOmikiParameterLabel;
	[SerializeField]
	private UILabel rankingMoveOmikiParameterLabel;

	/// <summary>
	/// One widget per detail page. The last entry can only be reached in PictureBook mode, where it
	/// holds the ranking page.
	/// </summary>
	[SerializeField]
	private List<UIWidget> detailStatusWidgetList = new List<UIWidget>();

	[SerializeField]
	private UIToggle characterLockOnOffToggle;
	[SerializeField]
	private UIWidget characterLockOnOffMessageWidget;
	[SerializeField]
	private UILabel characterLockOnOffMessageLabel;
	/// <summary>
	/// Counts OnClickCharacterLockButton calls; the first call only increments it and sends no lock
	/// request.
	/// </summary>
	private int toggleCounter = 0;

	public MenuSceneGUIController guiController;

	private UserCharacterModel _characterModel;
	/// <summary>
	/// Replaced as a whole by the array passed to the CharacterRankingModel.Show callback. Index 0
	/// fills the top-player labels and the first ranking button.
	/// </summary>
	private CharacterRankingModel[] rankingModel = new CharacterRankingModel[4];	// 個人＋1〜３位

	/// <summary>
	/// Wraps instead of clamping: with five page widgets outside PictureBook, maxDetailWidgetPage
	/// is 4, so -1 becomes 3 and 4 becomes 0. Every assignment activates the resulting page.
	/// </summary>
	private int showDetailWidgetNum {
		set {
			_showDetailWidgetNum = value;
			if (_showDetailWidgetNum <= -1) {
				_showDetailWidgetNum = maxDetailWidgetPage-1;
			} else if (_showDetailWidgetNum >= maxDetailWidgetPage) {
				_showDetailWidgetNum = 0;
			}
			UpdateDetailWidget();
		}
		get { return _showDetailWidgetNum; }
	}
	private int _showDetailWidgetNum;

	/// <summary>
	/// Outside PictureBook the last page in the list is left out of the cycle, so swiping never
	/// reaches the ranking page.
	/// </summary>
	private int maxDetailWidgetPage {
		get {
			if (showMode == ShowMode.PictureBook) {
				return detailStatusWidgetList.Count;
			} else {
				return detailStatusWidgetList.Count-1;
			}
		}
	}

	/// <summary>
	/// Assigning a model redraws the whole view through UpdateVisual, even when the same model is
	/// assigned again.
	/// </summary>
	public UserCharacterModel characterModel {
		get { return _characterModel; }
		set {
			_characterModel = value;
			UpdateVisual();
		}
	}

	/// <summary>
	/// Entry point for a caller that opens this view. UI hooks are registered first so that
	/// multiplayer navigation guards are active before any content loads.
	/// </summary>
	public void Initialize(UserCharacterModel characterModel, ShowMode showMode = ShowMode.Default)
	{
		SetUIDelegate();
		// Must come before the model assignment: UpdateLabel, UpdateWidget and the default page
		// all branch on showMode.
		this.showMode = showMode;
		this.characterModel = characterModel;

		if (this.showMode == ShowMode.PictureBook) {
			StartCoroutine(RankingDataLoadRoutine());
		}

		if (this.showMode == ShowMode.UnitGet) {
			showCharacterButton.gameObject.SetActive(false);
		}

		// Adjusts depth for every BoxCollider below this view, skipping any collider whose
		// GameObject has the same name as the view root.
		foreach (var mesh in Util.GetAllComponents<BoxCollider>(gameObject)) {
			if(mesh.gameObject.name.Equals(gameObject.name)){
				continue;
			}
			AdjustColliderDepth(mesh);
		}

		if (characterLockOnOffToggle != null) {
			// The lock toggle is shown only for the current user's own characters and never in the
			// picture book; otherwise it starts from the model's locked value.
			if (showMode == ShowMode.PictureBook || SingletonMonoBehaviour<GameController>.Instance.user.id != characterModel.user_id) {
				characterLockOnOffToggle.gameObject.SetActive(false);
			} else {
				characterLockOnOffToggle.value = characterModel.locked; // ロック状態で初期化
			}
			characterLockOnOffMessageWidget.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Order matters only in that each step reads characterModel; all steps except
	/// UpdateDetailWidget return early or skip work on a null model.
	/// </summary>
	private void UpdateVisual()
	{
		UpdateLabel();
		UpdateWidget();
		UpdateIcon();
		UpdateDetailWidget();
	}

	private void UpdateLabel()
	{
		if(characterModel == null){
			return;
		}

		// The picture book shows the master level cap, while owned units show totalMaxLevel, which
		// can differ from level_max.
		if (showMode == ShowMode.PictureBook) {
			levelLabel.text = characterModel.level+"/"+characterModel.mstCharacter.level_max;
		} else {
			levelLabel.text = characterModel.level+"/"+characterModel.totalMaxLevel;
		}
		costLabel.text = characterModel.mstCharacter.cost.ToString();
		nameLabel.text = characterModel.mstCharacter.name;
		commentTextLabel.text = characterModel.mstCharacter.description;
		belongLabel.text = characterModel.mstCharacter.mstPrefecture.name;
		typeLabel.text = characterModel.mstCharacter.mstCharacterType.name;
		subTypeLabel.text = characterModel.mstCharacter.mstCharacterSubtype.name;
		furiganaLabel.text = characterModel.mstCharacter.furigana;

		var lskill = characterModel.mstCharacter.mstCharacterLeaderSkill;
		if (lskill != null) {
			leaderSkillNameLabel.text = lskill.name;
			leaderSkillDescriptionLabel.text = lskill.description;
		}

		var ccell = characterModel.mstCharacter.mstCharacterComboSkill;
		if (ccell != null) {
			comboSkillNameLabel.text = ccell.name;
			comboSkillDescriptionLabel.text = ccell.description;
		}

		var scell = characterModel.mstCharacter.mstCharacterSpecialSkill;
		if (scell != null) {
			specialSkillNameLabel.text = scell.name;
			// The description text depends on the unit's current special-skill level, while the
			// max level comes from the master record looked up by id.
			specialSkillDescriptionLabel.text = MstCharacterSpecialSkill.GetSpecialSkillDescription(scell.id, characterModel.special_skill_level);
			specialSkillLevelLabel.text = characterModel.special_skill_level.ToString();
			specialSkillMaxLevelLabel.text = MstCharacterSpecialSkill.FindByID(scell.id).level_max.ToString();

			// A temporary Character is built only to load the range image; the texture is set when
			// that coroutine's callback runs.
			Character character = new Character(characterModel.mstCharacter);
			StartCoroutine(character.LoadSpecialSkillRangeMenu(scell.effect_range_image_id, (specialSkillIcon) => {
				skillRangeTexture.mainTexture = specialSkillIcon;
			}));

			StartCoroutine(CreateSpecialSkillRoutine());
		} else {
			// Without a special skill, the emit-guide icons and the turn-wait widget are hidden
			// instead of being left with stale content.
			foreach (UISprite sprite in skillEmitGuideIcons) {
				sprite.gameObject.SetActive(false);
			}
			TurnWaitWidget.gameObject.SetActive(false);
		}

		// In PictureBook mode this value can later be replaced by the user's ranking score in
		// SetTrainingRankingData.
		trainingPointLabel.text = GetTrainingPoint().ToString();

		var prefecture = MstPrefectureRegion.FindRegion(characterModel.mstCharacter.mstPrefecture);
		// Example: a prefecture whose region has id 3 takes characterNameBgColor[2].
		characterNameBgSprite.color = characterNameBgColor[prefecture.id - 1];
	}

	/// <summary>
	/// Loads the special-skill prefab, instantiates it to read its SpecialSkillSetting, shows the
	/// emit-guide icons and turn count, and then destroys the instance. It returns early when a
	/// setting is already stored or a load is under way.
	/// </summary>
	IEnumerator CreateSpecialSkillRoutine()
	{
		if (specialSkillSetting != null) {
			ShowSkillEmitGuideIconsTurnWait(specialSkillSetting);
			yield break;
		}
		if (loading) {
			yield break;
		}
		loading = true;

		var unit = new Unit(new Character(characterModel));
		var mstTurnSkill = MstCharacterSpecialSkill.FindByID(unit.turnSkillID);
		if (mstTurnSkill != null) {
			LoadSpecialSkill(mstTurnSkill);
		} else if (unit.turnSkillID != 0) {
			Debug.LogError("special skill prefab not found.");
		}

		// Waits frame by frame for the asset callback. If the asset is missing, LoadSpecialSkill
		// destroys this GameObject, which also stops this coroutine.
		while (mstTurnSkill != null && turnSkillObject == null) {
			yield return 0;
		}
		if (mstTurnSkill != null) {
			// The prefab is instantiated with no unit object, only to read its settings. The
			// callback shows the icons, keeps the setting and destroys the clone.
			yield return StartCoroutine(InstantiateSpecialSkill(turnSkillObject, mstTurnSkill, unit.turnSkillLevel, null, (specialSkill) => {
				ShowSkillEmitGuideIconsTurnWait(specialSkill);
				this.specialSkillSetting = specialSkill;
				Destroy(specialSkill.gameObject);
			}));
		}
	}

	// スキル発動ガイドアイコンとターン数を表示する
	private void ShowSkillEmitGuideIconsTurnWait(SpecialSkillSetting specialSkill)
	{
		SpecialSkillSetting instanceSpecialSkill = specialSkill;
		string iconName = string.Empty;
		if (instanceSpecialSkill != null) {
			// Shot-type skills use both icons: the first shows whether the firing angle follows
			// the unit or is fixed, and the second shows whether the unit moves after firing.
			if (instanceSpecialSkill.isOnShotType || instanceSpecialSkill.isOnMoveAfterShotType) {
				foreach (UISprite sprite in skillEmitGuideIcons) {
					sprite.gameObject.SetActive(true);
				}

				if (instanceSpecialSkill.IsOwnerAngleSkill()) {
					iconName = SKILL_EMIT_GUIDE_ICON_NAME + "AreaAngleFluctuate";
				} else {
					iconName = SKILL_EMIT_GUIDE_ICON_NAME + "AreaAngleFixed";
				}
				skillEmitGuideIcons[0].spriteName = iconName;

				if (instanceSpecialSkill.isOnShotType) {
					iconName = SKILL_EMIT_GUIDE_ICON_NAME + "NotMoveAfterSkillEmit";
				} else {
					iconName = SKILL_EMIT_GUIDE_ICON_NAME + "MoveAfterSkillEmit";
				}
				skillEmitGuideIcons[1].spriteName = iconName;
			} else {
				// Every other trigger type uses only the first icon. Its sprite is picked by
				// gimmick placement, tap, or touch; for touch it is further split by first hit,
				// hits on own units and hits on opposing units.
				skillEmitGuideIcons[0].gameObject.SetActive(true);
				skillEmitGuideIcons[1].gameObject.SetActive(false);

				if (instanceSpecialSkill.isOnMoveGimmickPutType) {
					iconName = SKILL_EMIT_GUIDE_ICON_NAME + "MoveAfterSkillEmit";
				} else if (instanceSpecialSkill.isOnTapType) {
					iconName = SKILL_EMIT_GUIDE_ICON_NAME + "SkillEmitByTap";
				} else if (instanceSpecialSkill.isOnTouchType) {
					if (instanceSpecialSkill.IsFirstHit_Touch()) {
						iconName = SKILL_EMIT_GUIDE_ICON_NAME + "StopAfterFirstTouch";
					} else if (instanceSpecialSkill.CanHitOwnUnitSkill()) {
						iconName = SKILL_EMIT_GUIDE_ICON_NAME + "EmitToOwnUnits";
					} else if (instanceSpecialSkill.CanHitAntiUnitSkill()) {
						iconName = SKILL_EMIT_GUIDE_ICON_NAME + "EmitToAntiUnits";
					}
				}
				skillEmitGuideIcons[0].spriteName = iconName;
			}

			// Shown only when a setting is passed in; with a null argument neither the icons nor
			// the label are touched.
			TurnWaitLabel.text = instanceSpecialSkill.chargeTurn.ToString();
		}
	}

	/// <summary>
	/// Requests the prefab path built from specialSkillFormat through the asset-bundle manager; the
	/// result arrives later through the callback.
	/// </summary>
	void LoadSpecialSkill(MstCharacterSpecialSkill mstSkill)
	{
		var path = string.Format(specialSkillFormat, mstSkill.id);
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, (go) => {
			if (go == null) {
				Debug.LogError("UnitFactory : assetNotfoud : " + path);
				// A missing asset destroys this whole view. turnSkillObject is still assigned
				// afterwards, in this case with null.
				Destroy(gameObject);
			}
			turnSkillObject = go;
		});
	}

	/// <summary>
	/// Clones the skill asset and waits until its parts finish loading through LoadingSkillParts,
	/// which hands the SpecialSkillSetting to onLoaded.
	/// </summary>
	IEnumerator InstantiateSpecialSkill(GameObject skillAsset, MstCharacterSpecialSkill mstSkill, int level, GameObject unit, System.Action<SpecialSkillSetting> onLoaded)
	{
		var go = (GameObject) Instantiate(skillAsset);
		// Matches the name Unity gives a clone by default, built from the asset name.
		go.name = skillAsset.name + "(Clone)";
		var skill = go.GetComponent<SpecialSkillSetting>();

		yield return StartCoroutine(skill.LoadingSkillParts(mstSkill, unit, (int) level, (result) => {
			onLoaded(result);
		}));

		// Yields one more frame after loading finishes before the coroutine ends.
		yield return 0;
	}

	/// <summary>
	/// Starts two independent loads, one for the full illustration and one for the thumbnail; each
	/// sprite is applied in its own callback and resized to its native pixel size.
	/// </summary>
	void UpdateIcon()
	{
		if(characterModel == null){
			return;
		}

		StartCoroutine(characterModel.mstCharacter.LoadFullIcon((fullIcon) => {
			fullIconTexture.sprite2D = fullIcon;
			fullIconTexture.MakePixelPerfect();
			fullIconTexture_Center.sprite2D = fullIcon;
			fullIconTexture_Center.MakePixelPerfect();
			// The centered copy stays hidden until ViewChangeShowCharacter switches to the
			// full-character state.
			fullIconTexture_Center.gameObject.SetActive(false);
		}));

		StartCoroutine(characterModel.mstCharacter.LoadUnitThumbnail((sprite) => {
			unitThumbnailSprite.sprite2D = sprite;
			unitThumbnailSprite.MakePixelPerfect();
		}));
	}

	/// <summary>
	/// The exp bar and back-button handling run before the null-model check, so expBar.Initialize
	/// can receive a null model.
	/// </summary>
	void UpdateWidget()
	{
		// 経験値ゲージの更新
		if (showMode != ShowMode.PictureBook) {
			expBar.Initialize(characterModel);
		} else {
			expBar.transform.gameObject.SetActive(false);
		}

		// 獲得時は選択画面には戻れない
		if (showMode == ShowMode.UnitGet) {
			backButton.gameObject.SetActive(false);
		}

		if(characterModel == null){
			return;
		}

		// The evolution mark needs evolution data, a mode other than PictureBook, and a level at
		// or above level_max; for example, level 60 with level_max 60 shows it.
		if (characterModel.mstCharacter.mstCharacterEvolution != null
			&& showMode != ShowMode.PictureBook
			&& characterModel.level >= characterModel.mstCharacter.level_max) {
			evolutionOKIconSprite.gameObject.SetActive(true);
		} else {
			evolutionOKIconSprite.gameObject.SetActive(false);
		}

		// RarityGauge is expected on the same GameObject, unlike the subtype icon and status bar
		// below, which are optional.
		var gauge = gameObject.GetComponent<RarityGauge>();
		gauge.gaugeValue = characterModel.mstCharacter.mstCharacterRare.star;

		//属性アイコン(詳細)
		detailTypeIcon.mstCharacterType = characterModel.mstCharacter.mstCharacterType;

		//属性アイコン(キャラクター名の横)
		characterNameTypeIcon.mstCharacterType = characterModel.mstCharacter.mstCharacterType;

		// サブタイプアイコン
		SubTypeIcon subTypeIcon = gameObject.GetComponent<SubTypeIcon>();
		if (subTypeIcon != null) {
			subTypeIcon.mstCharacterSubtype = characterModel.mstCharacter.mstCharacterSubtype;
		}

		// ステータス情報の更新
		var statusBarController = GetComponent<CharacterStatusBarController>();
		if (statusBarController != null) {
			statusBarController.characterModel = characterModel;
		}
	}

	/// <summary>
	/// Hides every page and then shows the current one; showDetailWidgetNum must already be inside
	/// the list bounds.
	/// </summary>
	private void UpdateDetailWidget()
	{
		foreach (UIWidget widget in detailStatusWidgetList) {
			widget.gameObject.SetActive(false);
		}
		detailStatusWidgetList[showDetailWidgetNum].gameObject.SetActive(true);
	}

	/// <summary>
	/// Requests the ranking for this master character. When the data arrives, the callback fills
	/// the ranking labels and jumps to the picture-book page.
	/// </summary>
	IEnumerator RankingDataLoadRoutine()
	{
		CharacterRankingModel.Show(characterModel.mstCharacter.id, models => {
			rankingModel = models;
			SetTrainingRankingData();
			// Assigning through the property wraps the index and activates the ranking page.
			showDetailWidgetNum = PICTURE_BOOK_DEFAULT_WIDGET;
		}, null);

		yield return null;
	}

	/// <summary>
	/// Expects rankingModel[0] to be the top entry, with user_character filled in, and the
	/// secondLater arrays to be at least as long as secondLaterName.
	/// </summary>
	private void SetTrainingRankingData()
	{
		firstPlayerName.text = rankingModel[0].name;
		firstPlayerGrowthPoint.text = rankingModel[0].score.ToString();
		firstPlayerLevel.text = rankingModel[0].user_character.level.ToString();
		ShowRankingParameter_Attack();
		ShowRankingParameter_Defense();
		ShowRankingParameter_HP();
		ShowRankingParameter_CastleAttack();
		ShowRankingParameter_Move();
		firstPlayerSpecialSkill.text = rankingModel[0].user_character.special_skill_level.ToString();

		// All lower-rank rows are hidden and emptied first, so rows with no data stay blank.
		for (int i=0; i < secondLaterName.Length; i++) {
			secondLaterWidget[i].gameObject.SetActive(false);
			secondLaterName[i].text = string.Empty;
			secondLaterPoint[i].text = string.Empty;
		}

		myselfWidget.gameObject.SetActive(false);
		// With four entries, i takes 1 and 2. Entry 2 fills the own-score row when its user_id
		// matches this character's owner; otherwise entries 1 and 2 fill lower-rank rows 0 and 1.
		for (int i=1; i < rankingModel.Length-1; i++) {
			if (i == rankingModel.Length - 2 && rankingModel[i].user_id == characterModel.user_id) {
				myselfWidget.gameObject.SetActive(true);
				myRanking.text = rankingModel[i].rank.ToString();
				myGrowthPoint.text = rankingModel[i].score.ToString();
				trainingPointLabel.text = rankingModel[i].score.ToString();
			} else if (i <= 2) {	// １位〜３位
				secondLaterWidget[i-1].gameObject.SetActive(true);
				secondLaterName[i-1].text = rankingModel[i].name;
				secondLaterPoint[i-1].text = rankingModel[i].score.ToString();
			}
		}
	}

	/// <summary>
	/// Example: attack 500 with attack_plus 20 gives "500" plus a separately colored "+20", either
	/// in the extra label or appended to the same label. A zero bonus hides the extra label or adds
	/// nothing.
	/// </summary>
	private void ShowRankingParameter_Attack() {
		if (rankingAttackOmikiParameterLabel != null) {
			// キャラクターステータスのパラメータ表示とお神酒のパラメータ表示が別れている場合
			firstPlayerAttack.text = rankingModel[0].user_character.attack.ToString();
			if (rankingModel[0].user_character.attack_plus > 0) {
				rankingAttackOmikiParameterLabel.text = plusColor+"+"+rankingModel[0].user_character.attack_plus.ToString()+plusColorEnd;
			} else {
				rankingAttackOmikiParameterLabel.gameObject.SetActive(false);
			}
		} else {
			// キャラクターステータスのパラメータにお神酒の効果も含む場合
			string text = rankingModel[0].user_character.attack.ToString();
			if (rankingModel[0].user_character.attack_plus > 0) {
				text += plusColor+"+"+rankingModel[0].user_character.attack_plus.ToString()+plusColorEnd;
			}
			firstPlayerAttack.text = text;
		}
	}

	/// <summary>
	/// Same layout choice as the attack version, applied to defense and defense_plus.
	/// </summary>
	private void ShowRankingParameter_Defense() {
		if (rankingDefenseOmikiParameterLabel != null) {
			firstPlayerDiffence.text = rankingModel[0].user_character.defense.ToString();
			if (rankingModel[0].user_character.defense_plus > 0) {
				rankingDefenseOmikiParameterLabel.text = plusColor+"+"+rankingModel[0].user_character.defense_plus.ToString()+plusColorEnd;
			} else {
				rankingDefenseOmikiParameterLabel.gameObject.SetActive(false);
			}
		} else {
			string text = rankingModel[0].user_character.defense.ToString();
			if (rankingModel[0].user_character.defense_plus > 0) {
				text += plusColor+"+"+rankingModel[0].user_character.defense_plus.ToString()+plusColorEnd;
			}
			firstPlayerDiffence.text = text;
		}
	}

	/// <summary>
	/// Same layout choice as the attack version, applied to hp and hp_plus.
	/// </summary>
	private void ShowRankingParameter_HP() {
		if (rankingHPOmikiParameterLabel != null) {
			firstPlayerHP.text = rankingModel[0].user_character.hp.ToString();
			if (rankingModel[0].user_character.hp_plus > 0) {
				rankingHPOmikiParameterLabel.text = plusColor+"+"+rankingModel[0].user_character.hp_plus.ToString()+plusColorEnd;
			} else {
				rankingHPOmikiParameterLabel.gameObject.SetActive(false);
			}
		} else {
			string text = rankingModel[0].user_character.hp.ToString();
			if (rankingModel[0].user_character.hp_plus > 0) {
				text += plusColor+"+"+rankingModel[0].user_character.hp_plus.ToString()+plusColorEnd;
			}
			firstPlayerHP.text = text;
		}
	}

	/// <summary>
	/// Same layout choice as the attack version, applied to castle_attack and castle_attack_plus.
	/// </summary>
	private void ShowRankingParameter_CastleAttack() {
		if (rankingCastleAttackOmikiParameterLabel != null) {
			firstPlayerAttackCastle.text = rankingModel[0].user_character.castle_attack.ToString();
			if (rankingModel[0].user_character.castle_attack_plus > 0) {
				rankingCastleAttackOmikiParameterLabel.text = plusColor+"+"+rankingModel[0].user_character.castle_attack_plus.ToString()+plusColorEnd;
			} else {
				rankingCastleAttackOmikiParameterLabel.gameObject.SetActive(false);
			}
		} else {
			string text = rankingModel[0].user_character.castle_attack.ToString();
			if (rankingModel[0].user_character.castle_attack_plus > 0) {
				text += plusColor+"+"+rankingModel[0].user_character.castle_attack_plus.ToString()+plusColorEnd;
			}
			firstPlayerAttackCastle.text = text;
		}
	}

	/// <summary>
	/// Same layout choice as the attack version, applied to move and move_plus.
	/// </summary>
	private void ShowRankingParameter_Move() {
		if (rankingMoveOmikiParameterLabel != null) {
			firstPlayerMove.text = rankingModel[0].user_character.move.ToString();
			if (rankingModel[0].user_character.move_plus > 0) {
				rankingMoveOmikiParameterLabel.text = plusColor+"+"+rankingModel[0].user_character.move_plus.ToString()+plusColorEnd;
			} else {
				rankingMoveOmikiParameterLabel.gameObject.SetActive(false);
			}
		} else {
			string text = rankingModel[0].user_character.move.ToString();
			if (rankingModel[0].user_character.move_plus > 0) {
				text += plusColor+"+"+rankingModel[0].user_character.move_plus.ToString()+plusColorEnd;
			}
			firstPlayerMove.text = text;
		}
	}

	/// <summary>
	/// Scales each total stat by its percentage rate from the first constants row, adds the results
	/// and rounds up. Example: hp 1000, attack 200, castle attack 50, defense 150 and move 3, all
	/// at rate 10, give 1100+220+55+165+3.3 = 1543.3, which becomes 1544.
	/// </summary>
	private int GetTrainingPoint()
	{
		MstConstant constant = Mst.Instance.mstConstants[0];

		float hp = characterModel.totalHp * (1 + constant.ranking_character_hp_rate/100f);
		float attack = characterModel.totalAttack * (1 + constant.ranking_character_attack_rate/100f);
		float castleAttack = characterModel.totalCastleAttack * (1 + constant.ranking_character_castle_attack_rate/100f);
		float defense = characterModel.totalDefense * (1 + constant.ranking_character_defense_rate/100f);
		float move = characterModel.totalMove * (1 + constant.ranking_character_move_rate/100f);

		float sum = hp + attack + castleAttack + defense + move;
		return Mathf.CeilToInt(sum);
	}

	/// <summary>
	/// In unit-get mode a background tap closes the view through onBackView; otherwise it only
	/// returns from the full-character state to the normal layout.
	/// </summary>
	public void OnClickBackGroundButton()
	{
		if (showMode == ShowMode.UnitGet && this.onBackView != null) {
			this.onBackView();
		} else {
			switch (viewState) {
				case ViewState.Default:
					break;
				case ViewState.ShowCharacter:
					ViewChangeDefault();
					break;
			}
		}
	}

	/// <summary>
	/// Only the normal state reacts; a press while the character is already shown full-size is
	/// ignored.
	/// </summary>
	public void OnClickShowCharacterButton()
	{
		switch (viewState) {
			case ViewState.Default:
				ViewChangeShowCharacter();
				break;
		}
	}

	/// <summary>
	/// The three ranking buttons open the profile of entry 0, 1 or 2 of rankingModel.
	/// </summary>
	public void OnClickRankingFirstUserButton()
	{
		StartCoroutine(CallUserAPI(rankingModel[0]));
	}

	public void OnClickRankingSecondUserButton()
	{
		StartCoroutine(CallUserAPI(rankingModel[1]));
	}

	public void OnClickRankingThirdUserButton()
	{
		StartCoroutine(CallUserAPI(rankingModel[2]));
	}

	/// <summary>
	/// Fetches the ranked player's profile while holding an operation lock, then opens the profile
	/// view with a mode chosen from ownership and friend state.
	/// </summary>
	IEnumerator CallUserAPI(CharacterRankingModel characterRankingModel)
	{
		UserLeaderModel user = null;
		var done = false;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
		UserLeaderModel.Show(characterRankingModel.code, (data) => {
			user = data;
			done = true;
		}, http => {
			// A 409 response ends the wait with no user, so the lock is released and no view
			// opens. Any other failure returns true and leaves done unset.
			if (http != null && http.response.StatusCode == 409) {
				done = true;
				return false;
			}
			return true;
		});
		// Polls once per frame because the request reports back only through its callbacks.
		while (!done) {
			yield return 0;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

		if (user != null) {
			// Example: if the ranked entry has the same user_id as this character's owner, the
			// profile opens in User mode before any friend checks are made.
			var action = new System.Action<ViewController>(vc => {
				var view = vc as UserProfileView;
				view.user = user;
				view.leaderCharacter = user.leader_character;
				if (characterModel.user_id == characterRankingModel.user_id) {
					view.viewMode = UserProfileView.ViewMode.User;
				} else if (FriendUtil.isFriend(user.id)) {
					view.viewMode = UserProfileView.ViewMode.FriendRemove;
				} else if (FriendUtil.isFriendRequesting(user.id)) {
					view.viewMode = UserProfileView.ViewMode.FriendRequesting;
				} else {
					view.viewMode = UserProfileView.ViewMode.FriendRequest;
				}
				view.isBackable = true;
			});
			// The transition target must be set before ChangeView, which runs the action on the
			// new view and destroys the old one.
			guiController.onTransitionView = guiController.ShowPlayerProfileView;
			guiController.ChangeView(action, vc => Destroy(vc.gameObject));
		}
	}

	private enum ViewState
	{
		Default,
		ShowCharacter,
	}

	/// <summary>
	/// Restores every panel and shows the framed illustration instead of the centered one.
	/// </summary>
	private void ViewChangeDefault()
	{
		viewState = ViewState.Default;
		showCharacterButton.gameObject.SetActive(true);
		titleViewWidget.gameObject.SetActive(true);
		nameContentsWidget.gameObject.SetActive(true);
		detailContentsWidget.gameObject.SetActive(true);
		fotterContentsWidget.gameObject.SetActive(true);
		fullIconTexture.gameObject.SetActive(true);
		fullIconTexture_Center.gameObject.SetActive(false);

	}

	/// <summary>
	/// Hides all panels and the framed illustration, leaving only the centered full-size image.
	/// </summary>
	private void ViewChangeShowCharacter()
	{
		viewState = ViewState.ShowCharacter;
		showCharacterButton.gameObject.SetActive(false);
		titleViewWidget.gameObject.SetActive(false);
		nameContentsWidget.gameObject.SetActive(false);
		detailContentsWidget.gameObject.SetActive(false);
		fotterContentsWidget.gameObject.SetActive(false);
		fullIconTexture.gameObject.SetActive(false);
		fullIconTexture_Center.gameObject.SetActive(true);
	}

	/// <summary>
	/// Swipes step through the detail pages in the same way as the arrow buttons, with wraparound.
	/// </summary>
	public void OnSwipe(SwipeGesture gesture)
	{
		//タッチされたのがShowCharacterButtonと同じなので処理を抜ける
		if (gesture.Selection.name.Equals(showCharacterButton.name)) {
			return;
		}

		//左か右かを調べて正しい関数を呼び出す
		switch (gesture.Direction) {
			case FingerGestures.SwipeDirection.Left:
				// A left swipe goes to the next page and a right swipe to the previous one.
				showDetailWidgetNum++;
				break;
			case FingerGestures.SwipeDirection.Right:
				showDetailWidgetNum--;
				break;
		}
	}

	/// <summary>
	/// The arrow buttons also go through the wrapping property, so the last page leads back to the
	/// first.
	/// </summary>
	public void OnClickRightArrowButton()
	{
		showDetailWidgetNum++;
	}

	public void OnClickLeftArrowButton()
	{
		showDetailWidgetNum--;
	}

	/// <summary>
	/// Sets backButtonClick first so that OnChangeView allows the navigation. If the room was
	/// already destroyed, the user must confirm a dialog before the view closes.
	/// </summary>
	public void OnClickBackButton()
	{
		backButtonClick = true;
		if (alreadyDestroyedRoom) {
			ShowDestroyedRoomConfirmDialog();
		} else {
			ClearUIDelegate();
			if (onBackView != null) {
				onBackView();
			}
		}
	}

	/// <summary>
	/// Hides any earlier message, then shows the lock or unlock text that matches the toggle's new
	/// value and sends the request.
	/// </summary>
	public void OnClickCharacterLockButton()
	{
		characterLockOnOffMessageWidget.gameObject.SetActive(false);

		if (characterLockOnOffToggle != null && toggleCounter > 0) {
			characterLockOnOffMessageWidget.gameObject.SetActive(true);
			if (characterLockOnOffToggle.value) {
				characterLockOnOffMessageLabel.text = Localization.Format(LocalizationKey.CharacterLock);
			} else {
				characterLockOnOffMessageLabel.text = Localization.Format(LocalizationKey.CharacterUnLock);
			}
			StartCoroutine(CallLockCharacterAPI(characterLockOnOffToggle.value));
		}
		toggleCounter++;
	}

	/// <summary>
	/// Sends the lock state for this character under an operation lock. On success the model takes
	/// the server's locked value; on error it keeps its old value.
	/// </summary>
	IEnumerator CallLockCharacterAPI(bool locked)
	{
		var isFinished = false;

		// オペレーションロック
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		UserCharacterModel.LockCharacter(characterModel.id, locked, character => {
			characterModel.locked = character.locked;
			isFinished = true;
		}, http => {
			isFinished = true;
		});
		while(!isFinished) {
			yield return 0;
		}

		// オペレーションロック解除
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
	}

	/// <summary>
	/// Opens the training ranking view for this master character; it does nothing when no
	/// guiController is set.
	/// </summary>
	public void OnClickMoreButton()
	{
		if (this.guiController == null)	return;
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1, true);

		var action = new System.Action<ViewController>(vc => {
			var view = vc as TrainingRankingView;
			view.Initialize(characterModel.mstCharacter.id);
		});

		guiController.onTransitionView = guiController.ShowTrainingRankingView;
		guiController.ChangeView(action, vc => Destroy(vc.gameObject));
	}

	/// <summary>
	/// Starts as ViewState.Default, the normal layout with all panels shown.
	/// </summary>
	ViewState viewState;

	#region Multiplay

	/// <summary>
	/// Flags read by OnChangeView and by the public Is... queries: backButtonClick and toOtherMenu
	/// let a view change through, alreadyDestroyedRoom reroutes the back button, and
	/// beginWaitingMatching records that matching started.
	/// </summary>
	private bool backButtonClick = false;
	private bool toOtherMenu = false;
	private bool alreadyDestroyedRoom = false;
	private bool beginWaitingMatching = false;

	public bool IsBackButtonClick()
	{
		return backButtonClick;
	}

	public bool IsAlreadyDestroyedRoom()
	{
		return alreadyDestroyedRoom;
	}

	public bool IsBeginWaitingMatching()
	{
		return beginWaitingMatching;
	}

	private ConfirmDialog exitRoomConfirmDialog = null;

	/// <summary>
	/// Registered as guiController.onChangeView. Returning true lets the change go ahead; returning
	/// false blocks it and asks whether to leave the room. OnLeaveRoomOwnByFooter then retries the
	/// change after leaving.
	/// </summary>
	private bool OnChangeView()
	{
		if (!SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom || backButtonClick || alreadyDestroyedRoom || toOtherMenu) {
			return true;
		}
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwnByFooter;
		LeaveRoom();
		return false;
	}

	/// <summary>
	/// On Yes the operation lock is taken and the room is left; on No the UI hooks are registered
	/// again. Either answer clears the stored dialog reference.
	/// </summary>
	private void LeaveRoom()
	{
		exitRoomConfirmDialog = ConfirmDialog.Generate(navigationController, Localization.Get(LocalizationKey.MultiPlayRoomExitConfirm), ConfirmDialog.ButtonStyle.YesNo);
		exitRoomConfirmDialog.onYes = (viewController) => {
			SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
			SingletonMonoBehaviour<MultiPlayController>.Instance.LeaveRoom();
			exitRoomConfirmDialog = null;
		};
		exitRoomConfirmDialog.onNo = (viewController) => {
			SetUIDelegate();
			exitRoomConfirmDialog = null;
		};
	}

	/// <summary>
	/// After the room owner has destroyed the room, the OK button unhooks the handlers and closes
	/// the view.
	/// </summary>
	private void ShowDestroyedRoomConfirmDialog()
	{
		ConfirmDialog confirmDialog = ConfirmDialog.Generate(navigationController, string.Empty, Localization.Format(LocalizationKey.MultiPlayMessageOwnerDestroyedRoom), ConfirmDialog.ButtonStyle.Ok);
		confirmDialog.onOk = (viewController) => {
			ClearUIDelegate();
			if (onBackView != null) {
				onBackView();
			}
		};
	}

	/// <summary>
	/// Called after this client leaves the room following a blocked view change. It releases the
	/// lock from LeaveRoom and replays the view change.
	/// </summary>
	private void OnLeaveRoomOwnByFooter()
	{
		// Unity's overloaded equality makes this true once the component has been destroyed, so
		// late callbacks are ignored.
		if (this == null) return;
		if (guiController == null) return;
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
		
		guiController.RetryChangeView();
		guiController.onChangeView = null;
	}
	
	/// <summary>
	/// Records whether the footer is heading to the other-menu state; if so, it waits for
	/// OnRootViewChanged to clear the flag.
	/// </summary>
	private void OnFooterButtonClicked(RootMenuState state)
	{
		if (guiController == null) return;
		
		toOtherMenu = (state == RootMenuState.OtherMenu);
		if (toOtherMenu) {
			guiController.onRootViewChanged = OnRootViewChanged;
		}
	}

	/// <summary>
	/// Once the root view changes, the flag is cleared and the hooks are registered again when the
	/// new state is the other menu.
	/// </summary>
	private void OnRootViewChanged(RootMenuState state)
	{
		if (guiController == null) return;
		
		toOtherMenu = false;
		
		if (state == RootMenuState.OtherMenu) {
			SetUIDelegate();
		}
	}

	/// <summary>
	/// Marks the room as gone and closes an open leave-room dialog, since it no longer applies.
	/// </summary>
	private void OnDestroyedRoom()
	{
		if (this == null) return;
		
		alreadyDestroyedRoom = true;
		
		if (exitRoomConfirmDialog != null) {
			guiController.OnDispAddDiamondView = null;
			exitRoomConfirmDialog.Remove();
			exitRoomConfirmDialog = null;
		}
	}

	/// <summary>
	/// When matchmaking starts, any pending leave dialog is removed and the view closes itself
	/// through onBackView.
	/// </summary>
	private void OnBeginWaitingMatching()
	{
		if (this == null) return;

		beginWaitingMatching = true;

		if (exitRoomConfirmDialog != null) {
			guiController.OnDispAddDiamondView = null;
			exitRoomConfirmDialog.Remove();
			exitRoomConfirmDialog = null;
		}

		// 対人戦待機に移行する場合は、このViewを強制的に閉じる
		ClearUIDelegate();
		if (onBackView != null) {
			onBackView();
		}
	}

	/// <summary>
	/// Does nothing outside a multiplayer room, so solo use installs no navigation guard.
	/// </summary>
	private void SetUIDelegate()
	{
		if (guiController == null) return;
		
		if (!SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom) {
			return;
		}
		
		guiController.onChangeView = OnChangeView;
		guiController.onClickFooterButton = OnFooterButtonClicked;
		// Removing before adding keeps one subscription even when SetUIDelegate runs several
		// times.
		SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom -= OnDestroyedRoom;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom += OnDestroyedRoom;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginWaitingMatching -= OnBeginWaitingMatching;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginWaitingMatching += OnBeginWaitingMatching;
	}
	
	/// <summary>
	/// Clears the guiController hooks and unsubscribes both room events. It must run before the
	/// view closes so that stale handlers are not called.
	/// </summary>
	private void ClearUIDelegate()
	{
		if (guiController == null) return;
		
		guiController.onChangeView = null;
		guiController.onClickFooterButton = null;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom -= OnDestroyedRoom;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginWaitingMatching -= OnBeginWaitingMatching;
	}

	#endregion 
}
