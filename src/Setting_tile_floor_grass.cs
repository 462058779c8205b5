/*
 * Gives the tile a random floor texture, tex_grass_floor_1 through 7, on Awake.
 */
using UnityEngine;

public class Setting_tile_floor_grass : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		renderer.material.mainTexture = Resources.Load("Map/tex_grass_floor_" + Random.Range(1, 8)) as Texture;
	}
}
