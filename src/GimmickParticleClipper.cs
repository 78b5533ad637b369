/*
 * Kills newly emitted particles outside the gimmick's area. Each frame while playing, it reads the
 * live particles, sets lifetime to 0 for those younger than CONTAIN_CHECK_TIME whose x and y lie
 * outside the area, and writes them back.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class GimmickParticleClipper :MonoBehaviour {
	private GimmickArea area;
	private ParticleSystem system;
	private float CONTAIN_CHECK_TIME = 0.3f;

	private void Awake() {
		system = GetComponent<ParticleSystem>();
	}

	public void Initialize(GimmickArea area) {
		this.area = area;
	}

	private void Update() {
		if(!system.isPlaying || area == null) {
			return;
		}
		var particles = new ParticleSystem.Particle[system.maxParticles];
		int count = system.GetParticles(particles);
		
		// Only the live particles are read and written back.
		for(int index = 0; index < count; index++) {
			var particle = particles[index];
			//Rendererが切られているとき
			if(Mathf.Approximately(particle.position.x,0)) {
				if(Mathf.Approximately(particle.position.y,0)) {
					if(Mathf.Approximately( particle.position.z,0 )) {
						continue;
					}
				}
			}
			// Age is start lifetime minus remaining lifetime; e.g. 2.0 with 1.8 left is 0.2
			// seconds old, under 0.3, so it is checked.
			var lifetime = (particle.startLifetime - particle.lifetime);
			if(lifetime < CONTAIN_CHECK_TIME) {
				if(!area.IsContains(new Vector2(particle.position.x,particle.position.y) )) {
					// Writes into the array element, not the local copy, because Particle is a
					// struct.
					particles[index].lifetime = 0;
				}
			}
		}
		system.SetParticles(particles, count);
	}
}
