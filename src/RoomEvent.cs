/*
 * A Unity component whose Start and Update hooks are both empty, so it adds no behaviour.
 */
using UnityEngine;

public class RoomEvent : MonoBehaviour
{
		void Start()
		{
		}
		
		void Update()
		{
				
		}
}
