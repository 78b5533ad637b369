/*
 * Writes a page title to one or both labels and fires an Animator trigger that chooses a
 * title-only layout or a back-button layout. The first successful Initialize fires the entrance
 * trigger, and later calls fire the matching idle trigger.
 */
using UnityEngine;

public class PageTitleWidget : ViewController {

	/// <summary>
	/// This setter has no getter. It sets both labels, so either layout shows the same title.
	/// </summary>
	public string text {
		set {
			if (titleOnlyLabel != null) {
				titleOnlyLabel.text = value;
			}
			if (titleUseButtonLabel != null) {
				titleUseButtonLabel.text = value;
			}
		}
	}

	

	/**
	 * 画面遷移制御用ステート変化キーワード
	 **/
	const string TITLE_ONLY_STATE_NAME = "ShowTitleOnly";
	const string SHOW_BACK_BUTTON_STATE_NAME = "ShowBackButtonTitle";
	const string RESET_STATE_NAME = "ResetMode";
	const string IDLE_TITLE_ONLY_STATE_NAME = "ShowIdleTitleOnly";
	const string IDLE_BACK_BUTTON_STATE_NAME = "ShowIdleBackButtonTitle";

	[SerializeField]
	Animator animator;

	[SerializeField]
	bool useBackButton;

    [SerializeField]
    UILabel titleOnlyLabel;

    [SerializeField]
    UILabel titleUseButtonLabel;

    bool isInitialized;

	[SerializeField]
	bool autoInitialize = true;

	/// <summary>
	/// With autoInitialize on, both OnEnable and Start run Initialize. On the first enable,
	/// OnEnable fires the entrance trigger and Start then fires the idle one.
	/// </summary>
	private void OnEnable() {
		if (this.autoInitialize) {
			this.Initialize(this.useBackButton);	
		}
	}

	private void Start() {
		if (this.autoInitialize) {
			this.Initialize(this.useBackButton);	
		}
	}

    public void Initialize(string titleText, bool useBackButton = false)
    {
        this.text = titleText;
        Initialize(useBackButton);
    }

	public void Initialize(bool useBackButton = false) {
		// Any explicit call turns auto-initialization back on for later enables.
		autoInitialize = true;
		this.useBackButton = useBackButton;
		// Without an Animator, isInitialized is never set: the title text is still applied, but no
		// trigger fires.
		if (this.animator == null)
		{
			return;
		}

		if (!this.isInitialized)
		{
			// The parameter was just copied into the field, so both operands are equal here.
			if (useBackButton || this.useBackButton)
			{
				this.animator.SetTrigger(SHOW_BACK_BUTTON_STATE_NAME);
			}
			else
			{
				this.animator.SetTrigger(TITLE_ONLY_STATE_NAME);
			}
			this.isInitialized = true;
		}
		else
		{
			if (useBackButton || this.useBackButton) {
				this.animator.SetTrigger (IDLE_BACK_BUTTON_STATE_NAME);
			} else {
				this.animator.SetTrigger (IDLE_TITLE_ONLY_STATE_NAME);
			}
		}
	}
}
