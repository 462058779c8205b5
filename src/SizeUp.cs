using UnityEngine;

/// <summary>
/// Keeps the object at ratio times its starting scale, reapplied after animations each frame.
/// </summary>
public class SizeUp : MonoBehaviour {
	Vector3 iniScale;
	public float ratio = 2f;
	// Use this for initialization
	void Start () {
		iniScale = transform.localScale;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		transform.localScale = iniScale * ratio;
	}
}
