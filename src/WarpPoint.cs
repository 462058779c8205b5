/*
 * Sends the player to sceneName on contact and shows a floating name label while no event runs.
 * SetStart runs 0.1 s after Start: it detaches the point, stores its position and builds the label
 * from the name DataSet gives for sceneName. Update does nothing until SetStart sets going, then
 * projects the stored position to the screen every frame. On contact it halts the UI and the
 * player, stores the warp angle and point name in DataSet, asks PlayCenter to move scene, and then
 * applies the switch lists.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarpPoint : MonoBehaviour {
	public string sceneName, warpPointName;
	public float warpAngle;
	Camera mainCamera;
	string myName;
	PlayCenter playCenter;
	Vector3 pos;
	bool going;
	GameObject warpLabel;
	CanvasGroup cg;
	Transform mother;
	public int[] offSwitchList = new int[0];
	public int[] onSwitchList = new int[0];
	public bool checkAnimalAfterWarp;

	// Use this for initialization
	void Start () {
		Invoke ("SetStart", 0.1f);
	}
	void SetStart(){
		mainCamera = GameObject.Find ("mainCamera").camera;
		myName = GameObject.Find ("DataSet").GetComponent<DataSet> ().readCharacterName (sceneName);
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		transform.SetParent (null);
		pos = transform.position;
		warpLabel = Instantiate (Resources.Load ("UIPanel/warpLabel")as GameObject,transform.position,Quaternion.identity)as GameObject;
		// The label is scaled by PlayCenter.multiRatio.
		warpLabel.transform.localScale *= playCenter.multiRatio;
		mother = GameObject.Find ("Canvas/SubPanel").transform;
		warpLabel.transform.Find ("Text").GetComponent<Text> ().text = myName;
		// The width is 15 per character, so a 6-character name gives a 90×30 label.
		warpLabel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (myName.Length * 15, 30);

		cg = warpLabel.GetComponent<CanvasGroup> ();
		going = true;
	}

	// Update is called once per frame
	void Update () {
		if (going) {
			GetMyRect ();
			if (!playCenter.eventing) {
				if(cg.alpha !=1){
					cg.alpha=1;
				}
			} else {
				if(cg.alpha !=0){
					cg.alpha=0;
				}
			}
		}
	}
	void GetMyRect(){
		if (mainCamera) {
			// The label is detached while its anchoredPosition is set to the screen point, then
			// placed back under Canvas/SubPanel.
			warpLabel.transform.SetParent (null);

			Vector2 anchoredPos=mainCamera.WorldToScreenPoint(pos);
			warpLabel.GetComponent<RectTransform>().anchoredPosition=anchoredPos;
			warpLabel.transform.SetParent (mother);
		}
	}
	void OnTriggerEnter(Collider hit){
		if (hit.gameObject.collider.name == "player") {
			PlayCenter pc = GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();
			pc.StopUI();
			GameObject player = GameObject.Find ("player");
			player.GetComponent<NavMeshAgent> ().speed = 0;
			player.GetComponent<Player_play> ().Animate ("idle",0.2f);
			DataSet ds = GameObject.Find ("DataSet").GetComponent<DataSet> ();
			// The instAnimal value becomes nowAnimal and is then cleared.
			if(checkAnimalAfterWarp){
				ds.nowAnimal = ds.instAnimal;
				ds.instAnimal = string.Empty;
			}
			ds.warpAngle = warpAngle;
			ds.warpPoint = warpPointName;
			pc.MoveToScene (sceneName);
			// Off switches are applied before on switches, so an index in both lists ends up true.
			if(offSwitchList.Length>0){
				for(int a=0;a<offSwitchList.Length;a++){
				ds.switchList[offSwitchList[a]] = false;
				}
			}
			if(onSwitchList.Length>0){
				for(int a=0;a<onSwitchList.Length;a++){
					ds.switchList[onSwitchList[a]] = true;
				}
			}
		}
	}

}
