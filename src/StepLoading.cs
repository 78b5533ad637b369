/// <summary>
/// steploadingStep用のViewControllerクラス
/// </summary>
public class StepLoading : ViewController
{
	public static StepLoading Instance;

	private void Awake()
	{
		// Each Awake overwrites the static, so it refers to the last instance awakened.
		Instance = this;
	}
}
