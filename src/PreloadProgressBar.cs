/*
 * Shows preload progress as a slider and a whole-number percentage. Initialize adds to the count
 * of registered loads, Progress counts one finished load, and both redraw. Counts only grow, so
 * repeated Initialize calls accumulate.
 */
using UnityEngine;

public class PreloadProgressBar : ViewController {
	[SerializeField]
	private UISlider loadingSlider;
	
	[SerializeField]
	private UILabel messageLabel;
	
	private int registedCount;
	
	private int loadedCount;

	public void Initialize(int num)
	{
		registedCount += num;
		UpdateVisual();
	}

	/// <summary>
	/// 進行度更新
	/// </summary>
	public void Progress() {
		loadedCount++;
		UpdateVisual();
	}
	
	
	/// <summary>
	/// 見た目の更新
	/// </summary>
	private void UpdateVisual() {
		messageLabel.text = string.Format("{0}%", (int)(loadedRate * 100));
		loadingSlider.value = loadedRate;
	}
	
	/// <summary>
	/// 読み込まれた率を返却
	/// </summary>
	/// <value>The loaded rate.</value>
	public float loadedRate {
		get {
			// Until something is registered, the bar stays at the initial 20%.
			if (registedCount == 0) {
				return this.initialRate;
			}
			// The loaded share is mapped onto the range above the initial rate. For example, 3 of
			// 6 loaded gives 0.5 * 0.8 + 0.2 = 0.6, shown as 60%. Clamping keeps extra Progress
			// calls at 100%.
			float r = (float)loadedCount / (float)registedCount;
			r *= (1 - this.initialRate);
			r += this.initialRate;
			return Mathf.Clamp01(r);
		}
	}
	
	/// <summary>
	/// 初期ロード率
	/// </summary>
	/// <value>The inital rate.</value>
	private float initialRate { get { return 0.2f; } }
}
