using UnityEngine;
using System;


namespace TanksMP
{
	/// <summary>
	/// Provides players with additional attributes for team setup, health etc
	/// </summary>
	public static class PlayerExtensions
	{
        /// <summary>
        /// Keys for the player's custom properties. Each Get/Set pair below must use the same key,
        /// and renaming a key breaks reads of values that clients have already stored.
        /// </summary>
        public const string performanceScore = "performanceScore";
        public const string timeForOrder = "timeForOrder";
        public const string team = "team";
        public const string health = "health";
        public const string shield = "shield";
        public const string ammo = "ammo";
        public const string bullet = "bullet";
        public const string hasInstantiate = "hasInstantiate";
        public const string isInBackground = "isInBackground";
        public const string WaitTimeForBackgroundPlayer = "WaitTimeForBackgroundPlayer";
        public const string isZombie = "isZombie";
        public const string currChar = "currChar";
        public const string currRifle = "currRifle";
        public const string currPistol = "currPistol";
        public const string currSniper = "currSniper";
        public const string currSM = "currSM";
        public const string currMachineGun = "currMachineGun";
        public const string rank = "rank";
        public const string kill = "kill";
        public const string death = "death";
        public const string assist = "assist";
        public const string nation = "nation";
        public const string ping = "ping";
        public const string order = "order";

        // FOR Disconnect Feature
        public static int GetWaitTimeForBackgroundPlayer(this PhotonView player)
        {
            return GetWaitTimeForBackgroundPlayer(player.owner);
        }

        public static int GetWaitTimeForBackgroundPlayer(this PhotonPlayer player)
        {
            // A missing key reads as 0, because Convert.ToInt32(null) returns 0.
            return Convert.ToInt32(player.CustomProperties[WaitTimeForBackgroundPlayer]);
        }

        public static void SetWaitTimeForBackgroundPlayer(this PhotonView player, int v)
        {
            player.owner.SetWaitTimeForBackgroundPlayer(v);
        }

        public static void SetWaitTimeForBackgroundPlayer(this PhotonPlayer player, int v)
        {
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { WaitTimeForBackgroundPlayer, v },
            };
            player.SetCustomProperties(props);
        }
        //--------------------


        public static bool GetIsInBackground(this PhotonView player)
        {
            return player.owner.GetIsInBackground();
        }

        public static bool GetIsInBackground(this PhotonPlayer player)
        {
            // A missing key reads as false, because Convert.ToBoolean(null) returns false.
            return Convert.ToBoolean(player.CustomProperties[isInBackground]);
        }

        public static void SetIsInBackground(this PhotonView player, bool b)
        {
            player.owner.SetIsInBackground(b);
        }

        public static void SetIsInBackground(this PhotonPlayer player, bool b)
        {
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { isInBackground, b },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// A null view gives an empty name rather than an exception.
        /// </summary>
        public static string GetName(this PhotonView player)
        {
            if (player == null)
            {
                return string.Empty;
            }
            return player.owner.NickName;
        }




        public static bool GetHasInstantiate(this PhotonView player)
        {
            if (player == null)
            {
                return false;
            }
            return player.owner.GetHasInstantiate();
        }

        public static bool GetHasInstantiate(this PhotonPlayer player)
        {
            if (player == null)
            {
                return false;
            }
            // Clear stores this value as byte 0, which Convert.ToBoolean also reads as false.
            return Convert.ToBoolean(player.CustomProperties[hasInstantiate]);
        }

        public static void SetHasInstantiate(this PhotonView player, bool b)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetHasInstantiate(b);
        }

        public static void SetHasInstantiate(this PhotonPlayer player, bool b)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { hasInstantiate, b },
            };
            player.SetCustomProperties(props);
        }


        public static bool GetIsZombie(this PhotonView player)
        {
            if (player == null)
            {
                return false;
            }
            return player.owner.GetIsZombie();
        }

        public static bool GetIsZombie(this PhotonPlayer player)
        {
            if (player == null)
            {
                return false;
            }
            // Clear stores this value as byte 0, which reads as false here.
            return Convert.ToBoolean(player.CustomProperties[isZombie]);
        }

        public static void SetIsZombie(this PhotonView player, bool b)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetIsZombie(b);
        }

        public static void SetIsZombie(this PhotonPlayer player, bool b)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { isZombie, b },
            };
            player.SetCustomProperties(props);
        }




        /// <summary>
        /// Returns the players team or zero if no team is set. Can be -1 for skipping
        /// </summary>
        public static int GetActualTeam(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetActualTeam();
        }

        /// <summary>
        /// Returns the players team or zero if no team is set. Can be -1 for skipping
        /// </summary>
        public static int GetActualTeam(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            // Clear stores team as the float -1f, which Convert.ToInt32 turns into -1. A missing
            // key reads as 0.
            return Convert.ToInt32(player.CustomProperties[team]);
        }

        /// <summary>
        /// Returns the players team or zero if no team is set
        /// </summary>
        public static int GetTeam(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetTeam();
        }

        /// <summary>
        /// Returns the players team or zero if no team is set
        /// </summary>
        public static int GetTeam(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            int t = Convert.ToInt32(player.CustomProperties[team]);
            if (t == -1) return -1;

            // This needs a joined room, because it dereferences PhotonNetwork.room.
            if (PhotonNetwork.room.GetMode() == GameMode.Zombie)
            {
                if (player.GetIsZombie())
                {
                    t = 1;// zombie team
                }
                else
                {
                    t = 0; //human team
                }
            }
            // This check comes after the Zombie check, but the two modes are separate values, so
            // at most one of them applies.
            if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
            {
                t = 0;
            }
            return t;
        }

        

        /// <summary>
        /// Sets the players performance score.
        /// </summary>
        public static void SetPerformanceScore(this PhotonView player, int score)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetPerformanceScore(score);
        }

        /// <summary>
        /// Sets the players performance score.
        /// </summary>
        public static void SetPerformanceScore(this PhotonPlayer player, int score)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { performanceScore, score },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Returns the players performance score.
        /// </summary>
        public static int GetPerformanceScore(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetPerformanceScore();
        }

        /// <summary>
        /// Returns the players performance score.
        /// </summary>
        public static int GetPerformanceScore(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            // Like the other getters, a key that was never set (Clear does not set it) reads 0.
            return Convert.ToInt32(player.CustomProperties[performanceScore]);
        }

        public static void SetTimeForOrder(this PhotonView player)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetTimeForOrder();
        }

        /// <summary>
        /// This stores the current network time. GetTimeForOrder can compare these stamps to order
        /// players, for example by join time.
        /// </summary>
        public static void SetTimeForOrder(this PhotonPlayer player)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { timeForOrder, PhotonNetwork.time },
            };
            player.SetCustomProperties(props);
        }

        public static float GetTimeForOrder(this PhotonView player)
        {
            if (player == null)
            {
                return 0f;
            }
            return player.owner.GetTimeForOrder();
        }

        public static float GetTimeForOrder(this PhotonPlayer player)
        {
            
            if (player == null)
            {
                return 0f;
            }
            // This parses through a string. A stored value that does not parse, or an absent key,
            // leaves 0. Clear stores -1f here.
            float _timeForOrder = 0f;
            float.TryParse(Convert.ToString(player.CustomProperties[timeForOrder]), out _timeForOrder);
            return _timeForOrder;
        }


        


		/// <summary>
		/// Sets the players team. Zero = no team, -1 = skips check (no friendly collision with other players)
		/// </summary>
		public static void SetTeam(this PhotonView player, int teamIndex)
		{
			if (player == null)
			{
				return;
			}
			player.owner.SetTeam(teamIndex);
		}

		/// <summary>
		/// Sets the players team. Zero = no team, -1 = skips check (no friendly collision with other players)
		/// </summary>
		public static void SetTeam(this PhotonPlayer player, int teamIndex)
		{
			if (player == null)
			{
				return;
			}
            var props = new ExitGames.Client.Photon.Hashtable()
			{
				{ team, teamIndex },
			};
			player.SetCustomProperties(props);
		}

		/// <summary>
		/// Returns the players health.
		/// </summary>
		public static int GetHealth(this PhotonView player)
		{
			if (player == null)
			{
				return 0;
			}
			return player.owner.GetHealth();
		}

		/// <summary>
		/// Returns the players health.
		/// </summary>
		public static int GetHealth(this PhotonPlayer player)
		{
			if (player == null)
			{
				return 0;
			}
			return Convert.ToInt32(player.CustomProperties[health]);
		}

        /// <summary>
        /// Sets the players health.
        /// </summary>
        public static void SetHealth(this PhotonView player, float value)
		{
			if (player == null)
			{
				return;
			}
			player.owner.SetHealth(value);
		}

		/// <summary>
		/// Sets the players health.
		/// </summary>
		public static void SetHealth(this PhotonPlayer player, float value)
		{
			if (player == null)
			{
				return;
			}
            var props = new ExitGames.Client.Photon.Hashtable()
			{
				{ health, value },
			};
			player.SetCustomProperties(props);
		}

        /// <summary>
        /// Returns the players ammo.
        /// </summary>
        public static int GetAmmo(this PhotonView player)
        {
            return player.owner.GetAmmo();
        }

        /// <summary>
        /// Returns the players ammo.
        /// </summary>
        public static int GetAmmo(this PhotonPlayer player)
        {
            return Convert.ToInt32(player.CustomProperties[ammo]);
        }

        public static void SetAmmo(this PhotonView player, int value, int index = -1)
        {
            player.owner.SetAmmo(value, index);
        }

        /// <summary>
        /// Ammo is stored as a byte, so values outside 0–255 wrap. For example, 300 becomes 44 and
        /// -2 becomes 254. The bullet index is written only when index is 0 or more, which is why
        /// the default -1 leaves it unchanged.
        /// </summary>
        public static void SetAmmo(this PhotonPlayer player, int value, int index = -1)
        {
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { ammo, (byte)value },
            };
            if(index >= 0)
            {
                props.Add(bullet, (byte)index);
            }
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// When the total reaches 0 or below, it stays at 0 and the bullet index is also reset to 0.
        /// For example, 2 - 5 returns and stores 0.
        /// </summary>
        public static int DecreaseAmmo(this PhotonView player, int value)
        {
            int totalAmmo = player.GetAmmo();
            totalAmmo = Math.Max(totalAmmo - value, 0);
            if (totalAmmo <= 0)
            {
                player.SetAmmo(totalAmmo, 0);
            }
            else
            {
                player.SetAmmo(totalAmmo);
            }


            return totalAmmo;
        }

        /// <summary>
        /// Returns the players bullet index.
        /// </summary>
        public static int GetBullet(this PhotonView player)
        {
            return player.owner.GetBullet();
        }

        /// <summary>
        /// Returns the players bullet index.
        /// </summary>
        public static int GetBullet(this PhotonPlayer player)
        {
            return Convert.ToInt32(player.CustomProperties[bullet]);
        }

        public static void SetBullet(this PhotonView player, int value)
        {
            player.owner.SetBullet(value);
        }

        public static void SetBullet(this PhotonPlayer player, int value)
        {
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { bullet, (byte)value },
            };
            player.SetCustomProperties(props);
        }

        public static void SetOrder(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetOrder(value);
        }

        /// <summary>
        /// Order is stored as a byte, so only 0–255 round-trips.
        /// </summary>
        public static void SetOrder(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { order, (byte)value },
            };
            player.SetCustomProperties(props);
        }

        public static int GetOrder(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetOrder();
        }

        public static int GetOrder(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[order]);
        }

        /// <summary>
        /// Sets the players kill.
        /// </summary>
        public static void SetKill(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetKill(value);
        }

        /// <summary>
        /// Sets the players kill.
        /// </summary>
        public static void SetKill(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { kill, (byte)value },
            };
            
            
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Add the players kill.
        /// </summary>
        public static void AddKill(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.AddKill(value);
        }

        /// <summary>
        /// Add the players kill.
        /// </summary>
        public static void AddKill(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }


            int kill_ = player.GetKill();
            kill_ += value;
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { kill, (byte)kill_ },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Add the players death.
        /// </summary>
        public static void AddDeath(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.AddDeath(value);
        }

        /// <summary>
        /// Add the players death.
        /// </summary>
        public static void AddDeath(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }


            int death_ = player.GetDeath();
            death_ += value;
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { death, (byte)death_ },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Add the players assist.
        /// </summary>
        public static void AddAssist(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.AddAssist(value);
        }

        /// <summary>
        /// Add the players assist.
        /// </summary>
        public static void AddAssist(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            int assist_ = player.GetAssist();
            assist_ += value;
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { assist, (byte)assist_ },
            };
            player.SetCustomProperties(props);
        }


        /// <summary>
        /// Sets the players current character.
        /// </summary>
        public static void SetCurrentCharacter(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetCurrentCharacter(value);
        }

        /// <summary>
        /// Sets the players current character.
        /// </summary>
        public static void SetCurrentCharacter(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { currChar, (byte)value },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Returns the players current character or -1 if no photonview is given
        /// </summary>
        public static int GetCurrentCharacter(this PhotonView player)
        {
            if (player == null)
            {
                return -1;
            }
            return player.owner.GetCurrentCharacter();
        }

        /// <summary>
        /// Returns the players current character or -1 if no photonplayer is given
        /// </summary>
        public static int GetCurrentCharacter(this PhotonPlayer player)
        {
            if (player == null)
            {
                return -1;
            }
            return Convert.ToInt32(player.CustomProperties[currChar]);
        }

        /// <summary>
        /// Sets the players current character's current rifle.
        /// </summary>
        public static void SetCurrentRifle(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetCurrentRifle(value);
        }

        /// <summary>
        /// Sets the players current character's current rifle.
        /// </summary>
        public static void SetCurrentRifle(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }



            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { currRifle, (byte)value },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Returns the current character's current rifle.
        /// </summary>
        public static int GetCurrentRifle(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetCurrentRifle();
        }

        /// <summary>
        /// Returns the current character's current rifle.
        /// </summary>
        public static int GetCurrentRifle(this PhotonPlayer player)
        {
            if(player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[currRifle]);
        }



        /// <summary>
        /// Sets the players current character's current pistol.
        /// </summary>
        public static void SetCurrentPistol(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetCurrentPistol(value);
        }

        /// <summary>
        /// Sets the players current character's current pistol.
        /// </summary>
        public static void SetCurrentPistol(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { currPistol, (byte)value },
            };
            player.SetCustomProperties(props);
        }
        
        /// <summary>
        /// Returns the current character's current pistol.
        /// </summary>
        public static int GetCurrentPistol(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetCurrentPistol();
        }

        /// <summary>
        /// Returns the current character's current pistol.
        /// </summary>
        public static int GetCurrentPistol(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[currPistol]);
        }



        /// <summary>
        /// Sets the players current character's current machineGun.
        /// </summary>
        public static void SetCurrentMachineGun(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetCurrentMachineGun(value);
        }

        /// <summary>
        /// Sets the players current character's current machineGun.
        /// </summary>
        public static void SetCurrentMachineGun(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { currMachineGun, (byte)value },
            };
            player.SetCustomProperties(props);
        }
        
        /// <summary>
        /// Returns the current character's current machineGun.
        /// </summary>
        public static int GetCurrentMachineGun(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetCurrentMachineGun();
        }

        /// <summary>
        /// Returns the current character's current machineGun.
        /// </summary>
        public static int GetCurrentMachineGun(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[currMachineGun]);
        }



        /// <summary>
        /// Sets the players current character's current SM.
        /// </summary>
        public static void SetCurrentSM(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetCurrentSM(value);
        }

        /// <summary>
        /// Sets the players current character's current SM.
        /// </summary>
        public static void SetCurrentSM(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { currSM, (byte)value },
            };
            player.SetCustomProperties(props);
        }
        
        /// <summary>
        /// Returns the current character's current SM.
        /// </summary>
        public static int GetCurrentSM(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetCurrentSM();
        }

        /// <summary>
        /// Returns the current character's current SM.
        /// </summary>
        public static int GetCurrentSM(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[currSM]);
        }



        /// <summary>
        /// Sets the players current character's current sniper.
        /// </summary>
        public static void SetCurrentSniper(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetCurrentSniper(value);
        }

        /// <summary>
        /// Sets the players current character's current sniper.
        /// </summary>
        public static void SetCurrentSniper(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { currSniper, (byte)value },
            };
            player.SetCustomProperties(props);
        }
        
        /// <summary>
        /// Returns the current character's current sniper.
        /// </summary>
        public static int GetCurrentSniper(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetCurrentSniper();
        }

        /// <summary>
        /// Returns the current character's current sniper.
        /// </summary>
        public static int GetCurrentSniper(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[currSniper]);
        }



        /// <summary>
        /// Returns the players kill.
        /// </summary>
        public static int GetKill(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetKill();
        }

        /// <summary>
        /// Returns the players kill.
        /// </summary>
        public static int GetKill(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[kill]);
        }

        /// <summary>
        /// Sets the players death.
        /// </summary>
        public static void SetDeath(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetDeath(value);
        }

        /// <summary>
        /// Sets the players death.
        /// </summary>
        public static void SetDeath(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { death, (byte)value },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Returns the players death.
        /// </summary>
        public static int GetDeath(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetDeath();
        }

        /// <summary>
        /// Returns the players death.
        /// </summary>
        public static int GetDeath(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[death]);
        }

        /// <summary>
        /// Sets the players assist.
        /// </summary>
        public static void SetAssist(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetAssist(value);
        }

        /// <summary>
        /// Sets the players assist.
        /// </summary>
        public static void SetAssist(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { assist, (byte)value },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Returns the players assist.
        /// </summary>
        public static int GetAssist(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetAssist();
        }

        /// <summary>
        /// Returns the players assist.
        /// </summary>
        public static int GetAssist(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[assist]);
        }

        /// <summary>
        /// Sets the players ping.
        /// </summary>
        public static void SetPing(this PhotonView player, int value)
        {
            if (player == null)
            {
                return;
            }
            player.owner.SetPing(value);
        }

        /// <summary>
        /// Sets the players ping.
        /// </summary>
        public static void SetPing(this PhotonPlayer player, int value)
        {
            if (player == null)
            {
                return;
            }
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { ping, (byte)value },
            };
            player.SetCustomProperties(props);
        }

        /// <summary>
        /// Returns the players ping.
        /// </summary>
        public static int GetPing(this PhotonView player)
        {
            if (player == null)
            {
                return 0;
            }
            return player.owner.GetPing();
        }

        /// <summary>
        /// Returns the players ping.
        /// </summary>
        public static int GetPing(this PhotonPlayer player)
        {
            if (player == null)
            {
                return 0;
            }
            return Convert.ToInt32(player.CustomProperties[ping]);
        }

        /// <summary>
        /// Sets all properties to its default state.
        /// </summary>
        public static void Clear(this PhotonView player)
        {
            player.owner.Clear();
        }

        /// <summary>
        /// Sets all properties to its default state.
        /// </summary>
        public static void Clear(this PhotonPlayer player)
        {
            var props = new ExitGames.Client.Photon.Hashtable()
            {
                { bullet, (byte)0 },
                { health, (byte)0 },
                { shield, (byte)0 },
                { rank, (byte)0 },
                { kill, (byte)0 },
                { death, (byte)0 },
                { assist, (byte)0 },
                { nation, (byte)0 },
                { order, (byte)0 },
                { timeForOrder, -1f },
                { team, -1f },
                { isZombie, (byte)0 },
                { hasInstantiate, (byte)0 }
            };

            player.SetCustomProperties(props);
        }
	}
}
