/*
 * Returns a random decoration from decoObjList with a 39% chance (rolls 1 to 39 out of 0 to 99),
 * otherwise null.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapCenter : MonoBehaviour {

	public List<GameObject> decoObjList = new List<GameObject>();
	
	public GameObject GetDecoObj() {
		int Small =	0;
		int Mid	=	40;
		
		int random = Random.Range(0, 100);
		if( random > Small && random < Mid ) {
			return decoObjList[Random.Range(0, decoObjList.Count)];
		}
		return null;
	}
}
