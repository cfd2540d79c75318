using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// Powerup shield.
	/// Give player's tank a spherical shield around him.
	/// </summary>
	public class PowerupShield : Powerup
	{

		#region VARIABLES

		public int amount = 3;		// amount of shield

		#endregion



		
		/// <summary>
		/// Apply the specified powerup to player.
		/// </summary>
		public override bool Apply (Player p)
		{
			// Returning true means any player touching this pickup consumes it.
			return true;
		}

	}

}
