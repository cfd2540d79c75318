// Stands in for the fog-of-war plug-in: revealers by faction (src's Revealer) and the shown faction; no rendering.
using System.Collections.Generic;
using UnityEngine;

public static class FogOfWar
{
	static readonly List<Revealer> revealers = new List<Revealer>();

	public static int RevealFaction { get; set; }

	static FogOfWar()
	{
		EngineHost.Resetting += () => { revealers.Clear(); RevealFaction = 0; };
	}

	public static void RegisterRevealer(Revealer revealer)
	{
		revealers.Add(revealer);
	}

	public static void UnRegisterRevealer(Revealer revealer)
	{
		revealers.Remove(revealer);
	}

	// 같은 진영의 revealer 시야(수평 거리) 안에 있으면 보인다.
	public static bool IsPositionRevealedByFaction(Vector3 position, int faction)
	{
		foreach (Revealer r in revealers)
		{
			if (r.Faction != faction || !r.RevealerObject.activeInHierarchy)
				continue;
			Vector3 p = r.RevealerObject.transform.position;
			float dx = p.x - position.x, dz = p.z - position.z;
			if (dx * dx + dz * dz <= r.VisionRange * r.VisionRange)
				return true;
		}
		return false;
	}
}

public class FogOfWarManager : MonoBehaviour
{
	public void ShowFaction(int faction)
	{
		FogOfWar.RevealFaction = faction;
	}
}
