/*
 * Plays the prologue. Lines of the form "seconds^text" come from a text resource chosen by the
 * language. ShowText types each line out a character or two at a time, rescheduling itself with
 * Invoke and choosing each delay from markers in the text. FixedUpdate scrolls the event image
 * upward and fades the text group in and out, sharing step, wordStep, hideStart and lastAlpha with
 * ShowText. After the last line, the skip button is destroyed and the start button returns to its
 * saved spot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Globalization;

public class ProloguePlan : MonoBehaviour {
	Transform mainImage;

	float upSpeed=13;
	public string[] prologueText;
	float[] prologueTime;
	TextAsset textAsset;
	int step, wordStep;
	Text paperText;
	float restTime;
	bool imageUp;
	float addUpSpeed;

	RoomCenter roomCenter;
	DataSet dataSet;
	GameObject startButton;
	Vector3 iniStartButtonPos;
	// Use this for initialization
	void Start () {
		roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ();
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();

		float pixel = 25;
		RectTransform rect1 = GameObject.Find("TextPanel").GetComponent<RectTransform>();
		// The factor is Screen.height/25/16, so an 800-pixel-high screen gives 800/25/16 = 2.
		rect1.localScale = rect1.localScale * (Screen.height/pixel/16);
		RectTransform rect2 = GameObject.Find("CenterPanel").GetComponent<RectTransform>();
		rect2.localScale = rect2.localScale * (Screen.height/pixel/16);

        startButton =GameObject.Find ("button_start").gameObject;
		iniStartButtonPos = startButton.transform.position;
        // The button sits 5000 units below its saved position until every line has been shown.
        startButton.transform.position +=new Vector3(0,-5000,0);

		textAsset = (TextAsset)Resources.Load ("SpecialEvent/prologue_"+dataSet.language, typeof(TextAsset));
		// Blank lines are dropped, so the index of each kept line matches between prologueText and
		// prologueTime.
		string[] texts1 = textAsset.ToString ().Split ('\n');
		List<string> texts2 = new List<string> ();
		for (int a=0; a<texts1.Length; a++) {
			if (texts1 [a].Trim ().Length > 0) {
				texts2.Add (texts1 [a]);
			}
		}
		prologueText = new string[texts2.Count];
		prologueTime = new float[texts2.Count];
		for (int a=0; a<texts2.Count; a++) {
			if (texts2[a].Trim ().Length > 0) {
				// Every kept line needs a '^', or index [1] throws. For "2.5^Hello" the line waits
				// 2.5 s and shows "Hello". InvariantCulture makes '.' the decimal point on any
				// device locale.
				prologueTime [a] = float.Parse (texts2 [a].Split ('^') [0], CultureInfo.InvariantCulture);
				prologueText [a] = texts2 [a].Split ('^') [1];
			}
		}
		// Scales the panel with screen width against a 394-pixel reference.
		GameObject.Find ("RightUpPanel/Panel").transform.localScale *= Screen.width/394f;
		paperText = GameObject.Find ("mainText").GetComponent<Text> ();
		groupText = GameObject.Find ("CenterPanel").GetComponent<CanvasGroup> ();
		mainImage = GameObject.Find ("eventImagePlan").GetComponent<Transform> ();
					
		dataSet.StopSound ();
		if (PlayerPrefs.GetInt ("bgm") == 0) {
			dataSet.PlaySound ("ed4_pr");
		}
		Invoke ("ImageUpOK", 1f);
		ShowText ();
	}
	void ImageUpOK(){
		imageUp = true;
	}
	void FixedUpdate () {
		if (imageUp) {
						// The '%' boost adds to upSpeed and decays by 25 per second. '%3' sets 30,
						// which falls to zero in 1.2 s.
						mainImage.transform.Translate (0, (upSpeed + addUpSpeed) * Time.deltaTime, 0);
			if(addUpSpeed>0){
				addUpSpeed-=25 * Time.deltaTime;
				if(addUpSpeed<0){
					addUpSpeed=0;
				}
			}
				}
		// While a line is typing, alpha rises by 3 per second. Near the end of the line, lastAlpha
		// finishes the fade up to 1 at 2 per second.
		if (wordStep != 0&&prologueText[step].Length!=0) {
			if(wordStep < prologueText[step].Length -1){
				groupText.alpha+= 3 * Time.deltaTime;
			} else {
				lastAlpha = true;
			}
		}
		if (lastAlpha) {
			if(groupText.alpha < 1){
				groupText.alpha=groupText.alpha + 2 * Time.deltaTime;
			} else {
				lastAlpha = false;
			}
		}
		// Fades the text out at 6 per second, then clears it so the next line starts empty.
		if (hideStart) {
			if (groupText.alpha > 0) {
				groupText.alpha = groupText.alpha - 6 * Time.deltaTime;
			}else{
				paperText.text = string.Empty;
				hideStart = false;
			}
		}
	}
	bool lastAlpha;
	bool hideStart;
	bool hideOk;
	CanvasGroup groupText;
	void ShowText(){
		if (step < prologueText.Length) {

			// At the start of each line after the first, the first call begins the fade-out and
			// calls itself again in one second. hideOk keeps that second call from repeating this.
			if (wordStep == 0 && step != 0 && !hideOk) {
				Invoke ("ShowText", 1f);
				hideStart = true;
				hideOk = true;
			}
			if (!hideStart){
				hideOk = false;
					// A '#' gives a 0.07 s pause instead of 0.03 s and moves ahead two characters.
					// An '@' is stepped over. A '%' followed by a digit sets the image boost to
					// digit × 10, and both characters are skipped.
					if (prologueText [step][wordStep] != '#') {
						restTime = 0.03f;
						if(prologueText [step][wordStep] == '@'){
							wordStep+=1;
						}
						if(prologueText [step][wordStep] == '%'){
						addUpSpeed= int.Parse(prologueText [step][wordStep+1].ToString())*10f;
							wordStep+=2;
						}
							if (prologueText [step][wordStep] != '#') {
								restTime = 0.03f;
						if(prologueText [step][wordStep] == '@'){
							wordStep+=1;
						}
							wordStep += 1;
							} else {
								restTime = 0.03f;
								wordStep += 2;
							}
					} else {
						restTime = 0.07f;
						wordStep += 2;
					}

				// wordStep can jump past the end by two, so the length is clamped. The regex
				// strips "%digit" and '#' from the display, and each '@' becomes a line break.
				paperText.text = Regex.Replace(prologueText[step].Substring(0, Mathf.Min(wordStep, prologueText[step].Length)), "%[0-9]|#", "").Replace('@','\n');
				if (wordStep < prologueText[step].Length) {
						Invoke ("ShowText", restTime);
				} else {
						// A finished line stays up for its own prologueTime seconds before the
						// next one begins.
						Invoke ("ShowText", prologueTime[step]);
						wordStep = 0;
						step += 1;
					}
				}

			}else{

			// Runs once step has passed the last line.
			Destroy (GameObject.Find ("button_skip").gameObject);
			startButton.transform.position = iniStartButtonPos;
		}
	}
	/// <summary>
	/// Leaves title mode and asks RoomCenter to open its black panel with "Room".
	/// </summary>
	void ToRoom(){
		dataSet.titleMode = false;
		roomCenter.OpenBlackPanel ("Room");
	}

}
