/*
 * Counts lifeTime down each frame. Once it runs out, it stops emission on every listed particle
 * object, disables any box collider and destroys the object one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MagicBasic : MonoBehaviour {
	public float lifeTime=0.9f;
	public List<GameObject> particleList=new List<GameObject>();

	/// <summary>
	/// With the default 0.9, the effect lasts about 0.9 seconds and then fades for 1 more second.
	/// </summary>
	void Update () {
		if(lifeTime>0)
		{
		 	lifeTime-=Time.deltaTime;

		 }
		else
		{
			for(int i=0;i<particleList.Count;i++)
			{
				particleList[i].GetComponent<ParticleSystem>().enableEmission=false;
			}
			if(GetComponent<BoxCollider>())
			{
				GetComponent<BoxCollider>().enabled=false;
			}
			Invoke("Vanish",1.0f);
		}
	}
	void Vanish()
	{
			Destroy(this.gameObject);
	}
}
