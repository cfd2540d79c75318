using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// UI billboard.
	/// Makes thr UI object face towards the players camera.
	/// </summary>
	public class UIBillboard : MonoBehaviour
	{

		#region VARIABLES
		
		private	Transform		camTrans;		// cached reference for main camera
		public	Transform[]		trans;
		public	bool			scaleWithDistance;
		public float			scaleMultiplier	= 1f;
		private float			size;

		#endregion


		void Awake ()
		{
			// get camera instance
			camTrans = Camera.main.transform;
		}

		/// <summary>
		/// Lates the update.
		/// Orientates the text in late update to always face the player.
		/// </summary>
		void LateUpdate ()
		{
			// look at camera plane and with user-set rotation
			for (int i=0; i<trans.Length; i++) {
				// Labels align with the camera's facing, not toward its position, so all labels
				// stay parallel to the screen.
				trans[i].LookAt(trans[i].position + camTrans.rotation * Vector3.forward, camTrans.rotation * Vector3.up);
			}

			if (scaleWithDistance == false) return;

			// scale according to distance
			size = (camTrans.position - transform.position).magnitude ;
			// Distance 20 with multiplier 1 gives a scale of 0.2.
			transform.localScale = Vector3.one * (size * (scaleMultiplier / 100f));
		}

	}

}
