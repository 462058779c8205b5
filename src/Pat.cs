/*
 * Makes the NavMeshAgent move at the player's run speed and stop 0.7 units short of its target.
 * The player is found by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pat : MonoBehaviour {
	private NavMeshAgent agent;
	GameObject master;
	Player_play player;
	void Start () {
		agent=GetComponent<NavMeshAgent>();
		agent.enabled=true;
		master=GameObject.Find ("player").gameObject;
		player=master.GetComponent<Player_play>();
		agent.speed=player.runSpeed;
		agent.stoppingDistance=0.7f;
	}
}
