using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// Powerup base class.
	/// Generally respawns powerup after being destroyed.
	/// </summary>
	public class Powerup : MonoBehaviour
	{

		#region VARIABLES

		public AudioClip	useClip;	// sound to play upon use

		/* SPAWNING */
		[HideInInspector]public ObjectSpawner spawner;			// change these variables only for individual spawning
		
		#endregion



		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start ()
		{
			// The spawner is assigned from code and must be set before Start runs.
			spawner.obj = gameObject;
		}

		/// <summary>
		/// Sent when another object enters a trigger collider attached to this
		/// object.
		/// </summary>
		void OnTriggerEnter (Collider col)
		{
			// don't do anything if we are not server
			if (!PhotonNetwork.isMasterClient) return;

			// get player component
			GameObject go = col.gameObject;
			Player p = go.GetComponent<Player>();
			if (p == null) return;

			// apply and destroy
			if (Apply(p)) {
				// Destroy runs on every client only when Apply returns true; otherwise the pickup
				// stays in place.
				spawner.photonView.RPC("Destroy", PhotonTargets.All, new object[0]);
			}
		}

		/// <summary>
		/// Apply the specified powerup to player.
		/// </summary>
		public virtual bool Apply (Player p)
		{
			return false;
		}

		/// <summary>
		/// Raises the despawn event.
		/// </summary>
		void OnDespawn ()
		{
			// play sound
			if (useClip) AudioManager.Play3D (useClip, transform.position, 0);

			// set respawn timer
			spawner.SetRespawn (0f);
		}

	}

}
