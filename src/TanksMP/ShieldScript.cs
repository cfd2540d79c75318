using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// Shield script.
	/// Holds the shields functionality.
	/// </summary>
	public class ShieldScript : Photon.MonoBehaviour
	{

		#region VARIABLES

		[HideInInspector]public int ownerTeam;							// owner team
		public	float		despawnDelay	= 1f;						// delay before shield is removed
		public	AudioClip	explosionClip;								// clip to play when despawning
		public	GameObject	explosionFX;								// explosion FX prefab

		#endregion

		Color red = new Color(1f,0.5f,0.5f,0.5f);
		Color blue = new Color(0.5f,0.5f,1f,0.5f);

		

		[PunRPC]
		void RPC_Activate (int teamIndex)
		{
			// store owner team
			ownerTeam = teamIndex;
			// Only team indexes 0 and 1 change the layer; any other index keeps the prefab's
			// layer.
			if(ownerTeam == 0) this.gameObject.layer = (int)Layer.shieldRed;
			if(ownerTeam == 1) this.gameObject.layer = (int)Layer.shieldBlue;

			//Change this object color with myplayer team.
			if(GameManager.GetInstance().localPlayer != null)
				SetThisShieldColorWithMyTeamIndex(GameManager.GetInstance().localPlayer.GetView().GetTeam());
			
			// Only the owner removes the shield, because the removal is a network destroy. Invoke
			// finds Destroy by name, so renaming that method silently stops it.
			if (photonView.isMine) Invoke ("Destroy", despawnDelay);
		}

		public void SetThisShieldColorWithMyTeamIndex(int thisClientTeamIndex)
		{
			// Colors are relative to the local player: enemy shields show red, own team blue. The
			// first child must have a MeshRenderer.
			if(ownerTeam != thisClientTeamIndex){
				this.transform.GetChild(0).GetComponent<MeshRenderer> ().material.color = red;

			}else{
				this.transform.GetChild(0).GetComponent<MeshRenderer> ().material.color = blue;
			}
		}

		void Destroy ()
		{
			NetworkManagerCustom.pDestroy (photonView);
		}

	}

}
