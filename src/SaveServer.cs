/*
 * Sends the twenty saveData_ strings and the ending values from PlayerPrefs to a server form
 * endpoint, or fetches them back into PlayerPrefs. Start finds the status text and the ID and PASS
 * input fields by name. Both coroutines post a WWWForm carrying an action, the ID and the
 * password, then wait on the request. They report progress through processing, which Update copies
 * to the status text every frame once progressOn is set.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class SaveServer: MonoBehaviour
{
		public string serverURL = "https://saves.example/saveFiles.php";
		string saveID;
		string upProcessing = "UpLoad";
		string downProcessing = "DownLoad";
		string processing = "WitchSpring Saver";
		Text conText;
		InputField input_id;
		InputField input_pass;
		bool progressOn;
		void Start()
		{
				conText = GameObject.Find ("ConditionText").GetComponent<Text>();
				input_id = GameObject.Find ("InputField_ID").GetComponent<InputField>();
				input_pass = GameObject.Find ("InputField_PASS").GetComponent<InputField>();
		}
		
		void Update()
		{
				if (progressOn == true)
						conText.text = processing;
		}

		
		IEnumerator UpLoadSaveData()
		{
				progressOn = true;
				WWWForm form = new WWWForm();
				form.AddField("action", "save");
				form.AddField("saveID", input_id.text);
				form.AddField("savePASS", input_pass.text);

				processing = "Now Uploading... Please wait....";
				string saveDatas = PlayerPrefs.GetString("saveData_0");
				// Joins saveData_0 through saveData_19 with '*'. With every slot empty this is
				// nineteen '*' characters, which is below the 30-character threshold checked
				// further down.
				for (int i = 1; i < 20; i++)
				{
						saveDatas = saveDatas +"*"  + PlayerPrefs.GetString("saveData_" + i);
				}
				// Each ending value carries a leading '*', so appending endingList directly
				// continues the same '*'-separated list after the twentieth save field.
				string endingList= "*"+ PlayerPrefs.GetInt("ending_"+1).ToString();
				for (int i = 2; i < 20; i++)
				{
						endingList = endingList +"*" + PlayerPrefs.GetInt("ending_" + i);
				}
		

				if (saveDatas.Length > 30)
				{
						if (input_id.text.Length > 2 && input_pass.text.Length > 2)
						{
								form.AddField("datas", saveDatas + endingList);

								WWW www = new WWW(serverURL, form);
								yield return www;
								
								// The status follows the trimmed reply: "ok", "noPass", or
								// otherwise the reply text shown as it is.
								if (www.text.Trim() == "ok") processing = "Successed Upload! Please remember ID & PASS!";
			else if (www.text.Trim() == "noPass") processing = "Password is incorrect!";
				else processing = www.text.Trim();
						} else processing = "ID or PASS is too short! (from 3 characters)";
				} else processing = "There is no SaveData!";
		}
		
		void ToTitle()
		{
				Application.LoadLevel ("Title");
		}
		
		IEnumerator DownLoadSaveData()
		{
				progressOn = true;
				WWWForm form = new WWWForm();
				form.AddField("action", "load");
				form.AddField("saveID", input_id.text);
				form.AddField("savePASS", input_pass.text);

				processing = "Now Downloading... Please wait....";
				WWW www = new WWW(serverURL, form);
				yield return www;
		
				// The reply is accepted only if it isn't "fail" and contains "magicBook". Fields
				// 0-19 become saveData_0..19 and fields 20-29 become ending_1..ending_10.
				if (www.text.Trim() != "fail" && www.text.Trim().Contains("magicBook") == true)
				{
						var them = www.text.Trim().Split('*');
						for (int i = 0; i < 20; i++)
						{
								PlayerPrefs.SetString("saveData_" + i , them[i]);
						}
			
						for (int i = 20; i < 30; i++)
						{
								PlayerPrefs.SetInt("ending_" + (i-19).ToString() , int.Parse(them[i]));
						}

						processing = "Download Successed!";
				}
				else
						processing = "Please Check ID & Password.";
		}

}
