/*
 * A laser-shaped skill hit. Initialize takes the length from the parent's range, stretches the
 * BoxCollider2D and an optional visual to that length, and sets the layer from the owner's side.
 * Each overlapping collider goes to onTriggerEnter once until it leaves, and onDestroy reports
 * destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillLaser : MonoBehaviour {

	protected UnitController owner;
	protected SkillBehaviour parentBehaviour;

	public System.Action<SkillLaser, Collider2D> onTriggerEnter;
	public System.Action<SkillLaser> onDestroy;

	private HashSet<Collider2D> _triggerHitList = new HashSet<Collider2D>();

	[SerializeField]
	GameObject stretchableObject;

	public float length = 10f;

	SkillHitFilter hitFilter { get { return parentBehaviour.hitFillter; } }
	SkillHitResult hitResult { get { return parentBehaviour.hitResult; } }

	public virtual void Initialize(UnitController ownerUnit, SkillBehaviour parent) {
		owner = ownerUnit;
		parentBehaviour = parent;
		length = parent.range;
		SetUpCollider(gameObject, length);
		Util.ChangeLayerFromBattleSide(gameObject, ownerUnit.unit.status.side);
		UpdateStretchable();
	}

	void OnValidate() {
		length = Mathf.Clamp(length, 0f, float.MaxValue);
		SetUpCollider(gameObject, length);
		UpdateStretchable();
	}

	void UpdateStretchable() {
		if (stretchableObject != null)
			stretchableObject.transform.localScale = Vector3.one + Vector3.up * length - Vector3.up;
	}

	static void SetUpCollider(GameObject target, float length) {
		var col = target.GetComponent<BoxCollider2D>();
		Vector2 tsize = col.size;
		tsize.y = length;
		col.size = tsize;
		
		Vector2 tcenter = col.center;
		// Centring at half the length makes the box run outward from the origin; for example,
		// length 10 spans local y from 0 to 10.
		tcenter.y = length/2f;
		col.center = tcenter;
	}

	// 一度あたり判定内に入ったオブジェクトは対象外とする
	private void OnTriggerStay2D(Collider2D other) {
		if(!_triggerHitList.Contains(other)) {
			if (onTriggerEnter != null)
				onTriggerEnter(this, other);

			_triggerHitList.Add(other);
		}
	}
	
	// onTriggerを抜けると再発動可能
	private void OnTriggerExit2D(Collider2D other) {
		if(_triggerHitList.Contains(other)) {
			_triggerHitList.Remove(other);
		}
	}

	void OnDestroy() {
		if (onDestroy != null)
			onDestroy(this);
	}
}
