/*
 * Draws a player-centred radar. On enable, a coroutine waits until SetMinimapProperties supplies
 * the player and creates the centre marker once. After half a second it builds one marker per
 * other "Player"-tagged object and starts an update loop that is cancelled with the player's
 * GameObject. The loop places each marker relative to the player, hides enemies beyond sight
 * range, turns the centre marker to the player's heading and scrolls the map image. Pressing Q
 * rebuilds the markers. otherGameObject and otherPoints are parallel lists: marker i belongs to
 * object i.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PigeonCoopToolkit.AllTheTags;
using TanksMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class dmMinimapScript : MonoBehaviour
{
	public static dmMinimapScript instance;

	public RectTransform point_Inst;

	public RectTransform myPoint_Inst;

	public Transform player;

	private List<GameObject> otherGameObject;

	private List<RectTransform> otherPoints;

	private RectTransform centerPoint;

	public string[] teamTagName;

	public Color[] teamColor;

	public float mySightRange;

	public float minimapRadius;

	public Image minimap;

	public float actualMapWidth;

	public float actualMapHeight;

	private float minimapWidth;

	private float minimapHeight;

	private float minimapRatio;

	public float offsetX;

	public float offsetY;

	public int myTeamIndex = -1;

	/// <summary>
	/// Guards the one-time setup, so enabling the component again does not create a second centre
	/// marker or replace the lists.
	/// </summary>
	private bool isFirst = true;

	public static dmMinimapScript GetInstance()
	{
		return dmMinimapScript.instance;
	}

	private IEnumerator<float> _WaitForInit()
	{
		// Polls every 0.1 s until a player is assigned.
		while (this.player == null)
		{
			yield return MovementEffects.Timing.WaitForSeconds(0.1f);
		}
		if (this.isFirst)
		{
			this.isFirst = false;
			this.centerPoint = UnityEngine.Object.Instantiate<RectTransform>(this.myPoint_Inst, new Vector3(0f, 0f, 0f), Quaternion.identity);
			this.centerPoint.SetParent(base.transform);
			this.centerPoint.localPosition = Vector2.zero;
			this.otherPoints = new List<RectTransform>();
			this.otherGameObject = new List<GameObject>();
			this.myTeamIndex = this.getTeam(this.player.gameObject);
			Color color = (this.myTeamIndex == -1) ? Color.white : this.teamColor[this.myTeamIndex];
			this.centerPoint.gameObject.GetComponent<Image>().color = Color.green;
			this.minimapWidth = this.minimap.rectTransform.sizeDelta.x;
			this.minimapHeight = this.minimap.rectTransform.sizeDelta.y;
			// The ratio is minimap width over world width. For example, a 200-unit-wide image for
			// a 400-unit map gives 0.5 UI units per world unit.
			this.ResetProperties();
		}
		yield return MovementEffects.Timing.WaitForSeconds(0.5f);
		this.AssignAgain();
		MovementEffects.Timing.RunCoroutine(this._Run().CancelWith(this.player.gameObject));
	}

	public void ResetProperties()
	{
		this.minimapRatio = this.minimapWidth / this.actualMapWidth;
		// SetNativeSize resizes the image to its sprite's pixel size. The ratio above was computed
		// from the size before this resize.
		this.minimap.SetNativeSize();
	}

	private void Awake()
	{
		dmMinimapScript.instance = this;
	}

	private void OnEnable()
	{
		MovementEffects.Timing.RunCoroutine(this._WaitForInit());
	}

	public void SetMinimapProperties(Transform _player, float _range)
	{
		this.player = _player;
		this.mySightRange = _range;
	}

	private IEnumerator<float> _Run()
	{
		while (true)
		{
			// World z becomes map x and negated world x becomes map y, so a world position with
			// x=3 and z=5 maps to (5, -3).
			Vector2 playerVector2 = new Vector2(this.player.transform.position.z, -this.player.transform.position.x);
			for (int i = 0; i < this.otherGameObject.Count; i++)
			{
				if (this.otherGameObject[i] == null)
				{
					continue;
				}
				if (this.otherGameObject[i].gameObject.activeInHierarchy)
				{
					// A marker is shown when the object is on another team but within sight range,
					// or on the same team, or its team is -1. The squared-distance comparison
					// avoids a square root.
					if ((this.myTeamIndex != this.getTeam(this.otherGameObject[i]) && (this.player.transform.position - this.otherGameObject[i].transform.position).sqrMagnitude < this.mySightRange * this.mySightRange) || this.myTeamIndex == this.getTeam(this.otherGameObject[i]) || this.getTeam(this.otherGameObject[i]) == -1)
					{
						if (!this.otherPoints[i].gameObject.activeInHierarchy)
						{
							this.otherPoints[i].gameObject.SetActive(true);
						}
						Vector2 otherVector2 = new Vector2(this.otherGameObject[i].transform.position.z, -this.otherGameObject[i].transform.position.x);
						// The offset is player minus other, clamped to length 20 and then scaled
						// by 3.5, so markers stay within 70 units of the centre. For example, (30,
						// 40) has length 50, clamps to (12, 16) and becomes (42, 56).
						this.otherPoints[i].localPosition = Vector2.ClampMagnitude(playerVector2 - otherVector2, 20f) * 3.5f;
						continue;
					}
				}
				// Inactive objects and out-of-range enemies reach this point and have their
				// markers hidden. Null objects were skipped above and keep their last state.
				if (this.otherPoints[i].gameObject.activeInHierarchy)
				{
					this.otherPoints[i].gameObject.SetActive(false);
				}
			}
			float angle = this.player.transform.localEulerAngles.y;
			// Heading maps to z-rotation as -(yaw - 90), so a yaw of 90 gives 0 and a yaw of 180
			// gives -90.
			this.centerPoint.localRotation = Quaternion.Euler(0f, 0f, -(angle - 90f));
			// Each axis uses the ratio plus its own offset. For example, z=10 with a ratio of 0.5
			// and offsetX of 0.1 puts the image at x = 6.
			this.minimap.rectTransform.localPosition = new Vector3(this.player.transform.position.z * (this.minimapRatio + this.offsetX), -this.player.transform.position.x * (this.minimapRatio + this.offsetY), 0f);
			yield return MovementEffects.Timing.WaitForSeconds(0.01f);
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Q))
		{
			this.AssignAgain();
		}
	}

	/// <summary>
	/// Returns 0 for a missing object or one without a PhotonView. In TeamDeathmatch it returns the
	/// view's team. In Zombie it returns 1 for zombies and 0 for everyone else. Any other mode
	/// yields 0, so all players then count as one team.
	/// </summary>
	private int getTeam(GameObject go)
	{
		if (!go || !go.GetPhotonView())
		{
			return 0;
		}
		int result = 0;
		if (PhotonNetwork.room.GetMode() == GameMode.TeamDeathmatch)
		{
			result = go.GetPhotonView().GetTeam();
		}
		if (PhotonNetwork.room.GetMode() == GameMode.Zombie)
		{
			if (go.GetPhotonView().GetIsZombie())
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
		}
		return result;
	}

	public void AssignAgain()
	{
		// The lists are created only in _WaitForInit, so a rebuild requested earlier, such as a Q
		// press, does nothing.
		if (this.otherPoints == null || this.otherGameObject == null)
		{
			return;
		}
		foreach (RectTransform otherPoint in this.otherPoints)
		{
			// Old markers are destroyed before rebuilding, so repeated rebuilds do not pile up UI
			// objects.
			UnityEngine.Object.Destroy(otherPoint.gameObject);
		}
		this.otherPoints.Clear();
		this.otherGameObject.Clear();
		this.myTeamIndex = this.getTeam(this.player.gameObject);
		ReadOnlyCollection<GameObject> players = Tags.FindGameObjectsWithTag("Player");
		for (int i = 0; i < players.Count; i++)
		{
			// The local player gets the centre marker, not a list entry.
			if (players[i] != this.player.gameObject)
			{
				this.otherGameObject.Add(players[i]);
			}
		}
		for (int j = 0; j < this.otherGameObject.Count; j++)
		{
			RectTransform otherPoint = UnityEngine.Object.Instantiate<RectTransform>(this.point_Inst, new Vector3(0f, 0f, 0f), Quaternion.identity);
			otherPoint.SetParent(base.transform);
			otherPoint.localPosition = Vector2.zero;
			int otherTeam = this.getTeam(this.otherGameObject[j]);
			// Markers are red for another team and green for the local player's team.
			otherPoint.gameObject.GetComponent<Image>().color = ((this.myTeamIndex != otherTeam) ? Color.red : Color.green);
			this.otherPoints.Add(otherPoint);
		}
		this.centerPoint.gameObject.GetComponent<Image>().color = Color.green;
	}
}
