/*
 * Destroys target after lifeTime seconds, when lifeTime is positive, and clears
 * DataSet.panelVanishing as it does. StartVanish sets that flag only once, guarded by vanishStart.
 */
using UnityEngine;

public class VanishObject : MonoBehaviour {
	public GameObject target;
	public float lifeTime;
	bool vanishStart;
	// Use this for initialization

	void Start () {
		if (lifeTime > 0) {
			Invoke ("Vanish", lifeTime);
		}
	}

	void StartVanish(){
		if (!vanishStart) {
			if(GameObject.Find ("DataSet")){
				GameObject.Find ("DataSet").GetComponent<DataSet> ().panelVanishing = true;
			}
			vanishStart = true;
		}
	}

	void Vanish(){
		if(GameObject.Find ("DataSet")){
			GameObject.Find ("DataSet").GetComponent<DataSet> ().panelVanishing = false;
		}
		Destroy (target);
	}

	void PlayNormalAnimation_Panel(){
		GetComponent<Animator>().Play("panelAnimation_basic_normal");
	}
}
