/*
 * On Awake, scales each child particle system's size, time and lifetime by the rates, stops it,
 * and plays all of them again 0.05 seconds later. A non-empty afterSound plays after
 * afterSoundTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParticleScaler : MonoBehaviour
{
	public float sizeRate;
	public float durationRate;
	public float lifeRate;
	public float startDelay = 0;
	public ParticleSystem[] ArrayEmitter;
	public string afterSound=string.Empty;
	public float afterSoundTime=0.0f;
	/// <summary>
	/// A positive value schedules a screen shake on the current event point, and the default -1
	/// disables it.
	/// </summary>
	public float shakeTiming=-1;
	public float shakeTime=0;
	public float shakePower=0;

	void Awake()
	{
		ArrayEmitter = GetComponentsInChildren<ParticleSystem>();
		if(afterSound.Length>0)
		{
			Invoke("PlaySound",afterSoundTime);	
		}
		foreach (ParticleSystem emitter in ArrayEmitter)
		{
			emitter.startSize *= sizeRate;
			emitter.time *= durationRate;
			emitter.startLifetime *= lifeRate;
			emitter.startDelay = startDelay;
			emitter.Stop();
			Invoke("SetStart",0.05f);
		}
		if(shakeTiming>0)
		{
			Invoke("Shake",shakeTiming);
		}
	}
	void Shake()
	{
		GameObject.Find("PlayCenter").GetComponent<PlayCenter>().nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(shakeTime,shakePower);
	}
	void SetStart()
	{
		foreach (ParticleSystem emitter in ArrayEmitter)
		{
			emitter.Play();
		}
	}
	void PlaySound()
	{
		GameObject.Find("DataSet").GetComponent<DataSet>().PlaySound(afterSound);
	}
}
