/*
 * Extension methods on a Photon room that store game state in the room's custom properties under
 * fixed keys: start, round and general time, per-team size and score arrays, wave, mode, map, game
 * state and a few flags. Each getter casts the stored object straight to the expected type, so a
 * value of another type makes the cast throw. Each Add method reads the current value from the
 * local copy of the properties, changes it and writes the whole value back with
 * SetCustomProperties. Each Set method writes its value directly under the same key that its
 * getter reads.
 */
using ExitGames.Client.Photon;
using UnityEngine;

namespace TanksMP
{
    public static class RoomExtensions
    {
        public const short initialArrayLength = 2;

        //game room
        public const string starttime = "starttime";
        public const string roundtime = "roundtime";
        public const string time = "time";
        public const string size = "size";  //round win score
        public const string score = "score";
        public const string wave = "wave";  //only for zs
        public const string zsState = "zsState";  //only for zs
        public const string gameMode = "GameMode";

        public static int GetStartTime(this Room room)
        {
            return (int)room.CustomProperties[starttime];
        }

        /// <summary>
        /// Clamps the result at zero: a start time of 10 plus -15 stores 0.
        /// </summary>
        public static void AddStartTime(this Room room, int i)
        {
            int startTime = GetStartTime(room);
            startTime += i;
            if (startTime < 0)
            {
                startTime = 0;
            }

            room.SetCustomProperties(new Hashtable() { { starttime, startTime } });
        }

        public static void SetStartTime(this Room room, int i)
        {
            room.SetCustomProperties(new Hashtable() { { starttime, i } });
        }

        /// <summary>
        /// The mode is read from PhotonNetwork.room, the room the client is in, and not from the
        /// room argument.
        /// </summary>
        public static int GetRoundTime(this Room room)
        {
            // Team deathmatch always reports 0 and does not read the stored round time.
            if (PhotonNetwork.room.GetMode() == GameMode.TeamDeathmatch)
            {
                return 0;
            }
            else
            {
                return (int)room.CustomProperties[roundtime];
            }
        }

        /// <summary>
        /// Clamps at zero. In team deathmatch the base is 0, so adding -5 stores 0 and adding 20 stores 20.
        /// </summary>
        public static void AddRoundTime(this Room room, int i)
        {
            int t = GetRoundTime(room);
            t += i;

            if (t < 0)
            {
                t = 0;
            }

            room.SetCustomProperties(new Hashtable() { { roundtime, t } });
        }

        public static void SetRoundTime(this Room room, int i)
        {
            room.SetCustomProperties(new Hashtable() { { roundtime, i } });
        }

        public static int GetTime(this Room room)
        {
            return (int)room.CustomProperties[time];
        }

        /// <summary>
        /// Unlike the start and round time adders, this one does not clamp: a time of 3 plus -5
        /// stores -2.
        /// </summary>
        public static void AddTime(this Room room, int i)
        {
            int t = GetTime(room);
            t += i;
            room.SetCustomProperties(new Hashtable() { { time, t } });
        }

        public static void SetTime(this Room room, int i)
        {
            room.SetCustomProperties(new Hashtable() { { time, i } });
        }

        /// <summary>
        /// The stored array must already exist and teamIndex must be inside its bounds, or the
        /// index throws. Arrays are reference types, so the element is changed in the array object
        /// held in CustomProperties before the array is sent.
        /// </summary>
        public static void SetSize(this Room room, int teamIndex, int value)
        {
            int[] array = GetSize(room);
            array[teamIndex] = value;
            room.SetCustomProperties(new Hashtable() { { size, array } });
        }

        public static int[] GetSize(this Room room)
        {
            return (int[])room.CustomProperties[size];
        }

        /// <summary>
        /// Adds to one team's entry and returns the same array after the write. For example, [5, 3]
        /// with teamIndex 1 and value 2 becomes [5, 5].
        /// </summary>
        public static int[] AddSize(this Room room, int teamIndex, int value)
        {
            int[] array = GetSize(room);
            array[teamIndex] += value;
            room.SetCustomProperties(new Hashtable() { { size, array } });
            return array;
        }

        public static int GetWave(this Room room)
        {
            return (int)room.CustomProperties[wave];
        }

        public static void SetWave(this Room room, int val)
        {
            room.SetCustomProperties(new Hashtable() { { wave, val } });
        }

        /// <summary>
        /// Returns the new wave number, so a wave of 4 is stored and returned as 5.
        /// </summary>
        public static int AddWave(this Room room)
        {
            int value = GetWave(room);
            value++;
            room.SetCustomProperties(new Hashtable() { { wave, value } });
            return value;
        }

        public static ZSState GetZSState(this Room room)
        {
            return (ZSState)room.CustomProperties[zsState];
        }

        public static void SetZSState(this Room room, ZSState val)
        {
            room.SetCustomProperties(new Hashtable() { { zsState, val } });
        }

        /// <summary>
        /// Reads the "isAutoTeam" key, which no setter in this class writes.
        /// </summary>
        public static bool GetIsAutoTeam(this Room room)
        {
            return (bool)room.CustomProperties["isAutoTeam"];
        }

        public static string GetMasterName(this Room room)
        {
            return (string)(room.CustomProperties["masterName"]);
        }
        public static void SetMasterName(this Room room, string name)
        {
            room.SetCustomProperties(new Hashtable() { { "masterName", name } });
        }

        public static int[] GetScore(this Room room)
        {
            return (int[])room.CustomProperties[score];
        }

        /// <summary>
        /// Adds exactly one point to the given team. For example, [2, 1] with teamIndex 0 becomes
        /// [3, 1], and that array is returned.
        /// </summary>
        public static int[] AddScore(this Room room, int teamIndex)
        {
            int[] array = GetScore(room);
            array[teamIndex]++;

            room.SetCustomProperties(new Hashtable() { { score, array } });
            return array;
        }

        public static GameMode GetMode(this Room room)
        {
            return (GameMode)room.CustomProperties[gameMode];
        }

        public static void SetMode(this Room room, GameMode val)
        {
            room.SetCustomProperties(new Hashtable() { { gameMode, val } });
        }

        public static int GetMapNum(this Room room)
        {
            return (int)room.CustomProperties["MapNumber"];
        }

        public static void SetMapNum(this Room room, int val)
        {
            room.SetCustomProperties(new Hashtable() { { "MapNumber", val } });
        }

        /// <summary>
        /// This is the one getter here that accepts a null room. In that case it returns
        /// WaitForGameStartCondition instead of reading any property.
        /// </summary>
        public static GameStateForMaster GetGameState(this Room room)
        {
            if (room == null)
            {
                return GameStateForMaster.WaitForGameStartCondition;
            }

            return (GameStateForMaster)room.CustomProperties["GameState"];
        }

        public static void SetGameState(this Room room, GameStateForMaster val)
        {
            room.SetCustomProperties(new Hashtable() { { "GameState", val } });
        }

        /// <summary>
        /// Casts the stored flag to bool, so the "HasSpawnEnemy" key must hold a bool before this
        /// is called.
        /// </summary>
        public static bool GetHasSpawnEnemy(this Room room)
        {
            return (bool)room.CustomProperties["HasSpawnEnemy"];
        }

        public static void SetHasSpawnEnemy(this Room room, bool b)
        {
            room.SetCustomProperties(new Hashtable() { { "HasSpawnEnemy", b } });
        }
    }
}
