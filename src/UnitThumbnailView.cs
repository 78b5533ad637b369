/*
 * Shows a unit's thumbnail loaded from an asset bundle, together with skill guide icons, and
 * drives show and hide triggers on its Animator. Show reuses the sprite when the same controller
 * returns with it loaded. Otherwise it clears the sprite and starts a load tagged with a new
 * request id. Hide advances that id, so a pending load finishes without showing anything. Guide
 * icons are refreshed on every Show from the unit's special skill.
 */
using UnityEngine;

public class UnitThumbnailView : FollowView
{
	/// <summary>
	/// The asset ID is zero-padded to six digits, so 1234 becomes Thumb001234.
	/// </summary>
	const string format = "UnitImages/Thumb/Thumb{0:000000}";
	private const string SKILL_EMIT_GUIDE_ICON_NAME = "SkillEmitGuideIcon_";

	[SerializeField]
	private UI2DSprite thumb;

	[SerializeField]
	private UISprite[] skillEmitGuideIcons;

	private UnitController currentUnitController;

	/// <summary>
	/// Raised by every new load and by every Hide. A load callback applies its result only if the
	/// id it captured still matches.
	/// </summary>
	private int thumbLoadRequestId;

	private bool isSpriteLoaded
	{
		get
		{
			return this.thumb.sprite2D != null;
		}
	}

    /// <summary>
    /// Starting with no sprite makes the first Show always take the load path.
    /// </summary>
    void Awake()
    {
        this.thumb.sprite2D = null;
    }

    [ContextMenu("Show")]
	public void Show (UnitController unitcController, Transform targetPosition)
	{
		// The same controller with a sprite already loaded only replays show, with no new load.
		if (currentUnitController == unitcController & isSpriteLoaded)
        {
			this.GetComponent<Animator>().ResetTrigger("hide");
            this.GetComponent<Animator>().SetTrigger("show");
		}
		else
		{
			var path = string.Format(format, unitcController.unit.assetID);
			this.GetComponent<Animator>().ResetTrigger("hide");
			// Drops the previous sprite, so after a load that Hide cancels it is not reused for this unit.
			this.thumb.sprite2D = null;
			var requestId = ++thumbLoadRequestId;
			AssetBundleManager.Instance.Load<Texture2D>(path, (texture) =>
			{
				if (requestId != thumbLoadRequestId) return;
				// The sprite covers the whole texture, with its pivot at the bottom-left and 120
				// pixels per unit, and is then sized pixel-perfect. The follow target and
				// activation are applied only once the load completes.
				var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 120f);
				this.thumb.sprite2D = sprite;
				this.thumb.MakePixelPerfect();
				target = targetPosition;
				this.gameObject.SetActive(true);
				this.GetComponent<Animator>().SetTrigger("show");
			});
		}

		// The controller is recorded before the load finishes, so a quick repeat Show for it still
		// reloads until the sprite is set.
		currentUnitController = unitcController;
		
		if (currentUnitController.isSkillStandby == false) {
			foreach (var icon in skillEmitGuideIcons) {
				icon.gameObject.SetActive(false);
			}
		} else {
			ShowSkillEmitGuideIcons();
		}
	}

	/// <summary>
	/// 選択しているユニットのスキルの発動条件に応じて
	/// ユニットに表示するスキル発動アイコンを切り替える
	/// </summary>
	private void ShowSkillEmitGuideIcons () {
		// Shot and move-after-shot skills light both icons, the first for angle and the second for
		// movement after the shot. Other skills light only the first icon, chosen by gimmick, tap
		// or touch type. Needs at least two icons, and a null skill hides them all.
		var skillSetting = currentUnitController.specialSkill;

		var spriteName = string.Empty;
		if (skillSetting != null) {
			if (skillSetting.isOnShotType == true || skillSetting.isOnMoveAfterShotType == true) {
				foreach (var icon in skillEmitGuideIcons) {
					icon.gameObject.SetActive(true);
				}

				if (skillSetting.IsOwnerAngleSkill() == true) {
					spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "AreaAngleFluctuate";
				} else {
					spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "AreaAngleFixed";
				}

				skillEmitGuideIcons[0].spriteName = spriteName;

				if (skillSetting.isOnShotType == true) {
					spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "NotMoveAfterSkillEmit";
				} else {
					spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "MoveAfterSkillEmit";
				}
				skillEmitGuideIcons[1].spriteName = spriteName;
			} else {
				skillEmitGuideIcons[0].gameObject.SetActive(true);
				skillEmitGuideIcons[1].gameObject.SetActive(false);

				if (skillSetting.isOnMoveGimmickPutType == true) {
					spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "MoveAfterSkillEmit";
				} else if (skillSetting.isOnTapType == true) {
					spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "SkillEmitByTap";
				} else if (skillSetting.isOnTouchType == true) {
					// A touch skill that matches none of these checks leaves the sprite name
					// empty.
					if (skillSetting.IsFirstHit_Touch() == true) {
						spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "StopAfterFirstTouch";
					} else if (skillSetting.CanHitOwnUnitSkill() == true) {
						spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "EmitToOwnUnits";
					} else if (skillSetting.CanHitAntiUnitSkill() == true) {
						spriteName = SKILL_EMIT_GUIDE_ICON_NAME + "EmitToAntiUnits";
					}
				}
				skillEmitGuideIcons[0].spriteName = spriteName;
			}
		} else {
			foreach (var icon in skillEmitGuideIcons) {
				icon.gameObject.SetActive(false);
			}
		}
	}

	public void Hide ()
	{
		// Advancing the id makes any load still in flight drop its result instead of showing.
		thumbLoadRequestId++;
		this.GetComponent<Animator>().SetTrigger("hide");
    }

    public override void DidDisappear()
    {
        if (this.DidDisappearDelegate != null)
        {
            this.DidDisappearDelegate(this);
        }
    }
}
