using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// Powerup bullet.
	/// Changes and fills player's current bullet.
	/// </summary>
	public class PowerupBullet : Powerup
	{

		#region VARIABLES

		public int amount = 5;			// amount of bullets
		public int bulletIndex = 1;		// which bullet index

		#endregion




		/// <summary>
		/// Apply the specified powerup to player.
		/// </summary>
		public override bool Apply (Player p)
		{
			int ammoLeft = p.GetView().GetAmmo();
			int pBulletIndex = p.GetView().GetBullet();

			// A player already holding exactly this bullet type and amount leaves the pickup
			// untouched.
			if (ammoLeft == amount && pBulletIndex == bulletIndex) return false;

			// This replaces the current ammo and bullet type rather than adding to them.
			p.GetView().SetAmmo(amount, bulletIndex);

			return true;
		}

	}

}
