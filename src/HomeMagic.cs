/*
 * Spins and swells the rotating object each frame and lifts the particles, with the lift speeding
 * up after two seconds.
 */
using UnityEngine;

public class HomeMagic : MonoBehaviour {

	private ParticleEmitter emitter ;//particleの設定
	private float speedY;
	private float plusSpeed ;
	public GameObject rotationObj;
	private bool climbStart ;
	private float cySize = 0.1f;
	
	// Use this for initialization
	void Start () {
		emitter = GetComponent<ParticleEmitter>();
		Invoke("Climb",2.0f); 
	}
	
	// Update is called once per frame
	void Update () {
		rotationObj.transform.Rotate(0,5f,0);
		// Growth decays: the first frame scales by 1.1 and the next by 1.095, since cySize shrinks
		// by 5% per frame.
		rotationObj.transform.localScale = rotationObj.transform.localScale * (1+cySize); 
		cySize *= 0.95f;
		speedY += plusSpeed;//加速
		emitter.worldVelocity = new Vector3(0,speedY,0);//particle上昇
		if(climbStart && speedY < 2){//上昇開始後、上限まで加速
			plusSpeed += 0.001f;
		}
	}
	
	void Climb(){
		climbStart = true;
	}
}
