/*
 * While the player is inside this trigger, its rigidbody is non-kinematic so physics acts on it.
 * Leaving makes it kinematic again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Obstacle : MonoBehaviour {
	void OnTriggerEnter(Collider hit) {
		if(hit.collider.gameObject.name == "player"){
			hit.collider.gameObject.GetComponent<Rigidbody>().isKinematic=false;
		}
	}
	void OnTriggerExit(Collider hit) {
		if(hit.collider.gameObject.name == "player"){
			
			hit.collider.gameObject.GetComponent<Rigidbody>().isKinematic=true;
		}
	}
}
