/*
 * Declares a Unity component class in the TanksMP namespace that defines no fields or methods of
 * its own.
 */
using ExitGames.Client.Photon;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using TanksMP;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace TanksMP
{
    public class NetworkMigrationManagerCustom : MonoBehaviour
    {

    }
}
