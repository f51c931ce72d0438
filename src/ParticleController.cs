/*
 * Each LateUpdate pulls every live particle toward pointToMoveTo, and the slower a particle is,
 * the harder it is pulled. When the system is no longer alive, this GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParticleController : MonoBehaviour {

	private ParticleSystem p;
	private ParticleSystem.Particle[ ] particles;
	public RectTransform pointToMoveTo;
	
	// Use this for initialization
	void Start () {
		
		p = GetComponent<ParticleSystem>();
        // The buffer is sized once from maxParticles, so GetParticles never returns more than
        // that.
        particles = new ParticleSystem.Particle[p.maxParticles];
		
		// GetComponentInParent checks this GameObject before its parents and overwrites any value
		// set in the Inspector.
		pointToMoveTo = GetComponentInParent<RectTransform>();
		
		
	}//EOM

    void LateUpdate () {
		
		
		
		int count = p.GetParticles(particles);
		
		for(int i = 0; i < count; i++)
		{
	
			// Below speed 0.75, each frame closes deltaTime/0.4 of the remaining distance, about
			// 4% at 60 fps. Above 1.5, it closes deltaTime/2, about 0.8%.
			if(Vector3.Magnitude(particles[i].velocity) < 0.75)
			{
				 particles[i].position = Vector3.Lerp(particles[i].position, pointToMoveTo.position, Time.deltaTime / 0.4f);
			}
			else if(Vector3.Magnitude(particles[i].velocity) < 1.5)
			{
				 particles[i].position = Vector3.Lerp(particles[i].position, pointToMoveTo.position, Time.deltaTime / 0.8f);
			}
			else
			{
				particles[i].position = Vector3.Lerp(particles[i].position, pointToMoveTo.position, Time.deltaTime / 2.0f);
			}

		}//eofl
		
		// The changed positions only take effect once they are written back to the system.
		p.SetParticles (particles, count);
		
		if(!p.IsAlive())
		{
			Destroy(this.gameObject);
		}
		
	}//EOM
}
