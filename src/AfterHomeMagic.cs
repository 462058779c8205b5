using UnityEngine;

public class AfterHomeMagic : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Effect drifts upward at one unit per second and is removed after 5 s.
		Invoke("Die",5f);
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(0,1f * Time.deltaTime,0);
	}
	
	void Die(){
		Destroy(gameObject);
	}
}
