/*
 * Arranges three character sprites on an elliptical arc. Each sprite is placed by an angle in
 * degrees from 0 to 176, and 88 is the front, largest and fully opaque spot. Drags change the
 * angles directly, while swipes and arrow taps set flags. Each frame, Update steps the flagged
 * sprites and snaps a near-front sprite to the front when centering is requested. It then sets
 * each sprite's position, scale and alpha, wraps angles past either end, and reports a new front
 * member through the callback given to Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuHomeCharaMove : MonoBehaviour {

	/// <summary>
	/// Bounds of the arc: 0 and 176 are the two ends and 88 is the front. Update wraps a value past
	/// either end to the other end.
	/// </summary>
	public const float maxValue = 176f;
	public const float halfValue = 88f;
	public const float minValue = 0f;

	//インデックス
	private int _currentIndex;
	public int currentIndex {
		get { return _currentIndex; }
		private set { _currentIndex = value; }
	}
	/// <summary>
	/// Maps a sprite slot to a party member index as (index+2)%3. Slot 0 shows member 2, slot 1
	/// shows member 0, and slot 2 shows member 1.
	/// </summary>
	private int ChangeIndex(int index) {
		return (3+index-1)%3;
	}


	//ユニットスプライトリスト
	[SerializeField]
	private List<UI2DSprite> unitList;

	//初期位置（角度）
	private List<float> degreeList = new List<float>(){0f,halfValue,maxValue};

	//シンプルスワイプによる回転用の変数
	[SerializeField]
	private float degreeValue;
	/// <summary>
	/// One flag per sprite. Update keeps stepping a flagged sprite until it reaches the matching
	/// end of the range, then clears the flag.
	/// </summary>
	private List<bool> swipeRightFlagList = new List<bool>(){false,false,false}; 
	private List<bool> swipeLeftFlagList = new List<bool>(){false,false,false}; 

	//ドラッグによる回転用の変数
	[SerializeField]
	private float degreeValue_drag;
	/// <summary>
	/// Holds the last drag phase. It is reset to None when a drag ends, and OnFingerUp skips
	/// centering while it is None.
	/// </summary>
	private ContinuousGesturePhase dragPhase;

	//自動センター復帰用
	private bool centerPositionFlag;

	//左右矢印のクリックフラグ
	private bool clickRightFlag;
	private bool clickLeftFlag;


	/**
	 *	初期化
	 */
	public void Initialize(UserPartyModel party, System.Action onChangeIndex) {
		this.onChangeIndex = onChangeIndex;

		// ユニットスプライトのセット
		for(int index=0; index<unitList.Count; index++) {
			var unitTexture = unitList[index];
			var i = ChangeIndex(index);
			// The sprite of an empty slot of a short party stays hidden.
			if(party.partyMembers.Length <= i || party.partyMembers[i] == null) {
				unitTexture.gameObject.SetActive(false);
				continue;
			}

			var mstCharacter = party.partyMembers[i].mstCharacter;

			// Load画像処理
			unitTexture.gameObject.SetActive(false);
			// The sprite stays hidden until its full icon has loaded. The callback then shows it
			// and sizes it to the texture's pixel size.
			StartCoroutine(mstCharacter.LoadFullIcon((fullIcon) => {
				unitTexture.gameObject.SetActive(true);
				unitTexture.sprite2D = fullIcon;
				unitTexture.MakePixelPerfect();
				return;
			}));
		}
	}	

	//回転するかドラッグをチェック
	public void OnCharaRotate(DragGesture gesture) {

		//各キャラクターの角度差指定
		var angleDiffList = new List<float>(){
			Mathf.Abs(degreeList[0]-degreeList[1]),
			Mathf.Abs(degreeList[1]-degreeList[2]),
			Mathf.Abs(degreeList[2]-degreeList[0])
		};
		// Holds the gap between each sprite and the one before it, for leftward drags.
		// angleDiffList instead pairs each sprite with the one after it.
		var angleDiffList2 = new List<float>(){
			Mathf.Abs(degreeList[0]-degreeList[2]),
			Mathf.Abs(degreeList[1]-degreeList[0]),
			Mathf.Abs(degreeList[2]-degreeList[1])
		};

		dragPhase = gesture.Phase;

		//ドラッグフェーズがMove時
		if(gesture.Phase == ContinuousGesturePhase.Updated) {

			clickRightFlag = false;
			clickLeftFlag = false;

			for(int index=0; index<unitList.Count; index++) {

				//右方向へのドラッグ
				if(gesture.DeltaMove.x > 0f) {

					//角度差が180度の場合
					if(angleDiffList[index] >= halfValue) {
						// A right drag lowers angles. A sprite moves if its gap to the next sprite
						// is at least 88, or if every gap is below 88.
						degreeList[index] -= degreeValue_drag;

					//角度差が180度以下の場合
					}else if(angleDiffList[0] < halfValue && angleDiffList[1] < halfValue && angleDiffList[2] < halfValue){
						degreeList[index] -= degreeValue_drag;
					}

				//左方向へのドラッグ
				}else if(gesture.DeltaMove.x < 0f) {

						//角度差が180度の場合
						if(angleDiffList2[index] >= halfValue) {
							degreeList[index] += degreeValue_drag;

						//角度差が180度以下の場合
						}else if(angleDiffList2[0] < halfValue && angleDiffList2[1] < halfValue && angleDiffList2[2] < halfValue){
							degreeList[index] += degreeValue_drag;
						}

				}
			}

		//ドラッグフェーズがEnd時
		}else if(gesture.Phase == ContinuousGesturePhase.Ended) {

			//キャラクターが正面付近の範囲内で止まっていたら、正面に画像を戻すフラグをtrue
			for(int index=0; index<unitList.Count; index++) {
				// If any sprite stops within 44 degrees of the front, Update is asked to center.
				if(degreeList[index] >= 44f && degreeList[index] <= 132f) {
					centerPositionFlag = true;
				}
			}

			// This overwrites the Ended phase stored above, so OnFingerUp returns early after a
			// finished drag.
			dragPhase = ContinuousGesturePhase.None;
		}
	}

	//指を離した時の処理
	public void OnFingerUp() {

		//ドラッグ中じゃなかったらReturn
		if(dragPhase == ContinuousGesturePhase.None) {
			return;
		}

		//ドラッグ終了時はReturn
		if(dragPhase == ContinuousGesturePhase.Ended) {
			return;
		}
		//左右矢印タップ時にReturn
		if( clickLeftFlag || clickRightFlag) {
			return;
		}

		//フリック回転中は戻す
		ClearSwipe();
		//ドラッグは真ん中に戻す
		centerPositionFlag = true;
	}

	//シンプルスワイプによる回転チェック
	public void OnCharaRotateSwipe(FingerGestures.SwipeDirection direction) {

		//左右矢印タップ時にReturn
		if( clickLeftFlag || clickRightFlag) {
			return;
		}
		for(int index=0; index<unitList.Count; index++) {

			// A right swipe can start only for a sprite below 88, and a left swipe only for one
			// above 88. A sprite that is already flagged is left as it is.
			if(direction == FingerGestures.SwipeDirection.Right && !swipeRightFlagList[index] && degreeList[index] < halfValue) {
				swipeRightFlagList[index] = true;

			}else if(direction == FingerGestures.SwipeDirection.Left && !swipeLeftFlagList[index] && degreeList[index] > halfValue) {
				swipeLeftFlagList[index] = true;
			}
		}
	}

	//キャラクターを正面にするための値を指定
	private void ResetPosition(int num) {
		// Puts sprite num at the front and the other two at the ends. For example, num 1 turns the
		// list into [176, 88, 0].
		degreeList[num] = halfValue;
		degreeList[(num+1)%3] = minValue;
		degreeList[(num+2)%3] = maxValue;
	}
	//右矢印タップ時
	public void OnCharaRotateRightTap() {

		clickRightFlag = true;
		clickLeftFlag = false;
		ClearSwipe();
		centerPositionFlag = false;
	}
	//左矢印タップ時
	public void OnCharaRotateLeftTap() {

		clickLeftFlag = true;
		clickRightFlag = false;
		ClearSwipe();
		centerPositionFlag = false;
	}
	//フリック回転上にある場合は戻す（元に戻す）
	private void ClearSwipe() {
		for(int i=0; i<swipeRightFlagList.Count; i++) {
			swipeRightFlagList[i] = false;
		}
		for(int i=0; i<swipeLeftFlagList.Count; i++) {
			swipeLeftFlagList[i] = false;
		}
	}


	/**
	 * オブジェクトのLocalPossitionを算出
	 */
	void Update () {

		//テスト用
		if(clickLeftFlag || clickRightFlag) {
			centerPositionFlag = false;
		}

		//----------------
		//	左右スワイプモード
		//----------------
		for(int index=0; index<unitList.Count; index++) {
			
			//角度加算
			if(swipeRightFlagList[index] && degreeList[index] > minValue) {

				// A right-swiping sprite also moves the sprite before it, (index+2)%3, by the same
				// step. Both keep moving until the flagged sprite reaches 0.
				degreeList[index] -= degreeValue;
				//１つ前を選択表示
				if(index == 0) {
					degreeList[2] -= degreeValue;
				}else if(index == 1) {
					degreeList[0] -= degreeValue;
				}else if(index == 2) {
					degreeList[1] -= degreeValue;
				}

			//シンプルスワイプによる回転するかをチェック
			}else {
				swipeRightFlagList[index] = false;
			}

			//角度減算
			if(swipeLeftFlagList[index] && degreeList[index] < maxValue) {

				// A left swipe moves the flagged sprite and the one after it, (index+1)%3, until
				// the flagged sprite reaches 176.
				degreeList[index] += degreeValue;
				//１つ前を選択表示
				if(index == 0) {
					degreeList[1] += degreeValue;
				}else if(index == 1) {
					degreeList[2] += degreeValue;
				}else if(index == 2) {
					degreeList[0] += degreeValue;
				}

			//シンプルスワイプによる回転するかをチェック
			}else {
				swipeLeftFlagList[index] = false;
			}
		}

		//----------------
		//	指を離した時に正面に戻す
		//----------------
		for(int index=0; index<unitList.Count; index++) {

			//スワイプ中じゃない
			if(!swipeRightFlagList[index] && !swipeLeftFlagList[index]) {

				//ドラッグモード 正面に戻す必要があり、戻ってない場合
				if(centerPositionFlag && degreeList[index] != halfValue) {

					//角度足す方向に移動（44 ~ 44+88）
					if(44f <= degreeList[index] && degreeList[index] < halfValue) {
						// Takes one step toward 88, then ResetPosition snaps all three angles so
						// this sprite sits exactly at the front. Sprites outside 44–132 are not
						// moved here.
						degreeList[index] += degreeValue;
						ResetPosition(index);

					//角度引く方向に移動（44+88 ~ 44+88+44）
					}else if(halfValue < degreeList[index] && degreeList[index] <= 132f) {
						degreeList[index] -= degreeValue;
						ResetPosition(index);
					}

				//ドラッグモード　もし、正面でストップしないといけない場合
				}else {
					// This branch runs when centering is not requested or this sprite already sits
					// at 88. Either way it ends the centering request.
					centerPositionFlag = false;
				}
			}
		}

		//角度差異
		var angleDiffList = new List<float>(){
			Mathf.Abs(degreeList[0]-degreeList[1]),
			Mathf.Abs(degreeList[1]-degreeList[2]),
			Mathf.Abs(degreeList[2]-degreeList[0])
		};
		var angleDiffList2 = new List<float>(){
			Mathf.Abs(degreeList[0]-degreeList[2]),
			Mathf.Abs(degreeList[1]-degreeList[0]),
			Mathf.Abs(degreeList[2]-degreeList[1])
		};

		//--------------
		//   右矢印タップによる回転
		//--------------

		for(int index=0; index<unitList.Count; index++) {

			//右矢印をタップし、各キャラクターの角度差が180度以上の場合
			if(clickRightFlag && angleDiffList[index] >= halfValue) {

				//typeに合わせて回転
				degreeList[index] -= degreeValue;

					//オブジェクトの位置に合わせてtypeが正面で止まるようにする
					if(Mathf.Abs(degreeList[index]-halfValue) < degreeValue) {
						// The arrow rotation stops once a moved sprite comes within one step of
						// 88. The angle itself is left where it is.
						clickRightFlag = false;
					}
			}

			//左矢印をタップし、各キャラクターの角度差が180度以上の場合
			if(clickLeftFlag && angleDiffList2[index] >= halfValue){

				//typeに合わせて回転
				degreeList[index] += degreeValue;

				//オブジェクトの位置に合わせてtypeが正面で止まるようにする
				if(Mathf.Abs(degreeList[index]-halfValue) < degreeValue) {
					clickLeftFlag = false;
				}
			}
		}
			
		//--------------
		//   各ユニットの位置・サイズ決定
		//--------------
		var radiusA = 460f;
		var radiusB = 160f;
		var degreeMaxScaleUp = 120f;
		var basePos = new Vector2(0f, -360f);
		for(int index=0; index<unitList.Count; index++) {

			//サイン・コサインにより位置取得
			var posR = degreeList[index] * Mathf.Deg2Rad;
			// At the front (88), scale and alpha are both 1. At either end (0 or 176), scale is 1
			// − 88/120 ≈ 0.27 and alpha is 0.
			var scale = 1f - Mathf.Abs(degreeList[index]-halfValue)/degreeMaxScaleUp;
			var visibility = 1f - Mathf.Abs(degreeList[index]-halfValue)/halfValue;
			// Places the sprite on an ellipse with radii 460 and 620 around basePos. At 88
			// degrees, x ≈ 16 and y ≈ −360 + 620 × 0.9994 ≈ 259.6.
			var pos = new Vector2(radiusA*Mathf.Cos(posR), (radiusA+radiusB)*Mathf.Sin(posR));

			// 表示位置・アルファ・サイズを設定
			unitList[index].transform.localPosition = basePos + pos;
			unitList[index].transform.localScale = scale * Vector3.one;
			unitList[index].color = new Color(1f, 1f, 1f, visibility);
		}

		for(int index=0; index<unitList.Count; index++) {
			//角度調整
			if(degreeList[index] > maxValue) {
				// Wrapping happens after positions are set. A sprite that overshoots is drawn at
				// the overshot angle for one frame, then jumps to the other end.
				degreeList[index] = minValue;
			}else if(degreeList[index] < minValue) {
				degreeList[index] = maxValue;
			}
		}

		// チェックするY座標の値
		var top = 259f; 

		// 最前面のオブジェクトを調べる
		for(int index = 0; index < unitList.Count; index++) {
			
			// 位置取得
			if(unitList[index].transform.localPosition.y >= top) {
				// y ≥ 259 holds only within about 3.3 degrees of 90, so only the front sprite
				// passes. Its slot is turned into a party index through ChangeIndex.
				var i = ChangeIndex(index);

				// The scan stops if the front member is unchanged. Otherwise currentIndex is
				// updated, the callback runs, and the scan carries on.
				if(currentIndex == i) break;

				currentIndex = i;

				if(onChangeIndex != null) {
					onChangeIndex();
				}
			}
		}
	}

	System.Action onChangeIndex;
}
