/*
 * A dialog for entering an optional numeric code of exactly three digits. Start fills the labels
 * and hides the notice. ValidateInput shows the notice for bad input and sets password only when
 * the input is valid. Submit validates again, runs onClickSubmitButton and then goes back to the
 * previous view.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class EntryConditionDialog : NavigationView
{
	/// <summary>
	/// Despite the name, this is the exact length required, not only a maximum.
	/// </summary>
	private const int INPUT_MAX_LENGTH = 3;
	
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private UILabel noticeLabel;
	[SerializeField] private UIInput passwordContentInput;
	
	public MenuSceneGUIController guiController;

	public string title;
	public string description;
	public string notice;
	public string password;
	public HelpUrlParamType helpUrlParamType;

	public System.Action onClickSubmitButton;
	
	void Start()
	{
		// Null strings become empty labels.
		titleLabel.text = title != null ? title : string.Empty;
		descriptionLabel.text = description != null ? description : string.Empty;
		noticeLabel.text = notice != null ? notice : string.Empty;
		noticeLabel.gameObject.SetActive(false);
		
		passwordContentInput.onValidate = InputValidationUtil.Validate;
	}

	#region delegates
	public void OnClickSubmitButton()
	{
		// Invalid input keeps the dialog open. The callback runs before the close so it can still
		// read password.
		if (!Validate(passwordContentInput.value))
			return;
		
		if (onClickSubmitButton != null)
			onClickSubmitButton();
		
		CloseDialog();
	}
	
	public void OnClickCancelButton()
	{
		CloseDialog();
	}
	
	public void OnClickHelpButton()
	{
		System.Action<ViewController> onViewChangedDelegate = delegate(ViewController vc)
		{
			Destroy(vc.gameObject);
		};

		// A helpUrlParamType other than these three opens no help view.
		if (helpUrlParamType == HelpUrlParamType.DEFAULT)
		{
			this.guiController.ShowHelpView(HelpUrlList.RecruitPass, null, onViewChangedDelegate);
		}
		else if (helpUrlParamType == HelpUrlParamType.NationalRecruitPass)
		{
			this.guiController.ShowHelpView(HelpUrlList.NationalRecruitPass, null, onViewChangedDelegate);
		}
		else if (helpUrlParamType == HelpUrlParamType.FriendRecruitPass)
		{
			this.guiController.ShowHelpView(HelpUrlList.FriendRecruitPass, null, onViewChangedDelegate);
		}
	}

	public void ValidateInput()
	{
		var isValidate = Validate(passwordContentInput.value);
		noticeLabel.gameObject.SetActive(!isValidate);
		// Invalid input sets password to null. Empty input counts as valid, so it stores an empty
		// string.
		password = isValidate ? passwordContentInput.value : null;
	}
	#endregion
	
	private bool Validate(string inputContent)
	{
		// Empty input passes. Examples: "12" gives false, "123" gives true, "12a" gives false.
		if (inputContent == string.Empty)
		{
			return true;
		}
		if (inputContent != string.Empty && inputContent.Length != INPUT_MAX_LENGTH)
		{
			return false;
		}
		Regex regex = new Regex("^[0-9]+$");
		return regex.IsMatch(inputContent);
	}
	
	/// <summary>
	/// Goes back to the previous view, with no callbacks.
	/// </summary>
	private void CloseDialog()
	{
		this.guiController.onTransitionView = this.guiController.BackPreviousView;
		this.guiController.ChangeView(null, null);
	}
}
