/*
 * Shows a newly obtained character for one of three sources: gacha, evolution or quest result.
 * Initialize stores the character and type, registers two animation-event callbacks, starts the
 * rarity animation, loads the full character image asynchronously and chooses the dialogue line by
 * type. OnUnitTap opens the character detail view through the GUI controller for the current
 * scene. The detail view's back action then closes this view through TransitionNextView, which
 * stops child effect sounds and removes the view.
 */
using UnityEngine;
using System;

public class UnitGetView : NavigationView
{
    /// <summary>
    /// Rarity trigger names are this prefix plus the star count; for example, 3 stars gives
    /// "rarity03".
    /// </summary>
    private const string RARITY_TRIGGER_BASE_NAME = "rarity0";
    private const string COMMENT_TRIGGER_NAME = "comment";
    private const string TEXT_TRIGGER_NAME = "text";

    public enum ViewType
    {
        Gacha = 0,
        Evolution = 1,
        QuestResult = 2,
    }

    public SceneGUIController guiController;

    [SerializeField]
    private UI2DSprite characterImage;

    [SerializeField]
    private UILabel commentLabel;

    [SerializeField]
    private Animator animator;

    private UserCharacterModel userCharacterData;
    /// <summary>
    /// viewType selects both the dialogue line and the tap behaviour.
    /// </summary>
    private ViewType      viewType;

    public void Initialize(UserCharacterModel userCharacter, ViewType type)
    {
        userCharacterData = userCharacter;
        viewType = type;

        // A null character is still stored, but the animation, image and text are left unset.
        if (userCharacter == null) {
            return;
        }

        var mstCharacter = userCharacter.mstCharacter;

        var callback = animator.gameObject.GetComponent<AnimationEventCaller>();
        // The animator's object must carry an AnimationEventCaller; without one, Initialize
        // throws.
        if (callback == null)
            throw new UnityException("UnitGetView AnimationEventCaller is null");
        // Both callbacks re-fire the rarity trigger first. This one then fires the comment
        // trigger, and the next one fires the text trigger.
        callback.onAnimationEvents.Add(() =>
            {
                animator.SetTrigger(RARITY_TRIGGER_BASE_NAME + mstCharacter.mstCharacterRare.star);
                animator.SetTrigger(COMMENT_TRIGGER_NAME);
            });
        callback.onAnimationEvents.Add(() =>
            {
                animator.SetTrigger(RARITY_TRIGGER_BASE_NAME + mstCharacter.mstCharacterRare.star);
                animator.SetTrigger(TEXT_TRIGGER_NAME);
            });

        // レアリティ設定
        animator.SetTrigger(RARITY_TRIGGER_BASE_NAME + mstCharacter.mstCharacterRare.star);

        // 画像の設定
        characterImage.gameObject.SetActive(false);
        // The image is hidden until the coroutine delivers the sprite. The callback then shows it
        // and resizes it to the sprite's native pixel size.
        StartCoroutine(mstCharacter.LoadFullIcon(fullIcon =>
            {
                characterImage.gameObject.SetActive(true);
                characterImage.sprite2D = fullIcon;
                characterImage.MakePixelPerfect();
            }));

        // テキストの設定.
        switch (viewType)
        {
            // Gacha and QuestResult use serif_receive; only Evolution uses serif_evolution.
            case ViewType.Gacha:
                commentLabel.text = mstCharacter.serif_receive;
                break;
            case ViewType.Evolution:
                commentLabel.text = mstCharacter.serif_evolution;
                break;
            case ViewType.QuestResult:
                commentLabel.text = mstCharacter.serif_receive;;
                break;
        }
    }

    /// <summary>
    /// キャラ画像タップ処理  
    /// </summary>
    public void OnUnitTap()
    {
        // Passed as the teardown callback; it destroys the game object of the view controller it
        // receives.
        Action<ViewController> destroyView = (ViewController vc) => {
                Destroy(vc.gameObject);
            };

        switch (viewType)
        {
            case ViewType.Gacha:
                // 限定キャラカメレオンガチャはタップしてもキャラ詳細ビューに遷移しないようにする
                if (SingletonMonoBehaviour<GachaController>.Instance.IsCurrentGachaResonance())
                {
                    // For this gacha, a tap closes the view without opening the detail view.
                    TransitionNextView();
                    return;
                }

                // Back from the detail view removes the detail view and then closes this view.
                Action<ViewController> initializeDetailView = (vc) => {
                        CharacterDetailView characterDetailView = vc as CharacterDetailView;
                        characterDetailView.Initialize(
                            userCharacterData,
                            CharacterDetailView.ShowMode.UnitGet
                        );
                        characterDetailView.onBackView = () => {
                            vc.Remove();
                            TransitionNextView();
                        };
                    };

                GachaSceneGUIController gachaGUI = guiController as GachaSceneGUIController;
                // If the scene controller is not a GachaSceneGUIController, the tap does nothing.
                if (gachaGUI != null)
                {
                    gachaGUI.ShowCharacterDetailView(initializeDetailView, destroyView);
                }
                break;
            case ViewType.Evolution:
                MenuSceneGUIController menuSceneGuiController = guiController as MenuSceneGUIController;
                Action<ViewController> initializeEvolutionView = (vc) => {
                        CharacterDetailView characterDetailView = vc as CharacterDetailView;
                        characterDetailView.Initialize(
                            userCharacterData,
                            CharacterDetailView.ShowMode.UnitGet
                        );
                        characterDetailView.onBackView = () =>
                        {
                            // 正常に戻るようにする.
                            menuSceneGuiController.onTransitionView = menuSceneGuiController.BackPreviousView;
                            menuSceneGuiController.ChangeView(null, (viewController) => {
                                Destroy(viewController.gameObject);
                            });
                        };
                    };

                // This view is closed first. The detail view then replaces the main view, and its
                // back action returns through BackPreviousView.
                if (menuSceneGuiController != null)
                {
                    TransitionNextView();
                    // The target view must be set on the controller before ChangeView is called.
                    menuSceneGuiController.onTransitionView = menuSceneGuiController.ShowCharacterDetailView;
                    menuSceneGuiController.ChangeView(initializeEvolutionView, destroyView);
                }
                break;
            case ViewType.QuestResult:
                ResultSceneGUIController resultSceneGUIController = guiController as ResultSceneGUIController;
                Action<ViewController> initializeQuestView = (vc) => {
                        CharacterDetailView characterDetailView = vc as CharacterDetailView;
                        characterDetailView.Initialize(
                            userCharacterData,
                            CharacterDetailView.ShowMode.UnitGet
                        );
                        characterDetailView.onBackView = () => {
                            vc.Remove();
                            TransitionNextView();
                        };
                    };

                // In this case guiController must be a ResultSceneGUIController, and no teardown
                // callback is passed.
                resultSceneGUIController.ShowCharacterDetailView(initializeQuestView, null);
                break;
        }
    }

    private void TransitionNextView()
        {
            // Every EffectSeSystem under this view is stopped before removal.
            var effects = GetComponentsInChildren<EffectSeSystem>();
            if (effects != null &&
                effects.Length > 0)
            {
                foreach (var item in effects)
                {
                    item.Stop();
                }
            }

            Remove();
        }
}
