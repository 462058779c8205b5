/*
 * Keeps this marker on its target each frame and destroys the marker once a target it has followed
 * is destroyed.
 */
using UnityEngine;

public class SignMark : MonoBehaviour
{
		public GameObject target;		
		public Camera mainCamera;		
		bool targetting;
		void Update()
		{
				if (target) 
				{
						targetting = true;		
						transform.position = target.transform.position;
				}
				
				if (targetting == true && target == null)
						Destroy(gameObject);
						
		}
}
