/*
 * Drives a loading overlay that survives scene loads and turns a registered work count and a
 * completed count into a percentage label and a slider value, with a fixed share shown before any
 * work is done. Awake keeps the first instance in the static Instance and destroys any later copy.
 * Callers use Register with the number of steps, Progress once per finished step, and LoadEnd to
 * fill the bar and hide the overlay one frame later. Reset zeroes both counts and reactivates the
 * overlay. Tips are refreshed on Start and on each enable, and finger taps and drags spawn
 * particle prefabs at the touch point.
 */
using UnityEngine;
using System.Collections;

public class NowLoadingGUIController : ViewController {

	[SerializeField]
	private UILabel tipsTitleLabel;

	[SerializeField]
	private UILabel tipsBodyLabel;

	[SerializeField]
	private UILabel messageLabel;

	[SerializeField]
	private UISlider loadingSlider;

	[SerializeField]
	private UISprite forgroundSprite;

	[SerializeField]
	private TipsContainer tipsContainer;

	[SerializeField]
	private UILabel debugLoadingStateLabel;

	[SerializeField]
	private Prefab tapPointParticlePrefab;

	[SerializeField]
	private Prefab dragPointParticlePrefab;

	[SerializeField]
	private int dragInstanceFrame = 1;

	public static NowLoadingGUIController Instance;

	private int registedCount;

	private int loadedCount;

	private int dragInstanceFrameCount;

	public int GetRegistedCount() {
		return this.registedCount;
	}

	public int GetLoadedCount() {
		return this.loadedCount;
	}

	protected virtual float initialRate {
		get {
			return 0.2f;
		}
	}

	/// <summary>
	/// Maps progress into the range from initialRate to 1. With initialRate 0.2 and 3 of 4 steps
	/// done, the rate is 0.75 * 0.8 + 0.2 = 0.8. With nothing registered, only the initial share is
	/// shown. Clamp01 caps the value when Progress is called more times than were registered.
	/// </summary>
	public float loadedRate {
		get {
			if (this.registedCount == 0) {
				return this.initialRate;
			}

			float rate = (float)loadedCount / registedCount;
			rate *= (1.0f - this.initialRate);
			rate += this.initialRate;
			return Mathf.Clamp01(rate);
		}
	}

	public string message {
		set {
			messageLabel.text = value;
		}
	}

	protected float loadingSliderValue {
		get {
			return this.loadingSlider.value;
		}
		set {
			this.loadingSlider.value = value;
		}
	}

	void Awake() {
		if (Instance != null) {
			DestroyObject(this.gameObject);
		} else {
			Instance = this;

			DontDestroyOnLoad(this.gameObject);
		}
	}

	public void Reset() {
		registedCount = 0;
		loadedCount = 0;

		UpdateVisual();

		this.gameObject.SetActive(true);
	}

	protected virtual void Start() {
		UpdateTips();
		UpdateVisual();

		this.forgroundSprite.cachedGameObject.SetActive(false);
	}

	protected virtual void UpdateVisual() {
		messageLabel.text = string.Format("{0}%", (int)(loadedRate * 100));
		loadingSlider.value = loadedRate;
	}

	public void Register(int num) {
		registedCount += num;
	}

	public void Progress(string status = null) {
		loadedCount++;

		UpdateDebugVisual(status);

		UpdateVisual();
	}

	public void RaiseLoadedRate() {
		loadedCount = registedCount;

		UpdateVisual();
	}

	void UpdateTips() {
		TipsData data = tipsContainer.GetTip();

		tipsTitleLabel.text = data.title;
		tipsBodyLabel.text = data.body;
	}

	protected virtual void OnEnable() {
		UpdateTips();
	}

	void UpdateDebugVisual(string status) {
	}

	public void LoadEnd() {
		this.RaiseLoadedRate();

		StartCoroutine(_LoadEnd());
	}

	IEnumerator _LoadEnd() {
		yield return null;	// LoadLevelした直後の場合、1フレーム待たないとListener解除に失敗する

		this.gameObject.SetActive(false);
	}

    void OnFingerDown(FingerDownEvent e)
    {
        UIPanel panel = transform.GetComponent<UIPanel>();

        // The screen position goes through the NGUI camera into world space, then into the panel's
        // local space, so the particle child is placed under the finger.
        Vector3 startpos = UICamera.mainCamera.ScreenToWorldPoint(e.Position);
        Vector3 pos = panel.transform.InverseTransformPoint(startpos);
 
        GameObject point = Instantiate(tapPointParticlePrefab.gameObject) as GameObject;
        point.transform.parent = this.transform;
        point.transform.localPosition = pos;
    }

    public void OnDragFingerGesture(DragGesture gesture)
	{
        UIPanel panel = transform.GetComponent<UIPanel>();

        Vector3 startpos = UICamera.mainCamera.ScreenToWorldPoint(gesture.Position);
        Vector3 pos = panel.transform.InverseTransformPoint(startpos);

        GameObject point = null;

        if (dragInstanceFrame < 1)
        {
            dragInstanceFrame = 1;
        }
        // Spawns a drag particle only on every dragInstanceFrame-th drag callback. With 3, calls
        // 0, 3 and 6 create one. Values below 1 are raised to 1 just above, so the modulo never
        // divides by zero.
        if (dragInstanceFrameCount++ % dragInstanceFrame == 0)
        {
            point = Instantiate(dragPointParticlePrefab.gameObject) as GameObject;
            point.transform.parent = this.transform;
        }
        if (point != null)
        {
            point.transform.localPosition = pos;
        }
	}

}
