/*
 * Controls a monster that can be caught. GetDamage reports whether the monster is lost or runs
 * off. A fleeing monster heads for a point ahead of the player and removes itself once within 2
 * units of it.
 */
using UnityEngine;
using System;

public class Monster : MonoBehaviour {
	
	public float hp = 15;
	public float lossChance;
	
	Animation animator;
	NavMeshAgent agent;
	Player_play player;
	
	bool runAway;
	
	void Start () {
		player = GameObject.Find("player").GetComponent<Player_play>();
		animator = GetComponent<Animation>();
		animator.Play("idle");
		agent = GetComponent<NavMeshAgent>();
	}
	
	void Update () {
		if ( runAway == true && agent.remainingDistance < 2 ) { Destroy(gameObject); }
	}
	
	void PlayLossSound () { GameObject.Find("DataSet").GetComponent<DataSet>().PlaySound("pig_1"); }
	
	/// <summary>
	/// Returns true when the damage reaches hp, or when a roll of 0 to 99 falls below lossChance;
	/// for example, lossChance 30 succeeds on 30 of 100 rolls. hp itself is never reduced here.
	/// </summary>
	public bool GetDamage (float dmg) {
		
		if ( hp <= dmg ) { 
			animator.Play("lose"); 
			Invoke("PlayLossSound",1f);
			return true;
		}
		// A monster that is neither beaten nor lost on the roll runs away, and false is returned.
		int dice = UnityEngine.Random.Range(0,100);
		if ( lossChance > dice ) {
			animator.Play("lose");
			Invoke("PlayLossSound",1f);
			return true;
		} else {
			RunAway();
			return false;
		}
		
	}
	
	void RunAway () {
		animator["run"].speed = 2f;
		agent.speed = player.runSpeed * 1.2f;
		// The flee target is 6 units in front of the player, at 1.2 times the player's run speed.
		agent.destination = player.transform.position + player.transform.TransformDirection(Vector3.forward) * 6;
		animator.CrossFade("run" , 0.5f);
		// Update starts checking the remaining distance only 0.1 s after the destination is set.
		Invoke("SetRunAwaySwitch" , 0.1f);
	}
	
	void SetRunAwaySwitch () { runAway = true; }
	
}
