/*
 * Steps through the player's gacha results in this scene. On initialization it finds the scene's
 * GUI controller and flattens the server's grouped results into one ordered list, with a cursor
 * over that list. The GUI reads the current result and calls NextGacha to advance. After the last
 * result, NextGacha opens a reward dialog, a summary view or the next scene. _Initialize must run
 * before the other members, since guiController is set only there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaController : SingletonMonoBehaviour<GachaController>,IInitializeable
{
	private const string MENU_SCENE_NAME = "Menu";
	private const string TUTORIAL_SCENE_NAME = "Menu";
	
	private GachaSceneGUIController guiController;
	
	/// <summary>
	/// Flattened in group order, so index 0 is the first result of the first group; stays empty
	/// when there is no lot data.
	/// </summary>
	private List<GachaResultModel> gachaResultList = new List<GachaResultModel>();
	
	/// <summary>
	/// Index of the result being shown; NextGacha advances it only after IsNextGachaData confirms
	/// another entry exists.
	/// </summary>
	private int currentEffectCount;
	
	/// <summary>
	/// Scene loaded after a single result with no extra rewards; OnExitTutorial may replace the
	/// menu default.
	/// </summary>
	private string loadSceneName;
	
	
	public int loadItemNum
	{
		get
		{
			return 0;
		}
	}
	
	public IEnumerator InitializeRoutine()
	{
		_Initialize();
		yield break;
	}
	
	private void _Initialize()
	{
		// The cast yields null both when no SceneGUIController exists and when the one found is
		// another subclass; either case throws below.
		guiController = FindObjectOfType(typeof(SceneGUIController)) as GachaSceneGUIController;
		
		if (guiController == null)
		{
			throw new UnityException("Error: GachaScene GUIController is empty");
		}
		
		if (GameController.Instance.userGachaLots != null)
		{
			foreach (GachaResultModel[] gachaResults in GameController.Instance.userGachaLots.gacha_results)
			{
				foreach (GachaResultModel model in gachaResults)
				{
					gachaResultList.Add(model);
				}
			}
		}

		loadSceneName = MENU_SCENE_NAME;

		guiController.Initialize();
	}
	
	public GachaResultModel CurrentLoadGacha()
	{
		// With no results this returns null rather than indexing an empty list.
		if (gachaResultList.Count <= 0)
		{
			return null;
		}

		return gachaResultList[currentEffectCount];
	}
	
	public bool IsCurrentGachaResonance()
	{
		GachaResultModel gachaResult = CurrentLoadGacha();

		return gachaResult != null && gachaResult.soul_resonance != null;
	}
	
	public bool IsNextGachaData()
	{
		// With 3 results and the cursor at 1, 2 < 3 is true; at 2, 3 < 3 is false, so the cursor
		// never passes the last index.
		return currentEffectCount + 1 < gachaResultList.Count;
	}
	
	public void NextCount()
	{
		currentEffectCount++;
	}

	public bool IsMultiGacha()
	{
		return gachaResultList.Count > 1;
	}

	public List<GachaResultModel> GetGachaResultList()
	{
		return gachaResultList;
	}

	public void NextGacha(GameObject go)
	{
		GameObject.Destroy(go);

		if (GachaController.Instance.IsNextGachaData())
		{
			GachaController.Instance.NextCount();
			guiController.ShowGachaAnimationView();
		}
		else
		{
			UserRewardReceiveModel[] receiveModel = GameController.Instance.userGachaLots.gacha_extras;
			
			if (receiveModel != null && receiveModel.Length > 0)
			{
				//魂共鳴の報酬が含まれているか？
				//含まれる場合、アイテムの受け取りゲットダイアログ終了後、
				//メニュー画面に戻るように指定する。
				bool toMenu = false;
				// toMenu is set only when no rewarded character carries a soul resonance;
				// otherwise closing the dialog just destroys it without changing scene.
				if (!CheckSoulResonance(receiveModel))
				{
					toMenu = true;
				}

				System.Action<ViewController> settingAction = (vc) =>
				{
					(vc as ItemConfirmDialog).Initialize(new List<object>(receiveModel), GetGachaResultList());
				};

				System.Action<ViewController> doneAction = (vc) => 
				{
					 //ItemConfirmDialogをDestroy
					GameObject.Destroy(vc.gameObject);
				
					//魂共鳴を獲得したか？
					if (toMenu)
					{
						//ガチャの結果が複数ある場合
						if (IsMultiGacha())
						{
							MultiGachaResult();
						}
						else //複数ガチャの結果がない場合
						{
							SceneLoader.LoadLevelWithLoadingScene(MENU_SCENE_NAME);
						}
					}
				};
				
				//アイテムの受け取りを表示
				guiController.ShowItemConfirmDialog(settingAction, doneAction);

				// Returning here skips the tutorial step below, which runs only when there are no
				// extra rewards.
				return;
			}
			
			
			//チュートリアルステップをすすめる
			SingletonMonoBehaviour<TutorialManager>.Instance.CompleteOneTutorialStep();
			
			if (IsMultiGacha())
			{
				System.Action<ViewController> callbackAction = (vc) => 
				{
					 //MultiGachaResultViewをDestroy
					GameObject.Destroy(vc.gameObject);
				
					SceneLoader.LoadLevelWithLoadingScene(MENU_SCENE_NAME);
				};
				
				guiController.ShowMultiGachaResultView(GetGachaResultList(), null, callbackAction);
			}
			else
			{
				// Uses loadSceneName rather than the constant, so a tutorial exit can change the
				// destination.
				SceneLoader.LoadLevelWithLoadingScene(loadSceneName);
			}
		}
	}

	private void MultiGachaResult()
	{
		//MultiGachaResultViewのすべての演出終了時の処理
		System.Action<ViewController> callbackAction = (vc) => 
		{
			SceneLoader.LoadLevelWithLoadingScene(MENU_SCENE_NAME);
		};
		guiController.ShowMultiGachaResultView(GetGachaResultList(), null, callbackAction);
	}

	/// <summary>
	/// UserRewardReceiveModel.user_charactersにSoulResonanceが含まれているかどうか調べる。
	/// </summary>
	/// <returns><c>true</c>, user_charactersにSoulResonanceが見つかった場合。
	/// <c>false</c>, user_charactersにSoulResonanceが見つからなかった場合。</returns>
	/// <param name="models">UserRewardReceiveModelの配列。</param>
	private bool CheckSoulResonance(UserRewardReceiveModel[] models)
	{
		// Checks every character of every model without stopping early; null or empty
		// user_characters add nothing.
		bool result = false;

		foreach (UserRewardReceiveModel model in models)
		{
			if (model.user_characters != null && model.user_characters.Length > 0)
			{
				for (int i = 0; i < model.user_characters.Length; i++)
				{
					if (model.user_characters[i].soul_resonance != null)
					{
						result = true;
					}
				}
			}
		}

		return result;
	}

	#region TUTORIAL
	private void OnEnterTutorial(TutorialEvent tutorialEvent)
	{
	}

	private void OnExitTutorial(TutorialEvent tutorialEvent)
	{
		//チュートリアルを終了したら画面を遷移すべきGUIの名前をセット
		loadSceneName = TUTORIAL_SCENE_NAME;
	}
	#endregion
}
