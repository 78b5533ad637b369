/*
 * Ties the settings controls to stored preferences. SystemSettingView calls Initialize, which sets
 * the sound sliders and the notification, cut-in and auto-battle toggles from their current
 * values; each OnValueChange handler then writes a change back. Volume goes through BgmManager and
 * SeManager when they exist, with PlayerPrefs as the fallback for reading. Cut-in and auto-battle
 * flags live in PlayerPrefs as 1 or 0, and push settings go to CyPushManager. The view sets its
 * isInitialized flag only after Initialize returns, and the notification handlers wait for that
 * flag, so their setup does not echo back to the manager.
 */
using UnityEngine;

public class SystemSettingContents : MonoBehaviour {

	/// <summary>
	/// Set only by Initialize; the notification handlers read its isInitialized flag, so Initialize
	/// must run before either handler fires.
	/// </summary>
	private SystemSettingView settingView;

	[SerializeField]
	private UISlider bgmSlider;

	[SerializeField]
	private UISlider seSlider;

	[SerializeField]
	private UIToggle	pushNotifyToggle;	//端末のPush通知ON/OFFトグルボタン

	[SerializeField]
	private UIToggle	pushNotifyDialogToggle;	//アプリ内でのお知らせ通知ON/OFFトグルボタン

	//カットイン
	[SerializeField]
	private UIToggle	turnCutinOwnToggle;		//味方のターン開始時
	[SerializeField]
	private UIToggle	skillCutinOwnToggle;	//味方のスキル発動時
	[SerializeField]
	private UIToggle	deadCutinOwnToggle;		//味方が撃破された時
	[SerializeField]
	private UIToggle	reviveCutinOwnToggle;	//味方が復活した時

	[SerializeField]
	private UIToggle	turnCutinAntiToggle;	//相手のターン開始時
	[SerializeField]
	private UIToggle	skillCutinAntiToggle;	//相手のスキル発動時
	[SerializeField]
	private UIToggle	deadCutinAntiToggle;	//相手が撃破された時
	[SerializeField]
	private UIToggle	reviveCutinAntiToggle;	//相手が復活した時

	[SerializeField]
	private UIToggle	autoBattleToggle;		//オート戦闘の有効/無効ボタン

	/// <summary>
	/// Initialize the specified view.
	/// </summary>
	/// <param name="view">View.</param>
	public void Initialize(SystemSettingView view) {
		settingView = view;
		InitBGMSlider();
		InitSESlider();
		InitPushNotificationSetting();
		InitCutinSetting();
		InitAutoBattleSetting();
	}

	public void OnValueChangeBGMSlider() {
		if ( BgmManager.instance != null ) {
			BgmManager.instance.soundVolume = bgmSlider.value;
			// A slider at zero also sets mute, so on the next Initialize the slider shows 0 from
			// the mute flag whatever volume is stored.
			BgmManager.instance.isMute = (bgmSlider.value <= 0f);
			BgmManager.instance.SaveVolume();
		}
	}
	public void OnValueChangeSESlider() {
		if ( SeManager.instance != null ) {
			SeManager.instance.soundVolume = seSlider.value;
			SeManager.instance.isMute = (seSlider.value <= 0f);
			SeManager.instance.SaveVolume();
		}
	}

	private void InitBGMSlider() {
		if ( BgmManager.instance != null ) {
			// A muted manager shows 0 rather than its volume; for example, volume 0.7 with mute
			// set gives a slider value of 0.
			bgmSlider.value = (BgmManager.instance.isMute) ? 0f : BgmManager.instance.soundVolume;
		}
		else {
			// With no manager, it reads PlayerPrefs instead and defaults to full volume 1,
			// unmuted, when the keys are absent.
			float	bgmVol = PlayerPrefs.GetFloat( "BGM", 1f );
			bool	isMute = (PlayerPrefs.GetInt( "BgmMute", 0 ) == 1);
			bgmSlider.value = (isMute) ? 0f : bgmVol;
		}
	}

	private void InitSESlider() {
		if ( SeManager.instance != null ) {
			// Same rules as InitBGMSlider, using the SE manager or the SE and SeMute keys.
			seSlider.value = (SeManager.instance.isMute) ? 0f : SeManager.instance.soundVolume;
		}
		else {
			float	seVol = PlayerPrefs.GetFloat( "SE", 1f );
			bool	isMute = (PlayerPrefs.GetInt( "SeMute", 0 ) == 1);
			seSlider.value = (isMute) ? 0f : seVol;
		}
	}

	/// <summary>
	/// プッシュ通知トグルボタン初期化
	/// </summary>
	private void InitPushNotificationSetting()
	{
		var isSupported = true;

		// Without a CyPushManager instance, both notification toggles are hidden and nothing else
		// about them is set.
		if(SingletonMonoBehaviour<CyPushManager>.Instance == null)
		{
			isSupported = false;
		}

		if(!isSupported)
		{
			if(pushNotifyToggle != null) {
				pushNotifyToggle.gameObject.SetActive(false);
			}
			if(pushNotifyDialogToggle != null) {
				pushNotifyDialogToggle.gameObject.SetActive(false);
			}
			return;
		}

		if(pushNotifyToggle != null) {
			pushNotifyToggle.gameObject.SetActive(true);
			// startsActive sets the state the toggle takes when it starts, here copied from the
			// manager's current notification setting.
			var toggle = pushNotifyToggle.gameObject.GetComponent<UIToggle>();
			toggle.startsActive = SingletonMonoBehaviour<CyPushManager>.Instance.isEnableNotifications;
		}

		if(pushNotifyDialogToggle != null) {
			pushNotifyDialogToggle.gameObject.SetActive(true);
			var toggle = pushNotifyDialogToggle.gameObject.GetComponent<UIToggle>();
			toggle.startsActive = SingletonMonoBehaviour<CyPushManager>.Instance.isEnableNotificationDialog;
		}
	}

	/// <summary>
	/// カットイントグルボタン初期化
	/// </summary>
	private void InitCutinSetting()
	{
		//味方
		if ( turnCutinOwnToggle != null ) {
			// A missing key defaults to 1, so every own-side cut-in reads as on when nothing is
			// stored; any stored value other than 1 reads as off.
			turnCutinOwnToggle.value = ( PlayerPrefs.GetInt("BattleCutinTurn_Own" , 1 ) == 1 )? true : false;
		}

		if ( skillCutinOwnToggle != null ) {
			skillCutinOwnToggle.value = ( PlayerPrefs.GetInt("BattleCutinSkill_Own" , 1 ) == 1 )? true : false;
		}

		if ( deadCutinOwnToggle != null ) {
			deadCutinOwnToggle.value = ( PlayerPrefs.GetInt("BattleCutinDead_Own" , 1 ) == 1 )? true : false;
		}

		if ( reviveCutinOwnToggle != null ) {
			reviveCutinOwnToggle.value = ( PlayerPrefs.GetInt("BattleCutinRevive_Own" , 1 ) == 1 )? true : false;
		}

		//敵
		if ( turnCutinAntiToggle != null ) {
			// The opponent's turn and skill cut-ins default to off (0), while its defeat and
			// revive cut-ins default to on (1).
			turnCutinAntiToggle.value = ( PlayerPrefs.GetInt("BattleCutinTurn_Anti" , 0 ) == 1 )? true : false;
		}

		if ( skillCutinAntiToggle != null ) {
			skillCutinAntiToggle.value = ( PlayerPrefs.GetInt("BattleCutinSkill_Anti" , 0 ) == 1 )? true : false;
		}

		if ( deadCutinAntiToggle != null ) {
			deadCutinAntiToggle.value = ( PlayerPrefs.GetInt("BattleCutinDead_Anti" , 1 ) == 1 )? true : false;
		}

		if ( reviveCutinAntiToggle != null ) {
			reviveCutinAntiToggle.value = ( PlayerPrefs.GetInt("BattleCutinRevive_Anti" , 1 ) == 1 )? true : false;
		}
	}

	private void InitAutoBattleSetting()
	{
		if ( autoBattleToggle != null ) {
			// Auto battle reads as off when the key has never been written.
			autoBattleToggle.value = ( PlayerPrefs.GetInt("BattleAutoEnable" , 0 ) == 1 )? true : false;
		}
	}

	/// <summary>
	/// Push通知ON/OFF ボタンのイベント
	/// </summary>
	public void OnValueChange_AndroidNotificationToggle()
	{
		// Ignores changes fired while the toggles are still being set up, before the owning view
		// marks itself initialized.
		if(!settingView.isInitialized) return;
		
		if(pushNotifyToggle == null) return;
		
		if(SingletonMonoBehaviour<CyPushManager>.Instance == null) return;

		var toggle = pushNotifyToggle;
		SingletonMonoBehaviour<CyPushManager>.Instance.SetEnableNotifications(toggle.value);
		Debug.Log("OnValueChange_AndroidNotificationToggle() : " + toggle.value);
	}

	/// <summary>
	/// 通知ダイアログ表示 ON/OFF ボタンのイベント
	/// </summary>
	public void OnValueChange_AndroidNotificationDialogToggle()
	{
		// Same guards as the push toggle handler, applied to the in-app notification dialog
		// setting.
		if(!settingView.isInitialized) return;
		
		if(pushNotifyDialogToggle == null) return;
		
		if(SingletonMonoBehaviour<CyPushManager>.Instance == null) return;
		
		var toggle = pushNotifyDialogToggle;
		SingletonMonoBehaviour<CyPushManager>.Instance.SetEnableNotificationDialog(toggle.value);
		Debug.Log("OnValueChange_AndroidNotificationDialogToggle() : " + toggle.value);
	}


	//カットインボタンのイベント
	//味方
	public void OnValueChange_TurnCutinOwn()
	{
		// Each cut-in handler writes 1 for on and 0 for off under the same key its Init reads, so
		// the next Initialize shows the saved state.
		if ( turnCutinOwnToggle != null ) {
			if ( turnCutinOwnToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinTurn_Own" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinTurn_Own" , 0 );
			}
		}
	}

	public void OnValueChange_SkillCutinOwn()
	{
		if ( skillCutinOwnToggle != null ) {
			if ( skillCutinOwnToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinSkill_Own" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinSkill_Own" , 0 );
			}
		}
	}

	public void OnValueChange_DeadCutinOwn()
	{
		if ( deadCutinOwnToggle != null ) {
			if ( deadCutinOwnToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinDead_Own" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinDead_Own" , 0 );
			}
		}
	}

	public void OnValueChange_ReviveCutinOwn()
	{
		if ( reviveCutinOwnToggle != null ) {
			if ( reviveCutinOwnToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinRevive_Own" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinRevive_Own" , 0 );
			}
		}
	}

	//敵
	public void OnValueChange_TurnCutinAnti()
	{
		// The opponent-side handlers follow the same rule; the differing Init defaults matter only
		// until one of these writes a value.
		if ( turnCutinAntiToggle != null ) {
			if ( turnCutinAntiToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinTurn_Anti" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinTurn_Anti" , 0 );
			}
		}
	}

	public void OnValueChange_SkillCutinAnti()
	{
		if ( skillCutinAntiToggle != null ) {
			if ( skillCutinAntiToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinSkill_Anti" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinSkill_Anti" , 0 );
			}
		}
	}

	public void OnValueChange_DeadCutinAnti()
	{
		if ( deadCutinAntiToggle != null ) {
			if ( deadCutinAntiToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinDead_Anti" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinDead_Anti" , 0 );
			}
		}
	}

	public void OnValueChange_ReviveCutinAnti()
	{
		if ( reviveCutinAntiToggle != null ) {
			if ( reviveCutinAntiToggle.value ) {
				PlayerPrefs.SetInt("BattleCutinRevive_Anti" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleCutinRevive_Anti" , 0 );
			}
		}
	}

	public void OnValueChange_AutoBattle()
	{
		// Stored under the key that InitAutoBattleSetting reads, as 1 or 0.
		if ( autoBattleToggle != null ) {
			if ( autoBattleToggle.value ) {
				PlayerPrefs.SetInt("BattleAutoEnable" , 1 );
			} else {
				PlayerPrefs.SetInt("BattleAutoEnable" , 0 );
			}
		}
	}
}
