/*
 * Shows a unit's leader skill on a background coloured by side. When the unit belongs to the
 * player, it also shows the helper leader's skill and why that skill may not take effect. Setting
 * the unit property redraws everything, so Initialize stores side and myOwnFlag first. Initialize
 * also registers ViewPushCallBack with UINavigationController so that a Pop removes this view. The
 * callback is unregistered in DidDisappear, or by the callback itself once this object is
 * destroyed.
 */
using UnityEngine;

/// <summary>
/// リーダースキル詳細ビュー
/// </summary>
public class LeaderSkillDetailView : NavigationView
{
    /// <summary> リーダースキル名 </summary>
    [SerializeField] UILabel skillName;
    /// <summary> スキルの効果 </summary>
    [SerializeField] UILabel description;

    /// <summary> 自軍配色の背景 </summary>
    [SerializeField] UISprite playerBg;
    /// <summary> 敵軍配色の背景 </summary>
    [SerializeField] UISprite enemyBg;

    /// <summary> ヘルパー自軍キャラ </summary>
    [SerializeField] UIWidget helperPlayer;
    /// <summary> フレンドがいない時に表示する説明の包括base </summary>
    [SerializeField] UIWidget noneFriendContainer;
    /// <summary> 発動出来ない理由 </summary>
    [SerializeField] UILabel cannotLabel;
    /// <summary> ヘルパーのスキル名 </summary>
    [SerializeField] UILabel helperSkillName;
    /// <summary> ヘルパーのリーダースキル効果 </summary>
    [SerializeField] UILabel helperDescription;

    private Unit _unit;
    private bool myOwnFlag;
    private Battle.Side side;
    /// <summary>
    /// Every assignment redraws through UpdateVisual, even when the same unit is assigned again.
    /// </summary>
    public Unit unit
    {
        get { return _unit; }
        set
        {
            _unit = value;
            UpdateVisual();
        }
    }

    public void Initialize(Battle.Side side, Unit unit, bool myOwnFlag)
    {
        // Order matters here. The unit setter calls UpdateVisual, which reads side and myOwnFlag,
        // so both must be set before unit.
        this.myOwnFlag = myOwnFlag;
        this.side = side;
        this.unit = unit;
        UINavigationController.SetCallBack(ViewPushCallBack);
    }

    void ViewPushCallBack(UINavigationController.ActionType type, NavigationView view)
    {
        // Unity's overloaded == treats a destroyed object as null. A callback still registered
        // after destruction therefore unregisters itself instead of touching destroyed widgets.
        if (this == null)
        {
            UINavigationController.RemoveCallBack(ViewPushCallBack);
            return;
        }

        // The view argument is not checked, so a Pop of any view closes this one. Every other
        // action type is ignored.
        if (type != UINavigationController.ActionType.Pop)
        {
            return;
        }

        Remove();
    }

    public override void DidDisappear()
    {
        UINavigationController.RemoveCallBack(ViewPushCallBack);

        base.DidDisappear();
    }

    private void UpdateVisual()
    {
        // Only the Former side gets the player background; every other side gets the enemy
        // background.
        if (side == Battle.Side.Former)
        {
            playerBg.gameObject.SetActive(true);
            enemyBg.gameObject.SetActive(false);
        }
        else
        {
            playerBg.gameObject.SetActive(false);
            enemyBg.gameObject.SetActive(true);
        }

        // A null unit, or a character without a leader skill, shows the NotLeaderSkill text and
        // hides the description.
        if (unit != null && unit.character.mstLeaderSkill != null)
        {
            // 自分の部隊なのでリーダスキル情報を出す
            MstCharacterLeaderSkill mstLeaderSkill = unit.character.mstLeaderSkill;
            skillName.text = mstLeaderSkill.name;
            description.text = mstLeaderSkill.description;
            description.gameObject.SetActive(true);
        }
        else
        {
            skillName.text = Localization.Get(LocalizationKey.NotLeaderSkill);
            description.gameObject.SetActive(false);
        }

        // The helper block starts hidden on every redraw. Only HelperLeaderSkillVisual can turn it
        // back on, and only when myOwnFlag is true.
        helperPlayer.gameObject.SetActive(false);

        if (myOwnFlag)
        {
            // ヘルパーリーダーを使えるかどうかマルチかサバイバルかで表示の出し方が変わる
            HelperLeaderSkillVisual();
        }
    }

    void HelperLeaderSkillVisual()
    {
        Battle battle = SingletonMonoBehaviour<BattleController>.Instance.battle;

        if (battle == null)
        {
            return;
        }

        // VsCpu returns with the helper block still hidden, whatever the quest mode.
        if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu)
        {
            // VsCpu マルチ、サバイバルはヘルパーリーダースキル対象外のため表示上も制限する
            return;
        }

        //Helperモデルの取得
        HelperModel helperModel = battle.setting.ownSideHelper;

        if (helperModel == null)
        {
            return;
        }

        // このモデルがヘルパーモデルのリーダである場合リーダスキル名と説明がある
        if (helperModel.leader_character.mstCharacter.mstCharacterLeaderSkill == null)
        {
            // ヘルパー部隊にキャラクター未設定時は表示しない
            return;
        }

        // The helper section always shows the helper leader's skill name and description. Only the
        // reason text and the container's visibility differ between the two branches below.
        MstCharacterLeaderSkill helperLeaderSkill = helperModel.leader_character.mstCharacter.mstCharacterLeaderSkill;

        // リーダースキル発動条件のチェック
        if (battle.setting.questMode == QuestMode.Solo)
        {
            // 自分がマルチ、クエスト対戦(ストーリー）の場合はヘルパーやフレンドの状態によって表示を変える
            helperPlayer.gameObject.SetActive(true);

            // In Solo mode, the "cannot activate" container appears only when the helper is not a
            // friend. Its text is the no-friend message.
            if (helperModel.friend == true)
            {
                // ヘルパーがフレンドならノンフレンドビューは表示しない
                noneFriendContainer.gameObject.SetActive(false);
            }
            else {
                // ヘルパーがフレンドでない
                noneFriendContainer.gameObject.SetActive(true);
            }

            cannotLabel.text = Localization.Get(LocalizationKey.LeaderSkillNotMoveNoFriend);

            helperSkillName.text = helperLeaderSkill.name;
            helperDescription.text = helperLeaderSkill.description;
        }
        else if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsFriend || battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers)
        {
            // Against a friend or other players, the container is always shown with the versus
            // message. Any other mode and quest combination leaves the helper block hidden.
            helperPlayer.gameObject.SetActive(true);
            noneFriendContainer.gameObject.SetActive(true);

            // マルチ、サバイバルの場合は最初から発動出来ないので別の文言の表示
            cannotLabel.text = Localization.Get(LocalizationKey.LeaderSkillNotMoveVs);

            helperSkillName.text = helperLeaderSkill.name;
            helperDescription.text = helperLeaderSkill.description;
        }
    }
}
