/*
 * A missile skill hit. Initialize stores the owner and parent behaviour and sets the layer from
 * the owner's battle side. Each overlapping collider goes to onTriggerEnter once until it leaves,
 * and onDestroy reports destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillMissile : MonoBehaviour {

	protected UnitController owner;
	protected SkillBehaviour parentBehaviour;

	public System.Action<SkillMissile, Collider2D> onTriggerEnter;
	public System.Action<SkillMissile> onDestroy;

	private HashSet<Collider2D> _triggerHitList = new HashSet<Collider2D>();

	[SerializeField] bool rotateMissile;

	SkillHitFilter hitFilter { get { return parentBehaviour.hitFillter; } }
	SkillHitResult hitResult { get { return parentBehaviour.hitResult; } }

	/// <summary>
	/// Exposes the inspector flag read-only; this class never rotates the missile itself.
	/// </summary>
	public bool isRotateMissile { get { return rotateMissile; } }
	
	public virtual void Initialize(UnitController ownerUnit, SkillBehaviour parent) {
		owner = ownerUnit;
		parentBehaviour = parent;
		Util.ChangeLayerFromBattleSide(gameObject, ownerUnit.unit.status.side);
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
		// Removing the entry lets the same collider be reported again on its next overlap.
		if(_triggerHitList.Contains(other)) {
			_triggerHitList.Remove(other);
		}
	}

	void OnDestroy() {
		if (onDestroy != null)
			onDestroy(this);
	}
}
