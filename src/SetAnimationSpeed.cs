/*
 * Sets the playback speed of named Animation clips from inspector entries written as
 * "clipName:speed".
 */
using UnityEngine;

public class SetAnimationSpeed : MonoBehaviour
{
		public string [] animationAndSpeed;
		void Start ()
		{
				for (int i = 0; i < animationAndSpeed.Length; ++i)
						GetComponent<Animation>()[animationAndSpeed[i].Split(':')[0]].speed = float.Parse(animationAndSpeed[i].Split(':')[1]);
		}
}
