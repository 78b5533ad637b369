/*
 * Drives the title screen. It initializes the operation lock and the GUI, and on the game-start
 * callback it signs in, refreshes bundle versions and routes to either the tutorial or the menu
 * scene. LoginRoutine requests the operation lock, and both routes release it before or as the
 * next scene loads.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleController : SingletonMonoBehaviour<TitleController>
{
	[SerializeField]
	TitleSceneGUIController guiController;
	
	void Start ()
	{
		StartCoroutine(InitializeRoutine());
	}

	public IEnumerator InitializeRoutine()
	{
		_Initialize();

		// _Initialize wires onGameStart first, and the GUI is initialized only after a half-second
		// delay.
		yield return new WaitForSeconds(0.5f);

		guiController.Initialize();
	}

	private void _Initialize()
	{
		OperationLockManager.Instance.Initialize(guiController);

		guiController.onGameStart = OnWillGameStart;
	}

	private void OnWillGameStart()
	{
		Debug.Log("will Game Start");
		if(GameController.Instance.questSelectNavigator != null)
		{
			GameController.Instance.questSelectNavigator.Clear();
		}
		StartCoroutine(LoginRoutine(OnGameStart));
	}

	private void OnGameStart()
	{
		// 最新バンドルバージョンの取得
		StartCoroutine(AssetBundleManager.Instance.DownloadVersions());

		if (GameController.Instance.user.finishedMainTutorialFlow == false)
		{
			OnTutorialStart();
		}
		else
		{
			OnMenuStart();
		}
	}

	private void OnMenuStart()
	{
		Debug.Log ("TitleController : Start Game --- Load Menu");
		guiController.FadeOut(()=>{
			OperationLockManager.Instance.UnrequestOperationLock(gameObject);
			SceneLoader.LoadLevelWithLoadingScene("Menu");
		});
	}

	private void OnTutorialStart()
	{
		Debug.Log ("TitleController : Start Tutorial");
		OperationLockManager.Instance.UnrequestOperationLock(gameObject);
		// State 0 shows the agreement dialog first, and only its agree button loads the Tutorial
		// scene. States below 20 go straight to Tutorial, and later states load the menu.
		if(GameController.Instance.user.tutorialState == TutorialManager.TutorialState.CHECK_POINT_0)
		{
			Action<ViewController> onSetup = (ViewController vc)=>{
				AgreementDialog dialog = vc as AgreementDialog;
				dialog.Initialize(AgreementDialog.ViewContext.Tutorial);
				dialog.onClickAgreeButton = ()=>{
					guiController.FadeOut(()=>{
						SceneLoader.LoadLevel("Tutorial");
					});
				};
			};
			guiController.ShowAgreementDialog(onSetup);
		}
		else if(GameController.Instance.user.tutorialState < TutorialManager.TutorialState.CHECK_POINT_2)
		{
			guiController.FadeOut(()=>{
				SceneLoader.LoadLevel("Tutorial");
			});  
		}
		else
		{
			guiController.FadeOut(()=>{
				SceneLoader.LoadLevelWithLoadingScene("Menu");
			});  
		}
	}

	private IEnumerator LoginRoutine(System.Action onSuccess)
	{
		OperationLockManager.Instance.RequestOperationLock(gameObject);
		GameController.Instance.SignIn();
		// Polls once per frame while the lock stays held; onSuccess runs only after isSignIn
		// becomes true.
		while(!GameController.Instance.isSignIn){
			yield return null;
		}
		onSuccess();
	}
}
