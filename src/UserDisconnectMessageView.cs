/*
 * Fills a one-button message view when a player leaves a multiplayer battle. The message depends
 * on the battle's play mode and the kind of departure, and names are looked up in the player's own
 * party. The OK button removes the view.
 */
using UnityEngine;

/// <summary>
/// ユーザ切断メッセージ表示クラス
/// </summary>
public class UserDisconnectMessageView : ViewController
{
	[SerializeField] private UILabel messageLabel;

	/// <summary>
	/// Picks the message from the play mode and disconnect kind; returns false for the pairs that
	/// show no message.
	/// </summary>
	public bool Initialize(UserDisconnectMessageData data)
	{
		Battle battle = SingletonMonoBehaviour<BattleController>.Instance.battle;
		// Names are looked up by user id in the player's own party.
		Party party = battle.match.GetOwnParty ();

		string message = null;

		// VsCpu shows a message for all three kinds, VsPlayers only for a guest who left with a
		// takeover, and VsFriend for none.
		switch (battle.setting.multiPlayMode) {
			case MultiPlayController.Mode.VsCpu:
			switch (data.kind) {
				case UserDisconnectMessageData.Kind.GiveupHost:
					message =  string.Format (Localization.Get (LocalizationKey.BattleDisconnectHostGiveupQuest), party.FindUserById (data.leaveUserID).model.name);
					break;
				case UserDisconnectMessageData.Kind.DisconnectHost:
					message = string.Format (Localization.Get (LocalizationKey.BattleDisconnectHostConnectQuest), party.FindUserById (data.leaveUserID).model.name);
					break;
				case UserDisconnectMessageData.Kind.DisconnectGuest:
					// The guest message takes the leaving user's name first and the takeover
					// user's name second.
					message = string.Format (Localization.Get (LocalizationKey.BattleDisconnectGuestGiveup), party.FindUserById (data.leaveUserID).model.name,
						party.FindUserById (data.takeoverUserID).model.name);
					break;
				}
				break;

			case MultiPlayController.Mode.VsPlayers:
			switch (data.kind) {
				case UserDisconnectMessageData.Kind.DisconnectHost:
				case UserDisconnectMessageData.Kind.GiveupHost:
					return false; // メッセージを表示しないパターン
				case UserDisconnectMessageData.Kind.DisconnectGuest:
					message = string.Format (Localization.Get (LocalizationKey.BattleDisconnectGuestGiveup), party.FindUserById (data.leaveUserID).model.name,
						party.FindUserById (data.takeoverUserID).model.name);
					break;
				}
				break;

			case MultiPlayController.Mode.VsFriend:
			switch (data.kind) {
				case UserDisconnectMessageData.Kind.DisconnectHost:
				case UserDisconnectMessageData.Kind.DisconnectGuest:
				case UserDisconnectMessageData.Kind.GiveupHost:
					return false; // メッセージを表示しないパターン
				default:
					break;
				}
				break;
		}

		messageLabel.text = message;
		return true;
	}

	public void OnClickOKButton()
	{
		Remove ();
	}
}
