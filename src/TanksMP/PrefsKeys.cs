namespace TanksMP
{
	/// <summary>
	/// Prefs keys.
	/// Holds all used player preference keys and their fields.
	/// </summary>
	public class PrefsKeys
	{

		#region VARIABLES

		/// <summary>
		/// Stored preferences are read back by these strings, so changing one drops saved values
		/// for that setting.
		/// </summary>
		public	const string	playerName		= "TM_playerName";
		public	const string	networkMode		= "TM_networkMode";
		public	const string	serverAddress	= "TM_serverAddress";
		public	const string	playMusic		= "TM_playMusic";
		public	const string	appVolume		= "TM_appVolume";
		public	const string	recordGame		= "TM_recordGame";
		public	const string	activeTank		= "TM_activeTank";

		#endregion

	}

}
