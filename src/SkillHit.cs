/*
 * Turns a skill's hit object into trigger reports. Initialize copies the parent behaviour's
 * SkillArea, shapes this object's collider from it, sets the layer from the owner's battle side
 * and hands the area to the SkillParticleClipper components on this object and below it. Each
 * overlapping collider goes to onTriggerEnter once until it leaves, and onDestroy reports
 * destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillHit : MonoBehaviour {

	protected UnitController owner;
	protected SkillBehaviour parentBehaviour;

	public System.Action<SkillHit, Collider2D> onTriggerEnter;
	public System.Action<SkillHit> onDestroy;

	public SkillArea area;

	private HashSet<Collider2D> _triggerHitList = new HashSet<Collider2D>();

	private SkillHitFilter hitFilter { get { return parentBehaviour.hitFillter; } }
	private SkillHitResult hitResult { get { return parentBehaviour.hitResult; } }
	
	public virtual void Initialize(UnitController ownerUnit, SkillBehaviour parent) {
		owner = ownerUnit;
		parentBehaviour = parent;
		area = parent.area;
		SkillArea.SetUpCollider(gameObject, area, true);
		Util.ChangeLayerFromBattleSide(gameObject, ownerUnit.unit.status.side);
		InitializeParticleClippers();
	}
	
	private void InitializeParticleClippers() {
		var pcs = GetComponentsInChildren<SkillParticleClipper>();
		var pc = GetComponent<SkillParticleClipper>();
		
		foreach(var nowPC in pcs) {
			nowPC.Initialize(area);
		}
		
		if(pc != null) {
			pc.Initialize(area);
		}
	}
	
	// 一度あたり判定内に入ったオブジェクトは対象外とする
	private void OnTriggerStay2D(Collider2D other) {
		if(!_triggerHitList.Contains(other)) {
			if (onTriggerEnter != null)
				onTriggerEnter(this, other);

			// The collider is recorded even with no listener set, so a collider already inside
			// when a handler is attached is reported only after it leaves and re-enters.
			_triggerHitList.Add(other);
		}
	}
	
	// onTriggerを抜けると再発動可能
	private void OnTriggerExit2D(Collider2D other) {
		if(_triggerHitList.Contains(other)) {
			_triggerHitList.Remove(other);
		}
	}

	private void OnDestroy() {
		if (onDestroy != null)
			onDestroy(this);
	}
}
