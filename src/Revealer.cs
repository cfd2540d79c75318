/*
 * Plain data holder for one object's vision range, faction and upward vision; the constructor
 * overwrites the 6f range default.
 */
using UnityEngine;

public class Revealer
{
	public Revealer(float _VisionRange, int _Faction, float _UpVision, GameObject _RevealerObject)
	{
		VisionRange = _VisionRange;
		Faction = _Faction;
		UpVision = _UpVision;
		RevealerObject = _RevealerObject;
	}

	public float VisionRange = 6f;

	public int Faction;

	public float UpVision;

	public GameObject RevealerObject;
}
