/*
 * At Start, reads DataSet switch flags to decide whether this waypoint exists and which FieldEvent
 * it carries. The object destroys itself when every destroySwitch flag is on, when the
 * destroySwitch2 flag is on, or in sport mode. Otherwise it attaches a FieldEvent and a 0.1-radius
 * trigger SphereCollider. The event comes from the last set switch in switchNum, else from
 * solidEventNum, else from a random pick in solidRandomEventNum. With alwaysReadyForSwitch, the
 * switch scan moves to Update and repeats each frame until a switch is on. OnTriggerStay either
 * starts the event when the player stays inside, or during the first frames removes the point if
 * it overlaps a layer-8 object.
 */
using UnityEngine;

public class Setting_wayPoint_multi : MonoBehaviour {

	public
	bool
	alwaysReadyForSwitch;
	
	/// <summary>
	/// An empty array skips the all-switches-on destroy check.
	/// </summary>
	public
	int[]
	destroySwitch = new int[0];

	private
	DataSet
	dataSet;

	private
	bool
	setting;

	public
	int[]
	switchNum;

	public
	int[]
	switchEventNum;
	
	public
	int
	solidEventNum;
	
	public
	int[]
	solidRandomEventNum;

	public
	int
	solidRandomEventPercent;

	public
	float
	iniAngle;

	public
	float
	radiusSize;

	public
	bool
	stayTrigger;

	public
	int
	destroySwitch2;

	public
	bool
	setting2;

	private
	int
	readyCount;

	void Update () {

		if (alwaysReadyForSwitch) {
			// switchNum is scanned from last to first, so later entries win, and switchEventNum is
			// read at the same index. For example, with switchNum {5,9} and switch 9 on, the event
			// is switchEventNum[1].
			for(int i=0; i<switchNum.Length;++i) {
				if (dataSet.switchList[switchNum[switchNum.Length-i-1]]) {
					this.gameObject.AddComponent ("FieldEvent");
					this.gameObject.AddComponent ("SphereCollider");
					GetComponent<SphereCollider>().isTrigger = true;
					GetComponent<SphereCollider>().radius = 0.1f;
					GetComponent<FieldEvent>().iniAngle = iniAngle;
					GetComponent<FieldEvent>().eventNum = switchEventNum[switchNum.Length-i-1];
					alwaysReadyForSwitch = false;
					break;
				}
			}
		}

		// readyCount counts 3 frames and setting2 is set on the fourth, which closes the window in
		// which OnTriggerStay can remove an overlapping point.
		if (!setting2) {
			if (readyCount < 3) {
				readyCount += 1;
			} else {
				setting2 = true;
			}
		}

	}

	void Start() {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();

		bool
		noSetting = true;

		if (destroySwitch.Length > 0) {
			for(int i=0; i<destroySwitch.Length; ++i) {
				// noSetting stays true only if every listed switch is on.
				if (!dataSet.switchList [destroySwitch [i]]) {
					noSetting = false;
				}
			}
			if (noSetting) {
				Destroy(this.gameObject);
			}
		} else {
			noSetting = false;
		}

		// A value of 0 means no second destroy switch.
		if (destroySwitch2!=0) {
			if (dataSet.switchList [destroySwitch2]) {
				noSetting = true;
				Destroy(this.gameObject);
			}
		}

		if (!noSetting) {
			if (dataSet.sportMode > -1) { // 運動会モードではワープポイントは出現しない
				Destroy(this.gameObject);
			} else 	if (!setting && !alwaysReadyForSwitch) {
				if (switchNum.Length > 0) {
				
					bool searched = false;

					for(int i=0; i<switchNum.Length;++i) {
						if (dataSet.switchList[switchNum[switchNum.Length-i-1]]) {
							this.gameObject.AddComponent ("FieldEvent");
							this.gameObject.AddComponent ("SphereCollider");
							GetComponent<SphereCollider>().isTrigger = true;
							GetComponent<SphereCollider>().radius = 0.1f;
							GetComponent<FieldEvent>().iniAngle = iniAngle;
							GetComponent<FieldEvent>().eventNum = switchEventNum[switchNum.Length-i-1];
							alwaysReadyForSwitch = false;
							searched = true;	
							break;
						}
					}
					
					// If no listed switch is on, the point is removed.
					if (!alwaysReadyForSwitch && !searched) {
						Destroy(this.gameObject);
					}				
				} else if (solidEventNum != 0) {
					this.gameObject.AddComponent ("FieldEvent");
						this.gameObject.AddComponent ("SphereCollider");
						GetComponent<SphereCollider>().isTrigger = true;
						GetComponent<SphereCollider>().radius = 0.1f;
						GetComponent<FieldEvent>().iniAngle = iniAngle;
						GetComponent<FieldEvent>().eventNum = solidEventNum;
				} else if (solidRandomEventNum.Length>0) {
					// The integer Random.Range excludes its upper bound, so any index can be
					// chosen and percent is 0 to 99. With the default of 70, values 0 to 69 keep
					// the event, a 70% chance.
					int randomEventNum = solidRandomEventNum [Random.Range (0, solidRandomEventNum.Length)];
					int percent = Random.Range (0, 100);
					float ePercent;
					if (solidRandomEventPercent != 0) {
						ePercent = solidRandomEventPercent;
					} else {
						ePercent = 70.0f;
					}
					if (percent < ePercent) {
					  this.gameObject.AddComponent ("FieldEvent");
						this.gameObject.AddComponent ("SphereCollider");
						GetComponent<SphereCollider>().isTrigger = true;
						GetComponent<SphereCollider>().radius = 0.1f;
						GetComponent<FieldEvent>().iniAngle = iniAngle;
						GetComponent<FieldEvent>().eventNum = randomEventNum;
					} else {
						Destroy(this.gameObject);
					}
				}
				setting = true;
			}
		}

		// radiusSize replaces the 0.1 radius, but only when a collider was added.
		if (radiusSize != 0 && GetComponent<SphereCollider>()) {
			GetComponent<SphereCollider> ().radius = radiusSize;
		}

	}

	void OnTriggerStay(Collider hit) {
		// With stayTrigger, the event starts once while the player stays inside, and setting2
		// turns off the overlap removal.
		if (stayTrigger) {

			setting2 = true;

			if (hit.collider.gameObject.name == "player") {
				GetComponent<FieldEvent>().StartEvent ();
				stayTrigger = false;
			}
		} else if (!setting2) {
			// A layer-8 overlap seen in the first frames removes this point and the FieldEvent's
			// obj. setting2 then makes this check run at most once.
			if (hit.collider.gameObject.layer == 8) {
				if (GetComponent<FieldEvent>() && GetComponent<FieldEvent>().obj) {
					Destroy(GetComponent<FieldEvent>().obj);
				}
				Destroy(this.gameObject);
			}
			setting2 = true;
		}
	}

}
