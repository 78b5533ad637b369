/*
 * Plays the soul resonance animation for one SoulResonanceModel, then hands off to a result dialog
 * and, if more resonances are queued, to a new animation view. Initialize loads the before and
 * after character icons into the sprite slots and starts a 15-second timer. Either that timer or a
 * tap calls OnFinishedAnimation, which is guarded to run once. That method writes the new status
 * into the cached user character and opens either a character-change result view or a reward
 * confirm dialog. The dialog is routed through the scene controller matching sceneContext, and its
 * close callback removes this view and chains to the next resonance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ZaldeTia;

public class SoulResonanceAnimationView : NavigationView
{
    /// <summary>
    /// Seconds after Initialize before the finish flow starts on its own, if the player has not
    /// tapped first.
    /// </summary>
    const float ANIMATION_TIMING = 15f;

    public enum SceneContext
    {
        Menu,
        Gacha,
        Result
    }

    [SerializeField] private UI2DSprite[] beforeCharacterSprites;
    [SerializeField] private UI2DSprite[] beforeFullCharacterSprites;
    [SerializeField] private UI2DSprite[] afterCharacterSprites;
    [SerializeField] private UI2DSprite[] afterFullCharacterSprites;

    /// <summary>
    /// Invoked when the result dialog closes, after this view has been removed and before the
    /// dialog is destroyed.
    /// </summary>
    public System.Action onFinishedSoulResounanceFlow;

    private SceneContext sceneContext;
    private SceneGUIController guiController;
    private SoulResonanceModel currentSoulResonanace;
    /// <summary>
    /// Guards OnFinishedAnimation so the timer and a tap cannot both run the finish flow.
    /// </summary>
    private bool isAnimationFinished;
    

    public void Initialize(SoulResonanceModel _soulResonance, SceneContext _sceneContext, SceneGUIController _guiController)
    {
        // A null model removes the view at once, so no timer or sprite loading starts.
        if (_soulResonance == null)
        {
            Remove();
            return;
        }

        currentSoulResonanace = _soulResonance;
        sceneContext = _sceneContext;
        guiController = _guiController;

        MstCharacter beforeCharacterData = currentSoulResonanace.before_status.mstCharacter;
        MstCharacter mainCharacterData = currentSoulResonanace.mstCharacter;
        MstCharacter afterCharacterData = currentSoulResonanace.after_status.mstCharacter;

        // Uses whichever of the two source characters has fewer stars, preferring the before
        // character on a tie; e.g. before 4 stars and main 3 stars picks main.
        MstCharacter tailCharacterData = beforeCharacterData.mstCharacterRare.star > mainCharacterData.mstCharacterRare.star ? mainCharacterData : beforeCharacterData;
    

        // The icons load in coroutines, so the sprites may still be empty when the animation
        // starts.
        StartCoroutine( tailCharacterData.LoadFullIcon (delegate(Sprite fullIcon)
        {
            SetSprite(beforeCharacterSprites[0], fullIcon);
            SetSprite(beforeCharacterSprites[1], fullIcon);
            SetSprite(beforeCharacterSprites[2], fullIcon);

            SetSprite(beforeFullCharacterSprites[0], fullIcon);
            SetSprite(beforeFullCharacterSprites[1], fullIcon);
        }));

        StartCoroutine(afterCharacterData.LoadFullIcon(delegate (Sprite fullIcon)
        {
            SetSprite(afterCharacterSprites[0], fullIcon);
            SetSprite(afterCharacterSprites[1], fullIcon);

            SetSprite(afterFullCharacterSprites[0], fullIcon);
            SetSprite(afterFullCharacterSprites[1], fullIcon);
        }));


        //20160406 追加 elのはじけるエフェクトが出るタイミングでキャラと画像を切り替える。
        StartCoroutine(WaitAndCall(ANIMATION_TIMING, () =>
        {
            OnFinishedAnimation();
        }));
    }

    private void SetSprite(UI2DSprite ui2Dsprite, Sprite sprite)
    {
        ui2Dsprite.sprite2D = sprite;
        // Resizes the sprite widget to the new sprite's native pixel size.
        ui2Dsprite.MakePixelPerfect();
    }

    public void OnTapView()
    {
        //トゥインクルストリームのタッチで終了に行かないようにする
        EffectSeSystem[] effects = gameObject.GetComponentsInChildren<EffectSeSystem>();
        // Stops the child effects before finishing, so a tap also halts any effects still playing.
        if (effects != null && effects.Length > 0)
        {
            foreach (EffectSeSystem effect in effects)
            {
                effect.Stop(true);
            }
        }

        // The timer is not cancelled; the finish flow itself runs only once.
        OnFinishedAnimation();
    }

    private void OnFinishedAnimation()
    {
        if (isAnimationFinished)
        { return; }
        isAnimationFinished = true;

        // The cached user data is updated before the result view opens, so that view and later
        // screens see the new status.
        UpdateUserCharacterBySoulResonance(currentSoulResonanace);

        // Models with efficiency show the character-change result; all others show the bonus
        // reward dialog.
        if (currentSoulResonanace.hasEfficiency())
        {
            ShowCharacterChangingResultView();
        }
        else
        {
            ShowReceivingRewardConfirmView();
        }
    }

    private void ShowReceivingRewardConfirmView()
    {
        System.Action<ViewController> onTransit = (vc) =>
        {
            MultiItemConfirmDialog _view = vc as MultiItemConfirmDialog;
            _view.Initialize(currentSoulResonanace.bonus_rewards);
        };

        System.Action<ViewController> callbackEndView = (vc) =>
        {
            // The order matters: this view is removed, the finish callback runs, the dialog is
            // destroyed, and only then is another queued resonance started.
            TransitionView();

            if (onFinishedSoulResounanceFlow != null)
            { onFinishedSoulResounanceFlow(); }

            Destroy(vc.gameObject);

            if (GameController.Instance.HasSoulResonance())
            {
                NextSoulResonanceAnimation();
            }
        };

        // Each branch needs both the matching context and the matching controller type; any
        // mismatch removes this view without showing a dialog.
        if (sceneContext == SceneContext.Menu && guiController is MenuSceneGUIController)
        {
            MenuSceneGUIController menuGUIController = guiController as MenuSceneGUIController;

            menuGUIController.onTransitionView = menuGUIController.ShowMultiItemConfirmDialog;
            menuGUIController.ChangeView(onTransit, callbackEndView, false);
        }
        else if (sceneContext == SceneContext.Gacha && guiController is GachaSceneGUIController)
        {
            GachaSceneGUIController gachaSceneGUIController = guiController as GachaSceneGUIController;
            gachaSceneGUIController.ShowMultiItemConfirmDialog(onTransit, callbackEndView);
        }
        else if (sceneContext == SceneContext.Result && guiController is ResultSceneGUIController)
        {
            ResultSceneGUIController resultSceneGUIController = guiController as ResultSceneGUIController;
            resultSceneGUIController.ShowMultiItemConfirmDialog(onTransit, callbackEndView);
        }
        else
        {
            // シーンコンテキストがおかしいため、ビューを消すことにする
            Remove();
        }
    }

    private void ShowCharacterChangingResultView()
    {
        System.Action<ViewController> onTransit = (vc) =>
        {
            CharacterChangingResultView _view = vc as CharacterChangingResultView;

            // The after status is wrapped as a strengthen model for the result view, while the
            // before status is passed as is for comparison.
            UserCharacterStrengthenModel afterStrengthenChar = UserCharacterStrengthenModel.CreateCharacterStrengthenInstance(currentSoulResonanace.after_status.userCharacter, false);
            UserCharacterModel beforeChar = currentSoulResonanace.before_status.userCharacter;
            _view.Initialize(afterStrengthenChar, beforeChar, CharacterChangingResultView.SceneContext.SoulResonance);
        };

        System.Action<ViewController> callbackEndView = (vc) =>
        {
            TransitionView();

            if (onFinishedSoulResounanceFlow != null)
            { onFinishedSoulResounanceFlow(); }

            Destroy(vc.gameObject);

            if (GameController.Instance.HasSoulResonance())
            {
                NextSoulResonanceAnimation();
            }
        };

        if (sceneContext == SceneContext.Menu && guiController is MenuSceneGUIController)
        {
            MenuSceneGUIController menuGUIController = guiController as MenuSceneGUIController;

            menuGUIController.onTransitionView = menuGUIController.ShowCharacterChangingResultView;
            menuGUIController.ChangeView(onTransit, callbackEndView, false);
        }
        else if (sceneContext == SceneContext.Gacha && guiController is GachaSceneGUIController)
        {
            GachaSceneGUIController gachaSceneGUIController = guiController as GachaSceneGUIController;
            gachaSceneGUIController.ShowCharacterChangingResultView(onTransit, callbackEndView);
        }
        else if (sceneContext == SceneContext.Result && guiController is ResultSceneGUIController)
        {
            ResultSceneGUIController resultSceneGUIController = guiController as ResultSceneGUIController;
            resultSceneGUIController.ShowCharacterChangingResultView(onTransit, callbackEndView);
        }
        else
        {
            // シーンコンテキストがおかしいため、ビューを消すことにする
            Remove();
        }
    }

    private void UpdateUserCharacterBySoulResonance(SoulResonanceModel soulResonance)
    {
        if (soulResonance == null)
        { return; }

        UserCharacterModel userCharacter = soulResonance.userCharacter;
        // Copies every shown after_status field onto the user character object held by the model.
        userCharacter.mst_character_id = soulResonance.after_status.mst_character_id;
        userCharacter.level = soulResonance.after_status.level;
        userCharacter.level_max_plus = soulResonance.after_status.level_max_plus;
        userCharacter.exp = soulResonance.after_status.exp;
        userCharacter.hp = soulResonance.after_status.hp;
        userCharacter.attack = soulResonance.after_status.attack;
        userCharacter.castle_attack = soulResonance.after_status.castle_attack;
        userCharacter.defense = soulResonance.after_status.defense;
        userCharacter.move = soulResonance.after_status.move;

        int index = Array.FindIndex(GameController.Instance.user.characters, (character) =>
        {
            return character.id == userCharacter.id;
        });
        // FindIndex returns -1 when no character has the same id, and the user's array is then
        // left unchanged.
        if (index >= 0)
        {
            GameController.Instance.user.characters[index] = userCharacter;
        }
    }

    IEnumerator WaitAndCall(float waitingTime, System.Action callback)
    {
        yield return new WaitForSeconds(waitingTime);
        if (callback != null) { callback(); }
    }

    private void NextSoulResonanceAnimation()
    {
        // The next view gets the next queued resonance with the same scene context and controller,
        // so the chain continues while HasSoulResonance is true.
        System.Action<ViewController> onTransit = (vc) =>
        {
            SoulResonanceAnimationView _view = vc as SoulResonanceAnimationView;

            _view.Initialize(
                GameController.Instance.GetNextSoulResonance(),
                sceneContext,
                guiController
            );
        };

        if (sceneContext == SceneContext.Menu && guiController is MenuSceneGUIController)
        {
            MenuSceneGUIController menuGUIController = guiController as MenuSceneGUIController;

            menuGUIController.onTransitionView = menuGUIController.ShowSoulResonanceAnimationView;
            // No end callback is passed; the new view ends itself through its own dialog flow.
            menuGUIController.ChangeView(onTransit, null, false);
        }
        else if (sceneContext == SceneContext.Gacha && guiController is GachaSceneGUIController)
        {
            GachaSceneGUIController gachaSceneGUIController = guiController as GachaSceneGUIController;

            gachaSceneGUIController.ShowSoulResonanceAnimationView(onTransit, null);
        }
        else if (sceneContext == SceneContext.Result && guiController is ResultSceneGUIController)
        {
            ResultSceneGUIController resultSceneGUIController = guiController as ResultSceneGUIController;

            resultSceneGUIController.ShowSoulResonanceAnimationView(onTransit, null);
        }
    }

    private void TransitionView()
    {
        Remove();
    }
}
