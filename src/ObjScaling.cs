/*
 * Every LateUpdate resets the scale to the starting scale times ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjScaling : MonoBehaviour {
	public float ratio;
	Vector3 iniScale;

	void Start () {
		iniScale=transform.localScale;
	}
	void LateUpdate () {
		transform.localScale=iniScale*ratio;
	}
}
