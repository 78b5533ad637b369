/*
 * Each frame while the particle system plays, kills the particles that lie outside the SkillArea
 * given to Initialize, testing against a circle, a box or the sector's polygon collider.
 */
using UnityEngine;

[RequireComponent (typeof(ParticleSystem))]
public class SkillParticleClipper : MonoBehaviour {

	public SkillArea area;
	
	ParticleSystem system;
	
	void Awake() {
		system = GetComponent<ParticleSystem>();
	}
	
	public void Initialize(SkillArea area) {
		this.area = area;
	}

	void Update() {
		if(!system.isPlaying) return;
		
		// なんか回転してると思い通りに動かないので諦めて実装
		ParticleSystem.Particle[] ps = new ParticleSystem.Particle[system.maxParticles];
	    int count = system.GetParticles(ps);
	    for(var i = 0; i < count; ++i) {
	        ParticleSystem.Particle cp = ps[i];
	        
	        // slowの設定だと0座標の粒子が出てしまうので0座標は無視する
	        if(Mathf.Approximately(cp.position.x, 0) && Mathf.Approximately(cp.position.y, 0) && Mathf.Approximately(cp.position.z, 0)) continue;
	        
	        if(area.primitive == SkillArea.ColliderPrimitive.Circle) {
				// The circle and box tests treat the particle position as relative to this
				// object's origin; for example, a 4 by 2 box keeps x within -2..2 and y within
				// -1..1.
				var distance = new Vector2(cp.position.x, cp.position.y).magnitude;
		        if(distance > area.radius) {
		            ps[i].lifetime = 0;
		        }
			} else if(area.primitive == SkillArea.ColliderPrimitive.Box) {
				var shape = new Rect(-area.sizeX/2, -area.sizeY/2, area.sizeX, area.sizeY);
				if(!shape.Contains(new Vector2(cp.position.x, cp.position.y))) {
					ps[i].lifetime = 0;
				}
			} else if(area.primitive == SkillArea.ColliderPrimitive.Sector) {
				// OverlapPoint takes world coordinates, so the particle position is first
				// transformed by this object. With no polygon collider, nothing is clipped.
				if(area.polygonCollider != null) if(!area.polygonCollider.OverlapPoint(transform.TransformPoint(cp.position)))  ps[i].lifetime = 0;
			}
	    }
	    system.SetParticles(ps, count);
	}
	
	void OnDrawGizmos() {
		if(area == null) return;
		
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		
		if(area.primitive == SkillArea.ColliderPrimitive.Circle) {
			Gizmos.DrawWireSphere(Vector3.zero, area.radius);
		} else if(area.primitive == SkillArea.ColliderPrimitive.Box) {
			Gizmos.DrawWireCube(Vector3.zero, new Vector3(area.sizeX, area.sizeY));
		}
	}
}
