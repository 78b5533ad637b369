/*
 * Queues disconnect messages and shows them one at a time during battle. Enqueue drops messages in
 * solo quests and once the multiplayer data is gone. Each frame, Update shows the next queued
 * message only when no view is open and the battle is in the Selecting state. When a view
 * disappears, the busy flag is cleared and the view is destroyed, which lets the next message in.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユーザ切断メッセージ表示コントローラー
/// </summary>
public class UserDisconnectMessageViewController : SingletonMonoBehaviour<UserDisconnectMessageViewController>
{
	[SerializeField] private GameObject messageViewPrefab;

	/// <summary>
	/// True from Show until the view's disappear delegate runs.
	/// </summary>
	private bool dispView = false;
	private Queue<UserDisconnectMessageData> dataQueue = new Queue<UserDisconnectMessageData>();

	public void Enqueue(UserDisconnectMessageData data)
	{
		if (SingletonMonoBehaviour<BattleController>.Instance.battle.setting.questMode == QuestMode.Solo)
		{
			return; // 通常クエストではメッセージ表示不要（相手がいない）
		}

		if (SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.IsMultiplayDestroyed ())
		{
			return; // マルチ保持情報が消去された（クエストがクリアされた／相手が放棄し遅延処理となった）場合は切断メッセージ不要
		}

		dataQueue.Enqueue (data);
	}

	void Update()
	{
		if (dispView)
		{
			return;
		}

		if (!BattleStateCheck ())
		{
			return;
		}

		if (dataQueue.Count <= 0)
		{
			return;
		}

		// The view is created under this object with zero position and unit scale.
		GameObject obj = Instantiate (messageViewPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		var viewCtrl = obj.GetComponent<UserDisconnectMessageView> ();
		// Set before Show so that closing the view always frees the queue for the next message.
		viewCtrl.DidDisappearDelegate = (ViewController vc) => {
			dispView = false;
			Destroy(vc.gameObject);
		};

		// Dequeued before Initialize, so a message the view rejects is dropped and the next one is
		// tried on a later frame.
		UserDisconnectMessageData data = dataQueue.Dequeue ();

		if (!viewCtrl.Initialize (data))
		{
			Destroy (obj);
			return;
		}
		viewCtrl.Show ();
		dispView = true;
	}

	/// <summary>
	/// バトルシーン共通の条件チェック
	/// </summary>
	private bool BattleStateCheck()
	{
		if (SingletonMonoBehaviour<BattleController>.Instance == null)
		{
			return false;
		}

		Battle.State state = SingletonMonoBehaviour<BattleController>.Instance.state;
		// Messages wait in the queue until the battle is back in the Selecting state.
		if (state != Battle.State.Selecting)
		{
			return false;
		}

		return true;
	}
}
