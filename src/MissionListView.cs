/*
 * Shows the player's daily and stationary missions in two tabs, with cleared missions listed first
 * and a reward button on each row. Initialize fetches both mission lists one after the other
 * behind an operation lock. UpdateView then builds rows from the lists kept on MenuController.
 * Claiming a reward sends the request and refreshes owned characters or items when the reward
 * contains them. It then removes the mission from the stored list, redraws the tab and opens a
 * dialog listing what was received. Row buttons are pooled and reused across redraws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionListView : NavigationView {
	#region reference
	public MenuSceneGUIController guiController;

	/// <summary>
	/// Holds the enum's default value until a tab button sets it; UpdateView treats any value other
	/// than Daily as the stationary tab.
	/// </summary>
	private UserMissionModel.UserMissionType tabState;

	[SerializeField]
	private UIWidget dailyTab;
	[SerializeField]
	private UIWidget stationaryTab;
	[SerializeField]
	private UIGrid uiGrid;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private Prefab missionListButtonPrefab;
	#endregion
	
	#region process
	/// <summary>
	/// Pool of row buttons created so far; rows beyond the current list length are hidden, not
	/// destroyed.
	/// </summary>
	private List<MissionListButton> buttonList = new List<MissionListButton>();
	private UserMissionModel[] selectMissionModels;
	
	#endregion
	
	public void Initialize() {
		StartCoroutine(CallMissionGetAPI());
	}

	private IEnumerator CallMissionGetAPI() {
		// The lock is held across both requests and released once, either on the first request's
		// error or after the second request ends.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
		bool isFinish = false;
		bool isError = false;
		
		// The models passed to these callbacks are not used here; UpdateView reads the lists from
		// MenuController instead.
		UserMissionModel.GetUserMission(UserMissionModel.UserMissionType.Daily, delegate(UserMissionModel[] models) {
			isFinish = true;
		}, delegate() {
			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
			isError = true;
			return true;
		});

		while (!isFinish && !isError) {
			yield return null;
		}
		if (isError) {
			yield break;
		}
		
		isFinish = false;
		
		UserMissionModel.GetUserMission(UserMissionModel.UserMissionType.Stationary, delegate(UserMissionModel[] models) {
			isFinish = true;
		}, delegate() {
			isError = true;
			return true;
		});
		
		while (!isFinish && !isError) {
			yield return null;
		}

		// Released before the error check, so a failure of the second request also clears the
		// lock.
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
		
		if (isError) {
			yield break;
		}
		UpdateView();
	}

	private void UpdateView() {
		if (tabState == UserMissionModel.UserMissionType.Daily) {
			selectMissionModels = SingletonMonoBehaviour<MenuController>.Instance.dailyMissionModels;
			dailyTab.gameObject.SetActive(true);
			stationaryTab.gameObject.SetActive(false);
		} else {
			selectMissionModels = SingletonMonoBehaviour<MenuController>.Instance.stationaryMissionModels;
			dailyTab.gameObject.SetActive(false);
			stationaryTab.gameObject.SetActive(true);
		}

		foreach (var button in buttonList) {
			button.gameObject.SetActive(false);
		}

		if (selectMissionModels == null) {
			return;
		}

		// A partition that keeps each group's original order: [A open, B cleared, C open] becomes
		// [B, A, C].
		var clearedModels = new List<UserMissionModel>();
		var untreatedModels = new List<UserMissionModel>();
		for (int i = 0; i < selectMissionModels.Length; i++) {
			if (selectMissionModels[i].cleared) {
				clearedModels.Add(selectMissionModels[i]);
			} else {
				untreatedModels.Add(selectMissionModels[i]);
			}
		}
		clearedModels.AddRange(untreatedModels);
		var sortedMissonModels = clearedModels.ToArray();

		for (int i = 0; i < sortedMissonModels.Length; i++) {
			MissionListButton button;
			// Reuses the pooled button at this index when one exists; otherwise it instantiates a
			// new row under the grid and adds it to the pool.
			if (buttonList.Count > i) {
				button = buttonList[i];
				button.gameObject.SetActive(true);
			} else {
				button = (MissionListButton)InstantiateView(uiGrid.gameObject, missionListButtonPrefab.gameObject);
				buttonList.Add(button);
			}
			UserMissionModel missionModel = sortedMissonModels[i];
			button.Initialize(missionModel, this, OnClickRewardButton);
		}

		// Runs after all rows are set so the grid layout matches the new row count, then resets
		// the scroll view position.
		uiGrid.Reposition();
		scrollView.ResetPosition();
	}

	#region UI Event
	
	public void OnClickBackButton() {
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView(null, null, false);
	}

	public void OnClickDailyButton() {
		tabState = UserMissionModel.UserMissionType.Daily;
		UpdateView();
	}

	public void OnClickStationaryButton() {
		tabState = UserMissionModel.UserMissionType.Stationary;
		UpdateView();
	}

	void OnClickRewardButton(UserMissionModel missionModel) {
		// A mission with a character reward sends no request when guiController reports that a
		// character can't be received now.
		if (missionModel.IsIncludeCharacterReward() && !guiController.VerifyCanGetCharacter()) {
			return;
		}

		int id;
		// Uses user_mission_id when present; otherwise the daily id, which must then have a value.
		if (missionModel.user_mission_id.HasValue) {
			id = missionModel.user_mission_id.Value;
		} else {
			id = missionModel.user_mission_daily_id.Value;
		}

		StartCoroutine(CallReceiveRewardAPI(id, delegate (UserRewardReceiveModel[] receiveModels) {
			// On success the claimed mission is removed from a copy of the shown list, and the
			// copy replaces the stored list for the current tab, so the following UpdateView no
			// longer lists it.
			var missionModels = new List<UserMissionModel>(selectMissionModels);
			missionModels.Remove(missionModel);
			if (tabState == UserMissionModel.UserMissionType.Daily) {
				SingletonMonoBehaviour<MenuController>.Instance.dailyMissionModels = missionModels.ToArray();
			} else {
				SingletonMonoBehaviour<MenuController>.Instance.stationaryMissionModels = missionModels.ToArray();
			}

			Action<ViewController> onStartCallback = delegate(ViewController vc) {
				var dialog = vc as ItemConfirmDialog;
				dialog.Initialize(new List<object>(receiveModels));
			};
			Action<ViewController> onDestroyCallback = delegate(ViewController vc) {
				Destroy(vc.gameObject);
			};
			UpdateView();
			guiController.ShowItemConfirmDialog(onStartCallback, onDestroyCallback);
		}));
	}

	public void OnClickHelpButton() {
		Action<ViewController> onDestroyCallback = delegate(ViewController vc) {
			Destroy(vc.gameObject);
		};
		guiController.ShowHelpView(HelpUrlList.Misson, null, onDestroyCallback);
	}
	
	#endregion

	#region API call
	
	/// <summary>
	/// Keeps the operation lock for the whole sequence: claim the reward, reload user characters if
	/// a character was received, reload user items if an item was received, then pass the received
	/// rewards to onFinish. Every error path releases the lock and ends without calling onFinish.
	/// </summary>
	private IEnumerator CallReceiveRewardAPI(int id, Action<UserRewardReceiveModel[]> onFinish) {
		{
			SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
			bool isFinish = false;
			bool isError = false;
			
			UserRewardReceiveModel[] rewardReceiveModels = null;
			UserMissionModel.PutReceiveReward(id, tabState, delegate(UserRewardReceiveModel[] models) {
				rewardReceiveModels = models;
				isFinish = true;
			}, delegate() {
				isError = true;
				return true;
			});

			while (!isFinish && !isError) {
				yield return null;
			}
		
			if (isError) {
				// Releases the operation lock before leaving.
				SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
				yield break;
			}
			
			if (UserRewardReceiveModel.ContainCharacter(rewardReceiveModels)) {
				isFinish = false;
				
				SingletonMonoBehaviour<GameController>.Instance.user.ReloadUserCharacters(delegate(UserCharacterModel[] obj) {
					isFinish = true;
				}, _ => {	
					isError = true;
					return true;
				});
				
				while (!isFinish && !isError) {
					yield return null;
				}
				
				if (isError) {
					// Releases the operation lock before leaving.
					SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
					yield break;
				}
			}
			if (UserRewardReceiveModel.ContainItem(rewardReceiveModels)) {
				isFinish = false;
				
				UserItemModel.GetUserItem(delegate(UserItemModel[] obj) {
					SingletonMonoBehaviour<GameController>.Instance.user.items = obj;
					isFinish = true;
				},() => {
					// An item reload error is not released here; it falls through to the shared
					// release below and stops before onFinish.
					isError = true;
				});
				while (!isFinish && !isError) {
					yield return null;
				}
			}

			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

			if (isError) {
				yield break;
			}
			
			if (onFinish != null) {
				onFinish.Invoke(rewardReceiveModels);
			}
		}
	}
	#endregion
}
