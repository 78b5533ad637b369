/*
 * Shows a unit cut-in in one of three layouts picked by PlayerKind; the contents array is matched
 * by index to the enum: Player 0, Enemy 1, Friend 2. Initialize sets the unit, activates only that
 * layout, hooks the animation end to DidDisappear and, in the multiplayer modes checked, replaces
 * the focus sprite with the current player's name. UpdateView starts a coroutine that waits for
 * the asset-bundle load, then assigns the sprite to the normal texture and the optional black one.
 * isLoaded reports when both are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class NewCutinViewContents
{
    public GameObject root;
    public AnimationEventCaller eventCaller;
    public UI2DSprite unitTexture;
    public UI2DSprite unitTextureBlack;

    public UILabel unitNameLabel;

    // MultiPlayerの時の、プレイヤー名の表示
    public UISprite focusPlayerSprite;
    public UIWidget focusPlayerNameWidget;
    public UILabel focusPlayerNameLabel;
}

public class NewCutinView : ViewController
{
    public enum PlayerKind
    {
        Player,
        Enemy,
        Friend
    }

    private PlayerKind playerKind;

    private const string format = "UnitImages/Full/Full{0:000000}";

	public Unit unit;

    [SerializeField]
    private NewCutinViewContents[] contents;

    public virtual void Initialize(Unit unit, PlayerKind playerKind)
	{
		this.unit = unit;
        UpdatePlayerKind(playerKind);
		UpdateView();
	}

    void UpdatePlayerKind(PlayerKind playerKind)
    {
        this.playerKind = playerKind;
        for (int i=0; i<contents.Length; i++) {
            // Only the layout for the given kind stays active.
            contents[i].root.SetActive(i == (int)playerKind);

        }

        NewCutinViewContents content = contents[(int)playerKind];

        if (content.eventCaller != null)
        {
            content.eventCaller.onAnimationEnd = () => { DidDisappear(); };
        }

        // Layouts missing any of the three focus widgets skip the name display.
        if (content.focusPlayerSprite == null) return;
        if (content.focusPlayerNameWidget == null) return;
        if (content.focusPlayerNameLabel == null) return;

        Battle battle = SingletonMonoBehaviour<BattleController>.Instance.battle;
        if (battle == null) return;

        // Shows the current player's name in place of the focus sprite.
        if (IsNameChangeCutinTurn(battle))
        {
            content.focusPlayerSprite.gameObject.SetActive(false);
            content.focusPlayerNameWidget.gameObject.SetActive(true);
            content.focusPlayerNameLabel.text = battle.match.currentPlayer.model.name;
        }
    }

    /// <summary>
    /// True for non-enemy cut-ins against the CPU and for every cut-in in player-versus-player
    /// mode.
    /// </summary>
    bool IsNameChangeCutinTurn(Battle battle)
    {
        // vsCPUモードのとき味方ターンのカットイン
        if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu && playerKind != PlayerKind.Enemy)
        {
            return true;
        }

        // 対人モードのとき
        if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers)
        {
            return true;
        }

        return false;
    }

	protected virtual void UpdateView()
	{
		// The name label is set right away, while the texture arrives later through the
		// coroutine's callback.
		StartCoroutine(LoadCutinTexture(delegate(Sprite tex)
        {
            contents[(int)playerKind].unitTexture.sprite2D = tex;
            contents[(int)playerKind].unitTexture.MakePixelPerfect();

            if (contents[(int)playerKind].unitTextureBlack != null)
            {
                contents[(int)playerKind].unitTextureBlack.sprite2D = tex;
                contents[(int)playerKind].unitTextureBlack.MakePixelPerfect();
            }
        }));


        if (contents[(int)playerKind].unitNameLabel != null) contents[(int)playerKind].unitNameLabel.text = unit.name;
	}

    enum LoadState
    {
        Default,
        Loading,
        Loaded,
    }

    /// <summary>
    /// Polls once per frame until the load callback has run, then passes the sprite, or null when
    /// the asset was not found, to onComplete.
    /// </summary>
    public IEnumerator LoadCutinTexture(System.Action<Sprite> onComplete)
    {
        LoadState stateLoadBannar = LoadState.Default;
        Sprite tex = null;

        stateLoadBannar = LoadState.Loading;
        string path = string.Format(format, unit.assetID);

        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Sprite>(path, delegate(Sprite t)
        {
            if (t == null)
            {
                Debug.LogError("NewCutinView : assetNotfoud : " + path);
            }

            stateLoadBannar = LoadState.Loaded;
            tex = t;
        });

        while (stateLoadBannar != LoadState.Loaded)
        {
            yield return 0;
        }

        if (onComplete != null) 
        {
            if (tex != null)
            {
                onComplete(tex);
            }
            else
            {
                onComplete(null);
            }
        }
    }


	public bool isLoaded
	{
		get
		{
            // The black texture counts as loaded when the layout has none.
            return contents[(int)playerKind].unitTexture.sprite2D != null && (contents[(int)playerKind].unitTextureBlack == null || contents[(int)playerKind].unitTextureBlack.sprite2D != null);
		}
	}

	[ContextMenu ("Reload")]
	void Reload()
	{
		UpdateView ();
		animation.Play ();
	}

}
