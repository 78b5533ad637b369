/*
 * Tracks the main tutorial through checkpoint states stored on the user model and advances them
 * through the server. Debug context-menu entries either update the status one checkpoint at a time
 * or chain the updates from the current checkpoint through 3 and then load Menu. During the
 * tutorial, initialization preloads tutorial assets before starting background preloading. For the
 * tutorial battle, enemy master data is fetched and parsed into mstCharacterEnemies, which
 * FindEnemyById searches, and a BattleSetting is built from TutorialParameter data. The user on
 * GameController is the shared state that most steps read and reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZaldeTia;
using UnityEngine;

public class TutorialCharacterEnemyModel : BaseModel
{
	/// <summary>
	/// Raw rows of enemy data; ParseEnemyData turns each row into a MstCharacterEnemy.
	/// </summary>
	public object[][] mst_character_enemies;
}

public class TutorialManager : SingletonMonoBehaviour<TutorialManager>, IInitializeable
{
	/// <summary>
	/// Values step by 10 and are compared with &lt; and &gt;=, so their order matters; Invalid (-1)
	/// sorts below every checkpoint.
	/// </summary>
	public enum TutorialState
	{
		Invalid = -1,
		CHECK_POINT_0 = 0,
		CHECK_POINT_1 = 10,
		CHECK_POINT_2 = 20,
		CHECK_POINT_3 = 30, 
		CHECK_POINT_4 = 40,
		CHECK_POINT_5 = 50,
		CHECK_POINT_6 = 60,
		CHECK_POINT_7 = 70,
		CHECK_POINT_8 = 80
	}

	/// <summary>
	/// Filled only by ParseEnemyData after the enemy request succeeds, and null until then.
	/// </summary>
	private MstCharacterEnemy[] mstCharacterEnemies; 

	private static readonly string ResourcePath = "/api/mst_character_enemies/tutorial";
	
	[ContextMenu("ForceExitTutorial")]
	public void ForceExitTutorial(){
		Debug.LogWarning("Force Exit Tutorial Trying...");
		StartCoroutine(TestAllSendTutorialAPI ());
	}

	[ContextMenu("NextTutorialStatus")]
	public void NextTutorialStatus(){
		// Each case runs only the coroutine for the current checkpoint, advancing one step;
		// checkpoint 4 and above, and Invalid, just log.
		switch (tutorialState) {
		case TutorialManager.TutorialState.CHECK_POINT_0:
			StartCoroutine(PrefectureSelect());
			break;
		case TutorialManager.TutorialState.CHECK_POINT_1:
			StartCoroutine(BattleEnd());
			break;
		case TutorialManager.TutorialState.CHECK_POINT_2:
			StartCoroutine(GachaPlay());
			break;
		case TutorialManager.TutorialState.CHECK_POINT_3:
			StartCoroutine(NameInput ());
			break;
		default:
			Debug.LogWarning("Tutorial Exit User!");
			break;
		}
	}

	//CheckPoint_0 : User作った
	//CheckPoint_1
	private IEnumerator PrefectureSelect(){
		bool apiComplete = false;
		Action<UserTutorialStatusModel> onSucces = (result) => {	
			GameController.Instance.user.Reload(()=>{
				apiComplete = true;
			});
		};
		// Moves to checkpoint 1 with two fixed integers passed to UserTutorialStatusModel.Update;
		// completion waits for the user reload, not just for the response.
		UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_1, (int?)100103, (int?)1, null, onSucces, null);
		while(!apiComplete){
			yield return null;
		}
		// Characters and parties are refetched and polled until non-null; a list already present
		// from before the call ends the wait at once.
		UserCharacterModel.ShowOwn(models => {
			GameController.Instance.user.characters = models;
		});
		while (GameController.Instance.user.characters == null)
		{
			yield return null;
		}
		
		UserPartyModel.ShowOwn(userParties => {
			GameController.Instance.user.parties = userParties;
		});
		while (GameController.Instance.user.parties == null)
		{
			yield return null;
		}
	}

	//CheckPoint_1
	private IEnumerator BattleEnd(){
		// BattleEnd, GachaPlay and NameInput share one pattern: request the next checkpoint, then
		// yield until the user model reload finishes.
		bool apiComplete = false;
		Action<UserTutorialStatusModel> onSucces = (result) => {
			GameController.Instance.user.Reload(()=>{
				apiComplete = true;
			});
		};
		
		UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_2, null, null, null, onSucces, null);
		while(!apiComplete){
			yield return null;
		}
	}
	
	//CheckPoint_2
	private IEnumerator GachaPlay(){
		bool apiComplete = false;
		Action<UserTutorialStatusModel> onSucces = (result) => {
			GameController.Instance.user.Reload(()=>{
				apiComplete = true;
			});
		};
		UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_3, null, null, null, onSucces, null);
		while(!apiComplete){
			yield return null;
		}
	}
	
	//CheckPoint_3
	private IEnumerator NameInput(){
		bool apiComplete = false;
		// Only at this step is the user id string sent, as the fourth Update argument.
		string user_id = GameController.Instance.user.id.ToString();
		Action<UserTutorialStatusModel> onSucces = (result) => {
			GameController.Instance.user.Reload(()=>{
				apiComplete = true;
			});
		};
		
		UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_4, null, null, user_id, onSucces, null);
		while(!apiComplete){
			yield return null;
		}
	}
	
	//CheckPoint_X : User遷移したらチュートリアル終了
	//指定した値にUserモデルの値を更新し、チュートリアルをスキップできる
	//Tutotialフローがどこから始まっても、終わる
	public IEnumerator TestAllSendTutorialAPI(){
		OperationLockManager.Instance.RequestOperationLock(gameObject);
		// The checks run in order and each reads the status afresh. If each reload updates it, a
		// user at 0 passes through all four steps (0, 10, 20, 30, then 40), while a user at 30
		// runs only NameInput.
		if (GameController.Instance.user.tutorial_status_id == (int)TutorialManager.TutorialState.CHECK_POINT_0)
		{
			yield return StartCoroutine(PrefectureSelect());
		}
		if (GameController.Instance.user.tutorial_status_id == (int)TutorialManager.TutorialState.CHECK_POINT_1)
		{
			yield return StartCoroutine(BattleEnd());
		}
		if (GameController.Instance.user.tutorial_status_id == (int)TutorialManager.TutorialState.CHECK_POINT_2)
		{
			yield return StartCoroutine(GachaPlay());
		}
		if (GameController.Instance.user.tutorial_status_id == (int)TutorialManager.TutorialState.CHECK_POINT_3)
		{
			yield return StartCoroutine(NameInput());
		}
		
		OperationLockManager.Instance.UnrequestOperationLock(gameObject);

		Debug.LogWarning("Force Exit Tutorial Success!!");
		SceneLoader.LoadLevel("Menu");
	}

	/// <summary>
	/// チュートリアルで必要なアイテムの必要個数
	/// </summary>
	public int loadItemNum
	{
		get
		{
			// Finished users need 0, checkpoint 1 needs 4, and every other unfinished state needs
			// 2.
			if (GameController.Instance.user.finishedMainTutorialFlow)
			{
				return 0;
			}
			if(tutorialState == TutorialManager.TutorialState.CHECK_POINT_1)
			{
				return 4;
			}
			return 2;
		}
	}

	/// <summary>
	/// ステータスを返します
	/// </summary>
	public TutorialManager.TutorialState tutorialState{
		get{ return GameController.Instance.user.tutorialState;}
	}
	
	/// <summary>
	/// メインチュートリアルを行なっている状態であればtrue
	/// </summary>
	public bool inMainTutorial
	{
		get
		{
			// Also false when no user model is loaded yet.
			return GameController.Instance.user != null && !GameController.Instance.user.finishedMainTutorialFlow;
		}
	}
	
	/// <summary>
	/// メインチュートリアルチェック
	/// </summary>
	public bool isMainTutorialOver
	{
		get
		{
			// True from checkpoint 4 onward; unlike inMainTutorial, it checks the state rather
			// than finishedMainTutorialFlow.
			return GameController.Instance.user != null &&
				(GameController.Instance.user.tutorialState >= TutorialManager.TutorialState.CHECK_POINT_4);
		}
	}
	
	public IEnumerator InitializeRoutine()
	{
		yield return StartCoroutine(_Initialize());
	}

	private IEnumerator _Initialize()
	{
		// Tutorial users finish the blocking preload before background preloading starts, while
		// other users go straight to background preloading.
		if(inMainTutorial)
		{
			yield return StartCoroutine(InitializeTutorialScene());
		}
		
		Debug.LogWarning ("Preload Start");
		
		AssetBundlePreloadManager.Instance.PreloadOnBackGround();
		
		yield break;
	}
	
	private IEnumerator InitializeTutorialScene()
	{
		// At checkpoint 1, characters and then parties are fetched, each polled until non-null,
		// and loading progress is reported after each.
		if(tutorialState == TutorialManager.TutorialState.CHECK_POINT_1)
		{
			UserCharacterModel.ShowOwn(models =>
			{
				GameController.Instance.user.characters = models;
			});
			
			while(GameController.Instance.user.characters == null)
			{
				yield return 0;
			}

			NowLoadingGUIController.Instance.Progress("GetUserCharacterModel");
			
			UserPartyModel.ShowOwn(userParties =>
			{
				GameController.Instance.user.parties = userParties;
			});
			
			while(GameController.Instance.user.parties == null)
			{
				yield return 0;
			}
			NowLoadingGUIController.Instance.Progress("GetUserPartyModel");
		}
		
		var assetsSelecter = FindObjectOfType(typeof(TutorialPreloadAssetsSelecter)) as TutorialPreloadAssetsSelecter;
		
		if(assetsSelecter == null)
		{
			// A tutorial scene without a TutorialPreloadAssetsSelecter stops initialization with
			// an exception.
			throw new UnityException("TutorialScene need TutorialPreloadAssetsSelecter");
		}
		
		AssetBundlePreloadManager.Instance.PreloadByNames(assetsSelecter.preloadAssets);
		
		// Waits until the named preload finishes, then one more frame before reporting progress.
		while(!AssetBundlePreloadManager.Instance.IsLoadEnd())
		{
			yield return 0;
		}
		
		yield return 0;
		
		NowLoadingGUIController.Instance.Progress("assetsSelecter.preloadAssets");
	}
	
	public void NextTutorialStep()
	{
		EnterTutorial();
	}
	
	//チュートリアル中の演出を持つオブジェクトに、演出開始の指示を行う。
	void EnterTutorial()
	{
		//各ステートのスタート
		if(!inMainTutorial)
		{
			return;
		}
		
		// Every active TutorialEventReceiver in the scene is told the current state.
		TutorialEventReceiver[] tutorialEventReceivers = FindObjectsOfType(typeof(TutorialEventReceiver)) as TutorialEventReceiver[];
		foreach(TutorialEventReceiver receiver in tutorialEventReceivers)
		{
			receiver.EnterTutorial(tutorialState);
		}
	}
	
	//デバッグ用、ステータスを一つ先に送る
	[ContextMenu("CompleteOneStep")]
	public void CompleteOneTutorialStep()
	{
		if(!inMainTutorial)
		{
			return;
		}
		
		// Exit goes to all receivers with the current state, then NextTutorialStep sends enter
		// using tutorialState as read at that moment.
		TutorialEventReceiver[] tutorialEventReceivers = FindObjectsOfType(typeof(TutorialEventReceiver)) as TutorialEventReceiver[];
		foreach(TutorialEventReceiver receiver in tutorialEventReceivers)
		{
			receiver.ExitTutorial(tutorialState);
		}
		
		NextTutorialStep();
	}
	
	// Tutorial用BattleSetting生成	
	public void OnTutorialBattleStart()
	{
		int mstStageId = -1;
		
		UserModel user = GameController.Instance.user;
		// The party and helper come from TutorialParameter, the first user party and the first
		// tutorial master entry, and are captured before the request so the callback can use them.
		UserPartyModel party = TutorialParameter.TutorialPositionUserPartyModel (TutorialParameter.Instance.partyPositionData, GameController.Instance.user.parties[0]);
		HelperModel helper = TutorialParameter.CreateHelperModel (TutorialParameter.Instance.helperData, Mst.Instance.mstTutorials[0].helper_mst_character_id);
		
		// The lock is held from the enemy request until the setting is built, and is released just
		// before BeginBattle.
		OperationLockManager.Instance.RequestOperationLock(gameObject);
		GetEnemiesData((data) => {
			ParseEnemyData(data.mst_character_enemies);
			//敵モデル取得してからバトルを開始
			BattleSetting setting = TutorialBattleStart(mstStageId, user, party, helper);
			OperationLockManager.Instance.UnrequestOperationLock(gameObject);
			GameController.Instance.BeginBattle(setting);
		});
		
		// Runs right after the request is sent, not when it completes.
		NowLoadingGUIController.Instance.Progress("GetEnemiesData");
	}
	
	private void GetEnemiesData(Action<TutorialCharacterEnemyModel> onSuccess = null, Func<HTTP, bool> onError = null)
	{
		WWWForm param = null;
		// Without a caller handler the error callback returns true; otherwise the caller's result
		// is passed through.
		Func<HTTP, bool> onErrorMethod = (http) => {
			if (onError != null)
			{
				return onError(http);
			}
			return true;
		};
		
		Net.HTTP.GetAndParse<TutorialCharacterEnemyModel>(ResourcePath, param, 
			(  model ) => { if( onSuccess != null ) { onSuccess(model); } return true; },
			null,
			onErrorMethod);
	}
	
	private void ParseEnemyData(object[][] data)
	{
		List<MstCharacterEnemy> enemyModels = new List<MstCharacterEnemy>();
		// Rows are converted in order, so mstCharacterEnemies keeps the order of data, and an
		// empty data array gives an empty array.
		foreach(object[] enemyData in data){
			MstCharacterEnemy model = MstCharacterEnemy.CreateMstCharacterEnemyFromFloatArray(enemyData);
			enemyModels.Add(model);
		}
		
		mstCharacterEnemies = enemyModels.ToArray();
	}
	
	public MstCharacterEnemy FindEnemyById(int id)
	{ 
		// Linear search that returns the first match by id, or null when nothing matches.
		for (int i = 0; i < mstCharacterEnemies.Length; i++) {
			MstCharacterEnemy enemy = mstCharacterEnemies [i];
			if(enemy.id == id){
				return enemy;
			}
		}
		
		return null;
	}
	
	private BattleSetting TutorialBattleStart(int mstStageId, UserModel user, UserPartyModel party
	                                   ,HelperModel helper)
	{			
		var model = CreateTutorialBattlesModel();
		return new BattleSetting(model, user, party, helper, false);
	}
	
	private TutorialStageBattlesModel CreateTutorialBattlesModel()
	{
		TutorialStageBattlesModel battleModel = new TutorialStageBattlesModel();
		StepsModel stepsModel = new StepsModel();
		
		List<StepPositionsModel> stepPositionsModels = new List<StepPositionsModel>();
		// Step positions are numbered from 1, while the stage steps below are indexed from 0.
		int index = 1;
		foreach(var stepPositionData in TutorialParameter.Instance.mstStepPositionsData)
		{
			stepPositionsModels.Add(TutorialParameter.CreateStepPositionsForParameter(stepPositionData, index));
			index++;
		}
		
		// StepsModel has slots step1 to step10, so more than 10 entries throw; with fewer, the
		// remaining slots stay unset, so 3 entries fill step1 to step3.
		if(stepPositionsModels.Count > 10)
		{
			throw new UnityException("StepPositionsModels Length may not exceed 10");
		}
		if(stepPositionsModels.Count > 0){
			stepsModel.step1 = stepPositionsModels[0];
		}
		if(stepPositionsModels.Count > 1){
			stepsModel.step2 = stepPositionsModels[1];
		}
		if(stepPositionsModels.Count > 2){
			stepsModel.step3 = stepPositionsModels[2];
		}
		if(stepPositionsModels.Count > 3){
			stepsModel.step4 = stepPositionsModels[3];
		}
		if(stepPositionsModels.Count > 4){
			stepsModel.step5 = stepPositionsModels[4];
		}
		if(stepPositionsModels.Count > 5){
			stepsModel.step6 = stepPositionsModels[5];
		}
		if(stepPositionsModels.Count > 6){
			stepsModel.step7 = stepPositionsModels[6];
		}
		if(stepPositionsModels.Count > 7){
			stepsModel.step8 = stepPositionsModels[7];
		}
		if(stepPositionsModels.Count > 8){
			stepsModel.step9 = stepPositionsModels[8];
		}
		if(stepPositionsModels.Count > 9){
			stepsModel.step10 = stepPositionsModels[9];
		}
		
		MstStage mstStage = new MstStage();
		List<MstStageStep> mstStageSteps = new List<MstStageStep>();
		
		mstStage = TutorialParameter.CreateMstStageForParameter(TutorialParameter.Instance.mstStageData);
		
		int stageIndex = 0;
		foreach(var mstStepData in TutorialParameter.Instance.mstStepData)
		{
			// Each stage step is built from the first tutorial master entry and its 0-based
			// position.
			mstStageSteps.Add(TutorialParameter.CreateMstStageStepForParameter(mstStepData, Mst.Instance.mstTutorials [0], stageIndex));
			stageIndex++;
		}
		
		battleModel.Initialize(mstStage, mstStageSteps.ToArray(), stepsModel);
		
		return battleModel;
	}
}
