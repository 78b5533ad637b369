/*
 * Shows a gauge by activating the first gaugeValue sprites and hiding the rest, e.g. 3 of 5
 * sprites lit. Setting the value redraws at once, and Start draws the initial value. A value of
 * zero or below hides all sprites.
 */
using UnityEngine;

public class RarityGauge : MonoBehaviour {

	[SerializeField]
	UISprite[] targetSprites;
	
	private int _gaugeValue;

	public int gaugeValue
    {
        get { return this._gaugeValue; }
        set
        {
            this._gaugeValue = value;
            this.UpdateVisual();
        }
    }

	// Use this for initialization
	void Start () {
		UpdateVisual();
	}

	private void UpdateVisual() {
		for(int i = 0; i < this.targetSprites.Length; i++) {
			if (i < gaugeValue) {
				this.targetSprites[i].gameObject.SetActive(true);
			} else {
				this.targetSprites[i].gameObject.SetActive(false);
			}
		}
	}
}
