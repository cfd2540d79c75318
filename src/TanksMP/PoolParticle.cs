using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// Used for each particle effect which needs to be pooled.
	/// Manages the delay before despawning them.
	/// </summary>
	public class PoolParticle : MonoBehaviour
	{

		#region VARIABLES

		/// <summary>
		/// Zero or less means Awake replaces it with the longest child particle duration.
		/// </summary>
		public float 				delay;			// delay until the particle is destroyed
		private	ParticleSystem[] 	pSystems;		// array of all child particle systems

		#endregion


		

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Awake ()
		{
			// get all particle systems in children
			pSystems = GetComponentsInChildren<ParticleSystem>();

			// A positive delay set in the Inspector is kept, and child durations are ignored.
			if (delay > 0) return;

			// register longest particle effect
			for (int i=0; i<pSystems.Length; i++) {
				ParticleSystem.MainModule main = pSystems[i].main;
				if (main.duration > delay) delay = main.duration;
			}
		}

		/// <summary>
		/// Raises the spawn event.
		/// </summary>
		void OnSpawn () {
			// set each particle system to random seed and play it
			for (int i=0; i<pSystems.Length; i++) {
				// The system must be stopped before its randomSeed can be changed; a new seed
				// keeps reused instances from repeating the same pattern.
				pSystems[i].Stop();
				pSystems[i].randomSeed = (uint)Random.Range(0, uint.MaxValue);
				pSystems[i].Play();
			}

			// start despawn timeout
			PoolManager.Despawn( gameObject, delay );
		}

	}

}
