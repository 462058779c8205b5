/*
 * Drives a full-screen Image that fades in to a grey level of bColor and then either loads
 * sceneName or, when fading out, returns to transparent and destroys itself. Once the screen is
 * opaque, LateUpdate runs follow-ups in order: an optional message named by functionAfterFadeIn, a
 * scene-event check, and then a diary panel or a scene load. If DataSet reports sleeping, it waits
 * until sleeping ends before doing either. The flags loading, loading2, panelChecking and allOK
 * keep each follow-up from running more than once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlackScreenPanel:MonoBehaviour {

	public
	string
	sceneName;
	
	public
	float
	blackAlpha;
	
	private
	bool
	fadeIn = false;
	
	public
	bool
	fadeOut = false;
	
	public
	float
	bColor;

	private
	bool
	startFadeOut;

	private
	PlayCenter
	playCenter;

	private
	DataSet
	dataSet;
	
	private
	bool
	panelChecking;
	
	private
	bool
	allOK;
	
	private
	bool
	readyNowSleepingOff;
	
	private
	bool
	loading;
	
	private
	bool
	loading2;
	
	public
	bool
	noLoadScene;
	
	public
	string
	functionAfterFadeIn;
	
	public
	float
	loadTime;
	
	void Start() {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		if (GameObject.Find ("PlayCenter")) {
			this.playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		}
	}
	
	/// <summary>
	/// Setting fadeIn stops further fade-in steps in LateUpdate, whether or not a scene load is
	/// scheduled.
	/// </summary>
	void LoadScene() {	
		if (!noLoadScene) {

			// Going from Room to Field_forest_1 plays the door sound before the delayed load.
			if (Application.loadedLevelName == "Room" && sceneName == "Field_forest_1") {
				GameObject.Find ("DataSet").SendMessage ("PlaySound","door");
			}

			Invoke ("LoadStart", loadTime);
		}
		this.fadeIn = true;		
	}

	void LoadStart() {
		Application.LoadLevel (sceneName);
	}

	void LateUpdate() {

		// While waiting for sleeping to end, PlayCenter is marked as eventing on every frame.
		if ( readyNowSleepingOff ) {

				if (GameObject.Find ("PlayCenter")) {
					this.playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
					playCenter.eventing = true;
				}

				if ( !dataSet.nowSleeping ) {
					readyNowSleepingOff = false;
			
					// When tenting with a stored tent position, world time advances by 9 and the
					// diary panel opens, and the scene load waits for that panel to close.
					if (dataSet.tentingPos != new Vector3(0,0,0) && this.playCenter.tenting) {
						dataSet.AddWorldTime(9);
						this.playCenter.CreateWindow("diaryPanel");
						panelChecking = true;
					} else if ( !loading2 ) {
						this.LoadScene ();
						loading2 = true;
					}
				}
		}

		// Once no panels remain open, the load follows after 1 second, and allOK keeps the opaque
		// branch from running again.
		if (this.panelChecking && this.playCenter.panelList.Count == 0) {
			Invoke("LoadScene", 1.0f);
			this.panelChecking = false;
			this.allOK = true;
		}
		
		if (!this.fadeIn && !this.fadeOut) {
			if (this.blackAlpha < 1.0f) {
				GetComponent<Image> ().color = new Color (this.bColor, bColor, bColor, this.blackAlpha);
				// The step is 0.03 per frame and does not scale with time, so going from 0 to 1
				// takes about 34 frames.
				this.blackAlpha += 0.03f;			
			} else {
				if (!panelChecking && !allOK && !loading) {

					if (functionAfterFadeIn.Length > 0) {
						gameObject.SendMessage(functionAfterFadeIn);
					}

					if (Application.loadedLevelName != "Title" && dataSet.nowSleepingEvent) {
						GameObject.Find ("DataSet").SendMessage ("CheckSceneEvent");
					}
					if (!dataSet.nowSleeping) {

						bool tmp = false;

						if (this.playCenter && this.playCenter.tenting) {
							tmp = true;
						}
						
					   if (dataSet.tentingPos != new Vector3(0,0,0) && tmp) {
							dataSet.AddWorldTime(9);
							this.playCenter.CreateWindow("diaryPanel");
							panelChecking = true;
						} else if (!loading) {
							LoadScene();
						}
					} else {
						this.readyNowSleepingOff = true;
					}
					// Setting loading here makes this follow-up block run only once.
					loading = true;
				}
			}
		} 
		
		// startFadeOut turns on 0.05 seconds after SetFadeOutStart, so the fade-out begins one
		// invoke later.
		if (fadeOut && this.startFadeOut) {
			if (this.blackAlpha > 0.0f) {
				GetComponent<Image> ().color = new Color (this.bColor, bColor, bColor, this.blackAlpha);
				this.blackAlpha -= 0.03f;
			} else {
				Destroy(this.gameObject);
			}
		}
	}	

	private void DestroyRogo() {
		this.dataSet.nowBGMname = "none";
		// Clears nowBGMname before starting bg_title, removes rogoPanel, then starts the fade-out.
		this.dataSet.PlayBGMSound ("bg_title");
		UnityEngine.Object.Destroy (GameObject.Find ("rogoPanel").gameObject);
		this.SetFadeOutStart ();
	}

	public void SetFadeOutStart(){
		// The fade-out always starts from opaque black, whatever bColor holds.
		GetComponent<Image> ().color = new Color (0, 0, 0, 1);
		this.blackAlpha = 1.0f;
		this.fadeOut = true;
		Invoke ("SetFadeOutSwitchOn", 0.05f);
	}

	private void SetFadeOutSwitchOn() {
		this.startFadeOut = true;

		// On Field_island_1, when the player is not birding, the button_toHome button is closed.
		if (Application.loadedLevelName == "Field_island_1") {
			if (dataSet.birding == false) {
				GameObject.Find("DataSet").SendMessage("CloseButton","button_toHome");
			}
		}
	}
}
