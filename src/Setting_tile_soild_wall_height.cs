/*
 * Randomizes a tile. Walls get a texture, sink by r times 0.1 and may spawn a MapCenter decoration
 * on top, while floors sink 0.3 to 0.45.
 */
using UnityEngine;

public class Setting_tile_soild_wall_height : MonoBehaviour {

	public bool floor;
	// Use this for initialization
	void Start () {
		if( !floor ) {
			int r = Random.Range(-6, 0);
			int c = 1;
			// r runs from -6 to -1: -6 gives texture 4, -5 and -4 give 3, -3 gives 2, and anything
			// else gives 1.
			if( r < -5 ) {
				c = 4;
			} else if( r < -3 ) {
				c = 3;
			} else if( r < -2 ) {
				c = 2;
			}
			renderer.material.SetTexture("_MainTex", Resources.Load("Map/tex_grass_" + c) as Texture);
			
			transform.position = transform.position + new Vector3(0, r*0.1f, 0);
			
			GameObject obj = GameObject.Find("MapCenter").GetComponent<MapCenter>().GetDecoObj();
			if( obj != null ) {
				Instantiate(obj, transform.position + new Vector3(0, 0.75f, 0), Quaternion.Euler(270, Random.Range(0, 4) * 90, 0));
			}
		} else {
			int r = Random.Range(-9, -5);
			transform.position = transform.position + new Vector3(0, r*0.05f, 0);
		}
	}
	
	
}
