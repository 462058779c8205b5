/*
 * Shows a sport progress bar and destroys itself when the bar is full. With maxTimes above 0, the
 * bar fills with elapsed time; otherwise, with maxSteps above 0, it follows PlayCenter.sportStep.
 * The x2 button toggles Time.timeScale between 2.2 and 1 and saves the choice in PlayerPrefs
 * "sportSpeed", which Start reapplies. Time.timeScale is set back to 1 whenever the bar completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SportProgressPanel : MonoBehaviour {

	public Sprite sprt;
	public float maxTimes;
	public int maxSteps;
	float times,steps;
	Slider slider;
	PlayCenter playCenter;
	DataSet dataSet;

	GameObject button_x2;

	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();

		transform.Find (this.gameObject.name+"_sub/sportImage").GetComponent<Image>().sprite = sprt;
		slider = transform.Find (this.gameObject.name+"_sub/bar").GetComponent<Slider>();
		slider.value = 0;
		if (GameObject.Find("PlayCenter")) {
			playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		}
		// A sportMode above 4 swaps the fill sprite for the blue energy bar.
		if(GameObject.Find("DataSet").GetComponent<DataSet>().sportMode > 4){
			transform.Find (this.gameObject.name+"_sub/bar/Fill Area/Fill").GetComponent<Image>().sprite = (Sprite)Resources.Load ("UIPanel/energyBar_blue", typeof(Sprite));
		}

		button_x2 =transform.Find (this.gameObject.name+"_sub/button_x2").gameObject;
		// Gives the x2 button this panel as its target object.
		button_x2.GetComponent<ButtonBasic>().targetObj = this.gameObject;
		if(PlayerPrefs.GetInt("sportSpeed") == 1){
			Time.timeScale = 2.2f;
			button_x2.GetComponent<CanvasGroup>().alpha = 1f;
		}
	}
	void SetSportFast(){
		if(PlayerPrefs.GetInt("sportSpeed") == 0){
			button_x2.GetComponent<CanvasGroup>().alpha = 1f;
			dataSet.PlaySound("clicked_1");
			Time.timeScale = 2.2f;
			PlayerPrefs.SetInt("sportSpeed",1);
		}else{
			button_x2.GetComponent<CanvasGroup>().alpha = 0.4f;
			dataSet.PlaySound("clicked_2");
			Time.timeScale = 1f;
			PlayerPrefs.SetInt("sportSpeed",0);
		}
	}

	// Update is called once per frame
	void Update () {
		if (maxTimes > 0) {
			slider.value = times / maxTimes;
			// Time.deltaTime is scaled, so at 2.2× a maxTimes of 10 fills in about 4.5 real
			// seconds.
			times += Time.deltaTime;
			if (times > maxTimes) {
				Time.timeScale = 1f;
				Destroy (this.gameObject);
			}
		} else {
			if (maxSteps > 0) {
				slider.value = steps / maxSteps;
				// steps climbs at one per scaled second but stops at sportStep+1. With sportStep
				// 2, it rises to 3 and holds, which completes a bar whose maxSteps is 3.
				if(steps < playCenter.sportStep+1){
					steps += Time.deltaTime;
				}
				if (steps >= maxSteps) {
					Time.timeScale = 1f;
					Destroy (this.gameObject);
				}
			}
		}
	}
}
