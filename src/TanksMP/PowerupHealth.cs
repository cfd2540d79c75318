using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// Powerup health.
	/// Gives player's tank additional health.
	/// </summary>
	public class PowerupHealth : Powerup
	{

		#region VARIABLES

		public int amount = 5;		// amount of health

		#endregion



		
		/// <summary>
		/// Apply the specified powerup to player.
		/// </summary>
		public override bool Apply (Player p)
		{
			int health = p.GetView().GetHealth();

			// The Inspector value is overwritten each time: maxHealth 10 gives 2.
			amount = (int)((int)p.maxHealth * 0.2f);

			if (health >= (int)p.maxHealth) return false;

			health = health + amount;

			// Caps the result at maxHealth, so 9 + 2 with maxHealth 10 gives 10.
			health = Mathf.Clamp(health, health, (int)p.maxHealth);



			p.GetView().SetHealth(health);

			return true;
		}

	}

}
