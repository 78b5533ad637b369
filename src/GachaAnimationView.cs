/*
 * Plays the reveal animation for the current gacha result, then hands off to the next screen.
 * Initialize loads the character art, fires the animator trigger that matches the result's effect
 * type, and starts polling the animator. Reaching the end state, or a tap, leads to
 * GachaAnimationEnd. That method removes this view and, when a result exists, shows the unit-get
 * view, after which either the soul-resonance animation or the onNextGacha callback follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GachaAnimationView : NavigationView
{
	public GachaSceneGUIController guiController;

	[SerializeField]
	private UI2DSprite characterImage;

	[SerializeField]
	private Animator gachaAnimator;

	private System.Action<GameObject> onNextGacha;

	public void Initialize ( System.Action<GameObject> onNextGacha )
	{
		this.onNextGacha = onNextGacha;

		var result = GachaController.Instance.CurrentLoadGacha ();
		if ( result != null )
		{
			// The image stays hidden until the full icon has loaded, then it is shown at its
			// native pixel size.
			characterImage.gameObject.SetActive ( false );
			StartCoroutine ( result.mstCharacter.LoadFullIcon ( 
				fullIcon => 
				{
					characterImage.gameObject.SetActive ( true );
					characterImage.sprite2D = fullIcon;
					characterImage.MakePixelPerfect ();
				} ) );
		}
		
		if ( result != null )
		switch ( result.effectType )
		{
			case GachaResultModel.EffectType.High:
				gachaAnimator.SetTrigger ( "onHigh" );
				break;
			
			case GachaResultModel.EffectType.Middle:
				gachaAnimator.SetTrigger ( "onMiddle" );
				break;
			
			case GachaResultModel.EffectType.Low:
				gachaAnimator.SetTrigger ( "onLow" );
				break;

			case GachaResultModel.EffectType.MiddleHigh:
				gachaAnimator.SetTrigger ( "onMiddleHigh" );
				break;
		
			case GachaResultModel.EffectType.LowMiddleHigh:
				gachaAnimator.SetTrigger ( "onLowMiddleHigh" );
				break;

			case GachaResultModel.EffectType.LowHigh:
				gachaAnimator.SetTrigger ( "onLowHigh" );
				break;

			case GachaResultModel.EffectType.LowMiddle:
				gachaAnimator.SetTrigger ( "onLowMiddle" );
				break;
		}
		
		StartCoroutine ( CheckStateCoroutine () );
	}

	private IEnumerator CheckStateCoroutine ()
	{
		var stateInfo = gachaAnimator.GetCurrentAnimatorStateInfo ( 0 );
		
		// Polls animator layer 0 once per frame until it enters the state named @AnimationEnd.
		while ( !stateInfo.IsName ( "@AnimationEnd" ) )
		{
			yield return 0;
			stateInfo = gachaAnimator.GetCurrentAnimatorStateInfo ( 0 );
		}
		
		GachaAnimationEnd ();
	}

	private void GachaAnimationEnd ()
	{
		Remove ();
		// With no current result there is nothing to reveal, so control goes straight to
		// onNextGacha with this view's object.
		if ( GachaController.Instance.CurrentLoadGacha () == null ) { onNextGacha ( gameObject ); return; }
		ShowUnitGetView ();
	}

	private void ShowUnitGetView ()
	{
		Action<ViewController> initialize = vc =>
		{
			var unitGetView = vc as UnitGetView;
			
			var result = GachaController.Instance.CurrentLoadGacha ();
			
			// A result without a user_character_id gets a character built from its master data for
			// display.
			var userCharacter = result.user_character_id.HasValue ? result.userCharacter : UserCharacterModel.CreateCharacterForMstCharacter ( result.mstCharacter );
			unitGetView.Initialize ( userCharacter, UnitGetView.ViewType.Gacha );
		};
		
		Action<ViewController> onRemoveFinished = vc =>
		{
			if ( GachaController.Instance.IsCurrentGachaResonance () )
			{
				ShowSoulResonanceAnimationView ();
			}
			else
			{
				onNextGacha ( vc.gameObject );
			}
				
			// The unit-get view's object is destroyed after the follow-up step has been started.
			UnityEngine.Object.Destroy ( vc.gameObject );
		};
		
		guiController.ShowUnitGetView ( initialize, onRemoveFinished );
	}

	private void ShowSoulResonanceAnimationView ()
	{
		// The resonance list is set to hold only this result's entry before the view reads it back
		// through GetNextSoulResonance.
		GameController.Instance.SetSoulResonanceList ( new List<SoulResonanceModel> { GachaController.Instance.CurrentLoadGacha ().soul_resonance } );

		Action<ViewController> initialize = vc =>
		{
			var soulResonanceView = vc as SoulResonanceAnimationView;
			soulResonanceView.Initialize ( GameController.Instance.GetNextSoulResonance (), SoulResonanceAnimationView.SceneContext.Gacha, guiController );
		};
		
		Action<ViewController> onRemoveFinished = vc =>
		{
			onNextGacha ( vc.gameObject );
		};

		guiController.ShowSoulResonanceAnimationView ( initialize, onRemoveFinished );
	}

	public void OnGachaTap ()
	{
		// A tap skips the rest of the animation: sound-effect systems on child objects are stopped
		// before the animation is ended.
		var effectSeSystems = GetComponentsInChildren<EffectSeSystem> ();
		if ( effectSeSystems != null && 0 < effectSeSystems.Length )
		{
			foreach ( var bgm in effectSeSystems ) { bgm.Stop ( true ); }
		}

		GachaAnimationEnd ();
	}
}
