/*
 * Defines a MonoBehaviour with no members, so it does nothing when attached.
 */
using UnityEngine;

namespace TanksMP
{
	public class UnityAnalyticsManager : MonoBehaviour
	{

	}
}
