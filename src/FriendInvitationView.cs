using System;
using UnityEngine;

/// <summary>
/// 友人招待ダイアログ: the player's code to hand to friends, and how many players have entered it.
/// </summary>
public class FriendInvitationView : NavigationView
{
	[SerializeField]
	private UILabel userCodeLabel;

	[SerializeField]
	private UILabel invitationNumberLabel;

	public void Initialize()
	{
		var user = GameController.Instance.user;
		userCodeLabel.text = user.code;

		// The list also holds the player's own invitation when he entered another's code; only those he sent are counted.
		StartCoroutine(FriendSearchView.GetUserInvitations(invitations =>
		{
			if (invitations == null) { return; }
			int count = Array.FindAll(invitations, invitation => invitation.from_user_id == user.id).Length;
			invitationNumberLabel.text = Localization.Format(LocalizationKey.FriendInvitationNumber, count);
		}, gameObject));
	}

	public void OnClickCloseButton()
	{
		Remove();
	}
}
