/*
 * Destroys its GameObject on the first frame when no particle system on it or its children is
 * still playing.
 */
using UnityEngine;

public class DestroyOnParticleFinish : MonoBehaviour
{
	ParticleSystem[] _particleSystems;
	void Start ()
	{
		_particleSystems = GetComponentsInChildren<ParticleSystem> ();
	}
	void Update ()
	{
		foreach (var particleSystem in _particleSystems) {
			if (particleSystem.isPlaying) {
				return;
			}
		}
		Destroy (gameObject);
	}
}
