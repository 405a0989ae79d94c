using UnityEngine;
using System.Collections;

// Attempts to fix particle pop in due to Unity's lazy assets loading.
// This script is *important* if you have a looping shuriken particle system that doesn't play due to assets loading,
// but don't use it for burst particle systems (a major performance hit).
public class CFX_ShurikenThreadFix : MonoBehaviour
{
	ParticleSystem[] systems;

	void OnEnable()
	{
		// Cached so WaitFrame turns on exactly the systems turned off here. Children added later
		// are not touched.
		systems = GetComponentsInChildren<ParticleSystem>();

		// Turn shuriken emission off until the next frame.
		foreach (var ps in systems)
			ps.enableEmission = false;

		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame()
	{
		// Waits one frame before emission is turned back on.
		yield return null;

		// Enable emission & play (to address a rare bug where the particles are turned off when the effect (e.g. muzzle flash) pops-up for the first time).
		foreach (var ps in systems)
		{
			ps.enableEmission = true;
			// Play(true) also starts the child systems.
			ps.Play(true);
		}
	}
}
