/*
 * Plays animationClipName once, on the first LateUpdate, through the Animation component or else
 * the Animator.
 */
using UnityEngine;

public class SetIniAnimation : MonoBehaviour {

	public string animationClipName;
	private bool setting;
	
	void LateUpdate()
	{
		if(setting==false)
		{
			if(GetComponent<Animation>())
			{
				GetComponent<Animation>().Play(animationClipName);
			}
			else if(GetComponent<Animator>())
			{
				GetComponent<Animator>().Play(animationClipName);
			}
			setting = true;
		}
		
	}
	
}
