/*
 * Removes the score button, if the scene has one, whenever DataSet reports TStoreMode.
 */
using UnityEngine;

public class Rogopanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (GameObject.Find ("button_score")) {
						if (GameObject.Find ("DataSet").GetComponent<DataSet> ().TStoreMode) {
								Destroy (GameObject.Find ("button_score").gameObject);
						}
				}
	}
}
