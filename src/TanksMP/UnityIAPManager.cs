/*
 * Holds an inspector license-key string and a static purchase-failure event that takes a string.
 */
using System;
using UnityEngine;

namespace TanksMP
{
	public class UnityIAPManager : MonoBehaviour
	{
		public string googlePlayLicenseKey;

		public static event Action < string > purchaseFailedEvent;
	}
}
