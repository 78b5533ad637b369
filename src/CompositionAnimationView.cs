/*
 * Plays the result animation after a character is strengthened with material characters, then
 * hands off to the result screen. Initialize stores the before and after models, the materials and
 * the update callback, and starts InitializeView. InitializeView loads an icon for each material
 * that has a slot, and the base character's full icon into every base image. Once every load has
 * reported back, it fires the Animator triggers. The skip button leads to CompositAnimationEnd,
 * which removes this view and opens the changing-result view with the Composition context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CompositionAnimationView : NavigationView
{
	private const string INITIALIZED_TRIGGER = "isInitialized";
	/// <summary>
	/// The trigger name gets the material count appended, so three materials fire "miniChara_3".
	/// </summary>
	private const string CHARACTER_TRIGGER = "miniChara_";	// +数値
	private const string SUCCESS_FONT_TRIGGER = "Seikou";
	private const string GREAT_SUCCESS_FONT_TRIGGER = "Dai_seikou";

	public MenuSceneGUIController guiController;
	[SerializeField] IconSlot[] iconSlots;
	[SerializeField] Transform[] iconBoxes;
	[SerializeField] UI2DSprite[] baseImages;
	[SerializeField] private Animator animator;

	private UserCharacterStrengthenModel afterBase;
	private UserCharacterModel beforeBase;
	private UserCharacterModel[] selectMaterials;
	private Action<UserCharacterStrengthenModel> onUpdate;

	#region 初期化
	/// <summary>
	/// この画面の初期化メソッド
	/// </summary>
	/// <param name="afterBase">API返却後の成長したキャラ</param>
	/// <param name="beforeBase">API配信分にキャラ</param>
	/// <param name="selectMaterials">成長に選択したキャラ組</param>
	public void Initialize( 
		UserCharacterStrengthenModel afterBase,
		UserCharacterModel beforeBase, 
		UserCharacterModel[] selectMaterials,
		Action<UserCharacterStrengthenModel> onUpdate )
	{
		this.afterBase = afterBase;
		this.beforeBase = beforeBase;
		this.selectMaterials = selectMaterials;
		this.onUpdate = onUpdate;

		StartCoroutine( 
			this.InitializeView( 
				()=>{
					animator.SetTrigger(INITIALIZED_TRIGGER);
					//キャラクター表示
					animator.SetTrigger(CHARACTER_TRIGGER + selectMaterials.Length );

					//大成功か否か
					if (afterBase.strengthening_great_success)
					{
						animator.SetTrigger(GREAT_SUCCESS_FONT_TRIGGER);
					}else
					{
						animator.SetTrigger(SUCCESS_FONT_TRIGGER);
					}
				})
		);
	}

	private IEnumerator InitializeView( Action onComplete )
	{
		int loadMaterialCount = 0;
		int loadBaseCount = 0;
		for(int index = 0; index < selectMaterials.Length ; index ++)
		{
			// Materials past the number of icon slots are not shown, so with 5 materials and 4
			// slots only 4 icons load.
			if( iconSlots.Length <= index ) break;

			Character character = new Character( selectMaterials[index] as UserCharacterModel );
			iconSlots[ index ].iconType = IconSlot.IconType.Character;
			iconSlots[ index ].characterIconSlot.LoadIconForDeactive(
				this,
				character,
				() =>
				{
					// Each finished icon load raises the counter that the wait loop below compares
					// with min(materials, slots).
					loadMaterialCount ++;
				}
			);
		}

		for(int index = 0; index < baseImages.Length ; index ++)
		{
			UI2DSprite baseImage = baseImages [index];
			// Each base image stays hidden until its icon arrives; every image receives the same
			// full icon of beforeBase.
			baseImage.gameObject.SetActive (false);
			StartCoroutine (beforeBase.mstCharacter.LoadFullIcon((fullIcon) => {
				baseImage.gameObject.SetActive (true);
				baseImage.sprite2D = fullIcon;
				baseImage.MakePixelPerfect();
				loadBaseCount++;
			}));
		}

		// This waits for every material that has a slot, and for every base image.
		while(
			( loadMaterialCount < Mathf.Min( selectMaterials.Length, iconSlots.Length ) ) ||
			(loadBaseCount < baseImages.Length )
		)
		{
			yield return 0;
		}
		// onComplete is the trigger lambda from Initialize, so the animation starts only after all
		// icons are in place.
		if( onComplete != null ) onComplete();
	}

	#endregion

	private void CompositAnimationEnd()
	{
		this.Remove();

		// The first callback fills the result view with the after and before models; the second
		// passes afterBase to onUpdate, if set, and destroys the result view's game object.
		guiController.ShowCharacterChangingResultView(
				( vc ) => {
					CharacterChangingResultView view = vc as CharacterChangingResultView;
					view.Initialize(
							afterBase,
							beforeBase,
							CharacterChangingResultView.SceneContext.Composition );
				},
				( vc ) => {
					if( onUpdate != null ) {
						onUpdate( afterBase );
					}

					UnityEngine.Object.Destroy( vc.gameObject );
				} );
	}

	//スキップボタン
	public void OnClickSkipButton()
	{
		// Each EffectSeSystem under this view is stopped before the view ends early.
		var skipObjectArray = GetComponentsInChildren<EffectSeSystem>();
		if(skipObjectArray != null && skipObjectArray.Length > 0)
		{
			foreach(var skipObject in skipObjectArray)
			{
				skipObject.Stop(true);
			}
		}

		CompositAnimationEnd ();
	}
}
