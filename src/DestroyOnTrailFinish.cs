/*
 * Destroys its GameObject once every child particle system named "…Trail" has no particles left,
 * counted per frame.
 */
using UnityEngine;

public class DestroyOnTrailFinish: MonoBehaviour
{
	ParticleSystem[] _particleSystems;
	int _oldParticleCount;

	void Start ()
	{
		_particleSystems = GetComponentsInChildren<ParticleSystem> ();
	}
	void Update ()
	{
		int tmpOldCount = _oldParticleCount;
		_oldParticleCount = 0;

		foreach (var particleSystem in _particleSystems) {
			if (particleSystem.name.EndsWith ("Trail")) {
				_oldParticleCount += particleSystem.particleCount;

				if (particleSystem.particleCount > 0) {
					return;
				}
			}
		}

		// Destruction needs trail particles in the previous frame, so trails that never emitted
		// keep the object alive.
		if (tmpOldCount == 0) {
			return;
		}

		Destroy (gameObject);
	}
}
