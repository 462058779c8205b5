/*
 * Textures each wall by its distance from this object, using points of the sorted distList as band
 * thresholds.
 */
using UnityEngine;
using System.Collections.Generic;

public class Setting_TileLight : MonoBehaviour {

	public List<GameObject> wallList = new List<GameObject>();
	public List<float> distList = new List<float>();
	float dist1, dist2, dist3;
	
	// Use this for initialization
	void Start () {
		distList.Sort();
		// With 12 entries, the thresholds are elements 2, 3 and 9.
		dist1 = distList[distList.Count / 6];
		dist2 = distList[distList.Count / 4];
		dist3 = distList[distList.Count / 4 * 3];
		
		for( int i = 0; i < wallList.Count; i++) {
			float d = Vector3.Distance(transform.position, wallList[i].transform.position);
			// The nearest walls get grass_1, then grass_2; walls beyond dist3 get grass_4, and the
			// middle band gets grass_3.
			if( d < dist1 ) {
				wallList[i].renderer.material.SetTexture("_MainTex", Resources.Load("MapTexture/grass_1") as Texture);
			} else if( d < dist2 ) {
				wallList[i].renderer.material.SetTexture("_MainTex", Resources.Load("MapTexture/grass_2") as Texture);
			} else if( d > dist3 ) {
				wallList[i].renderer.material.SetTexture("_MainTex", Resources.Load("MapTexture/grass_4") as Texture);
			} else {
				wallList[i].renderer.material.SetTexture("_MainTex", Resources.Load("MapTexture/grass_3") as Texture);
			}
		}
	}
}
