/*
 * An empty MonoBehaviour component; attaching it adds no behaviour or data.
 */
using UnityEngine;

namespace TanksMP
{
	public class UnityAdsManager : MonoBehaviour
	{

	}
}
