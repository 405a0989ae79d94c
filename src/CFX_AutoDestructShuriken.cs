using UnityEngine;
using System.Collections;

// Automatically destroy the GameObject when the Particle System is not alive
[RequireComponent (typeof (ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;

	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive()
	{
		while(true)
		{
			// Polls every half second instead of every frame. IsAlive(true) also counts child
			// particle systems.
			yield return new WaitForSeconds(0.5f);
			if(!particleSystem.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					gameObject.SetActive(false);
				}
				else
					Destroy(gameObject);
				// Stops the coroutine so the object is deactivated or destroyed only once.
				break;
			}
		}
	}
}
