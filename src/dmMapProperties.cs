/*
 * Per-map data: world materials, minimap sprite and size, and the fog-of-war manager.
 */
using UnityEngine;

public class dmMapProperties : MonoBehaviour
{
	public Material[] WorldMaterials;

	public Sprite MinimapSprite;

	public float MinimapWidth;

	public float MinimapHeight;

    public FogOfWarManager fogOfWarManager;
}
