/*
 * Plays an evolution cutscene and then hands off to the follow-up views. Initialize stores copies
 * of the before and after characters and the material list, then starts InitializeView.
 * InitializeView loads the material icons first, then the before illustration, then the after
 * illustration, and finally calls OnStartAnimation to fire the animator triggers. When the
 * animator's AnimationEventCaller reports an animation end, OnLvStarAnimation fires a trigger
 * chosen by the evolved character's rarity. A tap stops child effects, removes this view and
 * chains to a composition animation (only when the evolved character has exp) and then the
 * unit-get view.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class EvolutionAnimationView : NavigationView
{
    //---Constant------------------------------------------
    private const string START_STATE_NAME = "isInitialized";
    /// <summary>
    /// Completed by appending the material count, e.g. three materials give the trigger
    /// "miniIcon_3".
    /// </summary>
    private const string MINI_ICON_STATE_BASE_NAME = "miniIcon_";
    /// <summary>
    /// Completed by appending the evolved character's rarity star count, e.g. star 4 gives
    /// "LvStar_4".
    /// </summary>
    private const string RARIRY_ICON_STATE_BASE_NAME = "LvStar_";

    //---Root----------------------------------------------
    public MenuSceneGUIController guiController;

    //---View----------------------------------------------
    [SerializeField]
    private UI2DSprite[] fullTextureAfters;
    [SerializeField]
    private UI2DSprite[] fullTextureBefores;
    [SerializeField]
    private IconSlot[] iconSlots;
    [SerializeField]
    private Animator animator;
    //---Field---------------------------------------------
    private UserCharacterModel beforeCharacter;
    private UserCharacterModel afterCharacter;
    private List<MstCharacter> materialCharacters = new List<MstCharacter>();
    /// <summary>
    /// Fetched in Awake from the animator's GameObject; Initialize assigns its onAnimationEnd, so
    /// Awake must have run before Initialize is called.
    /// </summary>
    private AnimationEventCaller eventCaller = null;

    /// <summary>
    /// Incremented once by each icon-load callback; InitializeView waits until it reaches the
    /// material count.
    /// </summary>
    private int loadCount;

    protected override void Awake()
    {
        base.Awake();
        eventCaller = this.animator.gameObject.GetComponent<AnimationEventCaller>();
    }

    public void Initialize(
        UserCharacterModel beforeCharacter,
        UserCharacterModel afterCharacter,
        List<MstCharacter> materialCharacters)
    {
        // A missing character or an empty material list removes the view at once, so no loading or
        // animation starts.
        if (beforeCharacter == null ||
            afterCharacter == null ||
            materialCharacters.Count <= 0)
        {
            this.Remove();
            return;
        }

        // The stored models are the results of CreateCopyForSerialize, not the caller's instances.
        this.beforeCharacter = UserCharacterModel.CreateCopyForSerialize(beforeCharacter);
        this.afterCharacter = UserCharacterModel.CreateCopyForSerialize(afterCharacter);
        // A new list, so later edits to the caller's list do not change the count used for the
        // icon loop and the trigger name.
        this.materialCharacters = new List<MstCharacter>(materialCharacters);

        // Assigned before loading starts, so the rarity trigger follows whichever animation end
        // the event caller reports.
        this.eventCaller.onAnimationEnd = this.OnLvStarAnimation;
        StartCoroutine(InitializeView(this.OnStartAnimation));
    }

    /// <summary>
    /// Waits on each load in turn by yielding once per frame. It starts the icon loads together,
    /// then the before illustration, then the after illustration, and only then calls onComplete.
    /// </summary>
    private IEnumerator InitializeView(Action onComplete)
    {
        bool isLoaded = false;

        // アイコンの初期化
        for (int i = 0; i < this.materialCharacters.Count; i++)
        {
            int index = i;
            var character = new Character(this.materialCharacters[index]);
            // Slots are indexed by material position, so iconSlots must hold at least as many
            // entries as there are materials.
            this.iconSlots[i].iconType = IconSlot.IconType.Character;
            this.iconSlots[i].characterIconSlot.LoadIconForDeactive(
                this,  character, () => {
                    this.loadCount++;
                });
        }

        // Polls each frame until every icon callback has fired; a callback that never fires keeps
        // the coroutine waiting.
        while (this.loadCount < this.materialCharacters.Count)
        {
            yield return 0;
        }

        // イラストの初期化（進化前）
        isLoaded = false;
        // Runs as its own coroutine; the callback sets the local flag that the loop below waits
        // on.
        StartCoroutine(
            this.beforeCharacter.mstCharacter.LoadFullIcon((data) => {
                // The same loaded sprite is given to every before-texture widget and resized to
                // its native pixel size.
                foreach (UI2DSprite item in this.fullTextureBefores)
                {
                    item.sprite2D = data;
                    item.MakePixelPerfect();
                }
                isLoaded = true;
            }));

        while (!isLoaded)
        {
            yield return 0;
        }

        // イラストの初期化（進化後）
        isLoaded = false;
        StartCoroutine(
            this.afterCharacter.mstCharacter.LoadFullIcon((data) => {
                foreach (UI2DSprite item in this.fullTextureAfters)
                {
                    item.sprite2D = data;
                    item.MakePixelPerfect();
                }
                isLoaded = true;
            }));

        while (!isLoaded)
        {
            yield return 0;
        }

        // In practice this is OnStartAnimation, so the animator triggers fire only after all
        // textures are in place.
        if (onComplete != null) onComplete();
    }

    private void OnStartAnimation()
    {
        this.animator.SetTrigger(START_STATE_NAME);
        // The trigger name depends on the copied material count, so the animator needs a state for
        // each count that can occur.
        var statename = MINI_ICON_STATE_BASE_NAME + this.materialCharacters.Count.ToString();
        Debug.LogWarning("statename:" + statename);
        this.animator.SetTrigger(statename);
    }

    private void OnLvStarAnimation()
    {
        // Reads the rarity through the copied after-character's master data.
        var statename = RARIRY_ICON_STATE_BASE_NAME + this.afterCharacter.mstCharacter.mstCharacterRare.star.ToString();
        Debug.LogWarning("statename:" + statename);
        this.animator.SetTrigger(statename);
    }

    public void OnTapView()
    {
        // Every EffectSeSystem under this view is stopped before the view is removed.
        var effects = this.GetComponentsInChildren<EffectSeSystem>();
        if (effects != null && effects.Length > 0)
        {
            foreach (var eff in effects)
            {
                eff.Stop(true);
            }
        }
        this.FinishEvolutionView();
    }

    private void FinishEvolutionView()
    {
        if (this.afterCharacter == null)
        {
            Remove();
            return;
        }

        // The view removes itself first. With positive exp, the composition animation is shown and
        // its finish callback opens the unit-get view; with zero or negative exp, the unit-get
        // view opens directly.
        Remove();
        if (0 < this.afterCharacter.exp)
        {
            ShowCompositionAnimationView(this.afterCharacter, () => {
                ShowUnitGetView(afterCharacter);
            });
        }
        else
        {
            ShowUnitGetView(this.afterCharacter);
        }
    }

    private void ShowUnitGetView(UserCharacterModel afterCharacter)
    {
        // The same onCreate and onRemove pair goes to both ShowUnitGetView and ChangeView.
        Action<ViewController> onCreate = (vc) => {
            var controller = vc as UnitGetView;
            controller.Initialize(afterCharacter, UnitGetView.ViewType.Evolution);
        };
        Action<ViewController> onRemove = (vc) => {
            GameObject.Destroy(vc.gameObject);
        };

        this.guiController.ShowUnitGetView(onCreate, onRemove);
        this.guiController.ChangeView(onCreate, onRemove, false);
    }

    private void ShowCompositionAnimationView(UserCharacterModel afterCharacter, Action onFinish)
    {
        Action<ViewController> onCreate = (vc) => {
            // The composition preview uses the evolved character as the strengthen result. Its
            // base is built fresh from master data and its material array is empty, so the
            // animation shows only the exp carried by the evolved character.
            var matBase =
                MstCharacter.FindByID(afterCharacter.mst_character_id);
            var afterStrengthenCharacter =
                UserCharacterStrengthenModel.CreateCharacterStrengthenInstance(afterCharacter, false);

            // 表示上MstCharacterから新規にUserCharacterを生成するが、exp = 0のUserCharacterとしているため、純粋な素材としては何も機能しない
            UserCharacterModel matBaseCharacter = UserCharacterModel.CreateCharacterForMstCharacter(matBase);
            UserCharacterModel[] materials = new UserCharacterModel[0];

            var controller = vc as CompositionAnimationView;
            controller.Initialize(
                afterStrengthenCharacter, matBaseCharacter,
                materials, (strengthan) => {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                });
        };
        Action<ViewController> onRemove = (vc) => {
            GameObject.Destroy(vc.gameObject);
        };

        this.guiController.ShowCompositionAnimationView(onCreate, onRemove);
        this.guiController.ChangeView(onCreate, onRemove, false);
    }

    private void ShowCharacterDetailView(UserCharacterModel afterCharacter)
    {
        Action<ViewController> onCreate = (vc) => {
            var controller = vc as CharacterDetailView;
            controller.Initialize(afterCharacter, CharacterDetailView.ShowMode.UnitGet);
            controller.onBackView = () => {
                // Going back points the controller's transition at BackPreviousView before
                // changing view, then destroys the detail view on removal.
                this.guiController.onTransitionView = this.guiController.BackPreviousView;
                this.guiController.ChangeView(null, (viewController) => {
                    GameObject.Destroy(viewController.gameObject);
                }, false);
            };
        };
        Action<ViewController> onRemove = (vc) => {
            GameObject.Destroy(vc.gameObject);
        };

        this.guiController.onTransitionView = this.guiController.ShowCharacterDetailView;
        this.guiController.ChangeView(onCreate, onRemove, false);
    }
}
