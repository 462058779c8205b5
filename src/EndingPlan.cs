/*
 * Picks one ending from the saved game state, or replays a chosen one, and plays its scripted text
 * and dialogue over a fading illustration. Outside only-ending mode, Start tests the DataSet
 * switches, fame and stats in a fixed order. The chosen ending sets a switch and a PlayerPrefs
 * flag. Start then loads a per-language script whose lines are "time^text" into two parallel
 * arrays. ShowText walks that script, driven by its own Invoke timers and by clicks while a talk
 * window is open, and FixedUpdate runs every fade through the showAlpha, hideStart and endRogo
 * flags. Once the script ends, the logo fades in over the illustration and the title and continue
 * buttons appear.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System.Globalization;

public class EndingPlan : MonoBehaviour {
    /// <summary>
    /// Parallel to prologueTime: one entry per non-blank script line, holding the part after '^'.
    /// </summary>
    public string[] prologueText;
    /// <summary>
    /// Seconds each text line stays before ShowText runs again; a value of 0 marks a dialogue line
    /// "image:message" that waits for a click instead.
    /// </summary>
    private float[] prologueTime;
    private TextAsset textAsset;
    /// <summary>
    /// Index of the next script line ShowText will handle.
    /// </summary>
    private int step;
    private Text paperText;
    private float restTime;
    private RoomCenter roomCenter;
    private DataSet dataSet;
    private GameObject startButton;
    private bool showAlpha;
    /// <summary>
    /// While true, FixedUpdate fades the centre text out and ShowText does nothing, so one fade
    /// always finishes before the next line appears.
    /// </summary>
    private bool hideStart;
    private bool hideOk;
    private CanvasGroup groupText;
    private bool imageOn;
    private bool volumeDown;
    private GameObject talkWindow;
    private GameObject nowTalkWindow;
    private Transform mother;
    private float multiRatio;
    private string talkingName;
    private bool talking;
    /// <summary>
    /// Set when ShowText has queued a line behind a fade-out; FixedUpdate then invokes ShowText
    /// after registeredTime seconds once the text is fully hidden.
    /// </summary>
    private bool registered;
    private float registeredTime;
    private CanvasGroup rogo;
    /// <summary>
    /// Makes FixedUpdate fade the logo in and the illustration out.
    /// </summary>
    private bool endRogo;
    public bool runaSub;
    private GameObject runaPlan;

    public string bgName;
    public string endingName;
    private GameObject continueButton;
    private static Dictionary<string, int> ry;
    private static Dictionary<string, int> rz;

    void Awake()
    {
        // Done in Awake so titleMode is already set on DataSet before any Start method runs.
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        dataSet.titleMode = true;
    }
    void Start () {
        roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
        float ratio = (float)Screen.width / Screen.height;
        // Screens narrower than 1.4:1, such as 4:3 (1.33), shrink this plane by 0.8; 16:9 (1.78)
        // keeps its scale.
        if (ratio < 1.4f) transform.localScale *= 0.8f;
        float height = 25f;
        RectTransform textRect = GameObject.Find("TextPanel").GetComponent<RectTransform>();
        // Scales by Screen.height / 400, so an 800-pixel-high screen doubles the panel.
        textRect.localScale *= Screen.height / height / 16;
        RectTransform textRect2 = GameObject.Find("CenterPanel").GetComponent<RectTransform>();
        textRect2.localScale *= Screen.height / height / 16;
        RectTransform textRect3 = GameObject.Find("CenterPanel2").GetComponent<RectTransform>();
        textRect3.localScale *= Screen.height / height / 16;
        startButton = GameObject.Find("button_start").gameObject;
        continueButton = GameObject.Find("button_continue").gameObject;
        startButton.GetComponent<CanvasGroup>().alpha = 0;
        startButton.GetComponent<Button>().interactable = false;
        continueButton.GetComponent<CanvasGroup>().alpha = 0;
        continueButton.GetComponent<Button>().interactable = false;
        // Same idea against a 392-pixel reference: 784 pixels high gives a scale of 2.
        GameObject.Find("RogoPlan").transform.localScale *= Screen.height / 392f;
        rogo = GameObject.Find("rogo").GetComponent<CanvasGroup>();
        endingName = string.Empty;
        int endingSub = 0;
        for (int i = 0; i < dataSet.myAnimals.Count; i++)
        {
            switch (dataSet.myAnimals[i])
            {
                case "warrior_3": endingSub++; break;
                case "warrior_9": endingSub++; break;
            }
        }
        dataSet.StopSound();
        dataSet.GetComponent<AudioSource>().volume = 1;
        // The checks run top to bottom, and the first match wins. For example, fame below -5 gives
        // end_4 before the stat test is reached. Each ending sets one of switches 171 to 179 and
        // stores "ending_N" = 1 in PlayerPrefs.
        if (!dataSet.onlyEndingMode)
        {
            if (dataSet.switchList[83] == false)
            {
                if (dataSet.fame < -5)
                {
                    dataSet.switchList[174] = true;
                    PlayerPrefs.SetInt("ending_4", 1);
                    endingName = "end_4";
                    bgName = "ed4_pr";
                }
                else if (dataSet.spellPoint + dataSet.attackPoint < 150 && dataSet.maxHP < 200)
                {
                    dataSet.switchList[171] = true;
                    PlayerPrefs.SetInt("ending_1", 1);
                    endingName = "end_1";
                    bgName = "bg_title";
                }
                else
                {
                    dataSet.switchList[172] = true;
                    PlayerPrefs.SetInt("ending_2", 1);
                    endingName = "end_2";
                    bgName = "bg_title";
                }
            }
            else if (dataSet.switchList[138] == false)
            {
                // Switch 158 is tested before fame here, so end_9 beats end_4 when both would
                // apply.
                if (dataSet.switchList[158] == true)
                {
                    dataSet.switchList[179] = true;
                    PlayerPrefs.SetInt("ending_9", 1);
                    endingName = "end_9";
                    bgName = "ed4_pr";
                }
                else if (dataSet.fame < -5)
                {
                    dataSet.switchList[174] = true;
                    PlayerPrefs.SetInt("ending_4", 1);
                    endingName = "end_4";
                    bgName = "ed4_pr";
                }
                else
                {
                    dataSet.switchList[173] = true;
                    PlayerPrefs.SetInt("ending_3", 1);
                    endingName = "end_3";
                    bgName = "bg_title";
                }
            }
            else if (dataSet.switchList[98] == false)
            {
                if (dataSet.switchList[158] == true)
                {
                    dataSet.switchList[179] = true;
                    PlayerPrefs.SetInt("ending_9", 1);
                    endingName = "end_9";
                    bgName = "ed4_pr";
                }
                else
                {
                    dataSet.switchList[175] = true;
                    PlayerPrefs.SetInt("ending_5", 1);
                    endingName = "end_5";
                    bgName = "bg_sad";
                }
            }
            else if (dataSet.switchList[114] == true)
            {
                dataSet.switchList[176] = true;
                // Switch 180 is set only for end_6 and end_8; ShowStartButton reveals the continue
                // button only when it is set.
                dataSet.switchList[180] = true;
                PlayerPrefs.SetInt("ending_6", 1);
                endingName = "end_6";
                bgName = "bg_title";
            }
            else if (dataSet.fame > 12)
            {
                dataSet.switchList[177] = true;
                PlayerPrefs.SetInt("ending_7", 1);
                endingName = "end_7";
                bgName = "ed4_pr";
            }
            else
            {
                
                dataSet.switchList[178] = true;
                dataSet.switchList[180] = true;
                PlayerPrefs.SetInt("ending_8", 1);
                endingName = "end_8";
                // Switch 156 marks the end_8 variant: it is stored as "ending_8-1" so replays can
                // restore it, and runaSub makes Start keep the extra plane and swap the script.
                if (dataSet.switchList[156] == true)
                {
                    PlayerPrefs.SetInt("ending_8-1", 1);
                    runaSub = true;
                }
                bgName = "bg_title";
            }
        }
        else
        {
            // Replays the ending stored under "fastEnding" and sets switch 83 so that
            // ShowTalkWindow picks the matching "heroin" art. A name that matches no case keeps
            // the inspector's bgName.
            endingName = PlayerPrefs.GetString("fastEnding");
            switch (endingName)
            {
                case "end_1":
                    dataSet.switchList[83] = false;
                    bgName = "bg_title";
                    break;
                case "end_2":
                    dataSet.switchList[83] = false;
                    bgName = "bg_title";
                    break;
                case "end_3":
                    dataSet.switchList[83] = true;
                    bgName = "bg_title";
                    break;
                case "end_4":
                    dataSet.switchList[83] = true;
                    bgName = "ed4_pr";
                    break;
                case "end_5":
                    dataSet.switchList[83] = true;
                    bgName = "bg_sad";
                    break;
                case "end_6":
                    dataSet.switchList[83] = true;
                    bgName = "bg_title";
                    break;
                case "end_7":
                    dataSet.switchList[83] = true;
                    bgName = "ed4_pr";
                    break;
                case "end_8":
                    dataSet.switchList[83] = true;
                    bgName = "bg_title";
                    if (PlayerPrefs.GetInt("ending_8-1") == 1) runaSub = true;
                    break;
                case "end_9":
                    dataSet.switchList[83] = true;
                    bgName = "ed4_pr";
                    break;
            }
        }
        // Set for every ending, both in normal play and in replays.
        dataSet.switchList[170] = true;
        runaPlan = GameObject.Find("endingPlan_sub_runa").gameObject;
        if (runaSub == false)
        {
            // The extra plane is kept only for the end_8 variant. FixedUpdate checks runaPlan
            // before touching it, because a destroyed object tests as false.
            Destroy(runaPlan);
        }
        // The illustration is loaded before the end_8_2 rename below, so the variant shows the
        // end_8 picture but reads its own script file.
        GetComponent<Renderer>().material.mainTexture = Resources.Load("Illust/wh_" + endingName) as Texture;
        if (runaSub) endingName = "end_8_2";
        textAsset = (TextAsset)Resources.Load("SpecialEvent/" + endingName + "_" + dataSet.language, typeof(TextAsset));
        // Blank lines are dropped so that every index in the two arrays maps to a real script
        // line.
        string[] lines = textAsset.ToString().Split('\n');
        List<string> textList = new List<string>();
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length > 0) textList.Add(lines[i]);
        }
        prologueText = new string[textList.Count];
        prologueTime = new float[textList.Count];
        for (int i = 0; i < textList.Count; i++)
        {
            if (textList[i].Trim().Length > 0)
            {
                // A line without '^' throws here, and so does a non-numeric time.
                prologueTime[i] = float.Parse(textList[i].Split('^')[0], CultureInfo.InvariantCulture);
                prologueText[i] = textList[i].Split('^')[1];
            }
        }
        // Scales the panel with screen width against a 394-pixel reference: 800 px gives 2.03.
        GameObject.Find("RightUpPanel/Panel").transform.localScale *= (Screen.width / 394f);
        paperText = GameObject.Find("mainText").GetComponent<Text>();
        groupText = GameObject.Find("CenterPanel").GetComponent<CanvasGroup>();
        groupText.alpha = 0;
        // Starts the illustration fully transparent; FixedUpdate raises alpha by 6 per second,
        // about a sixth of a second to full.
        GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
        dataSet.endingMode = true;
        // The music starts after one second and the first script line after four.
        Invoke("ShowText", 4);
        Invoke("PlayBGM", 1);
    }
    void PlayBGM()
    {
        dataSet.PlayBGMSound(bgName);
    }
    void Update()
    {
        // Clicks advance the script only while a talk window is open and talking is false. talking
        // clears 0.2 seconds after each window update, so the click that triggered a window cannot
        // also skip it.
        if(nowTalkWindow != null && !talking && Input.GetMouseButtonUp(0))
        {
            ShowText();
        }
    }
    void FixedUpdate()
    {
        if (imageOn == false)
        {
            if (GetComponent<Renderer>().material.color.a < 1)
            {
                // The plane's color is read again inside this call, so the extra plane follows the
                // plane's own alpha.
                GetComponent<Renderer>().material.color = new Color(1, 1, 1, GetComponent<Renderer>().material.color.a + 6 * Time.deltaTime);
                if (runaPlan) runaPlan.GetComponent<Renderer>().material.color = new Color(1, 1, 1, GetComponent<Renderer>().material.color.a + 6 * Time.deltaTime);
            }
            else
            {
                imageOn = true;
            }
        }
        if (showAlpha == true)
        {
            if (groupText.alpha < 1)
            {
                // Rises by 2 per second, so a fade-in takes about half a second; the fade-out
                // below runs at the same rate.
                groupText.alpha = groupText.alpha + 2 * Time.deltaTime;
            }
            else
            {
                showAlpha = false;
            }
        }
        if (hideStart == true)
        {
            if (groupText.alpha > 0)
            {
                groupText.alpha = groupText.alpha - 2 * Time.deltaTime;
            }
            else
            {
                // Once the text is invisible it is cleared, and a line queued through registered
                // is shown after registeredTime seconds.
                paperText.text = string.Empty;
                hideStart = false;
                if (registered) Invoke("ShowText", registeredTime);
            }
        }
        if (endRogo)
        {
            if (rogo.alpha < 1)
            {
                rogo.alpha += 2 * Time.deltaTime;
                // While the logo rises, the illustration loses 1.2 alpha per second, and the extra
                // plane also darkens in RGB.
                GetComponent<Renderer>().material.color -= new Color(0, 0, 0, 1.2f) * Time.deltaTime;
                if (runaPlan) runaPlan.GetComponent<Renderer>().material.color -= new Color(0.4f, 0.4f, 0.4f, 1.2f) * Time.deltaTime;
            }
            else
            {
                // Runs once, because endRogo is cleared in the same branch; the buttons appear
                // three seconds after the logo is fully visible.
                Invoke("ShowStartButton", 3);
                endRogo = false;
            }
        }
    }
    void ShowText()
    {
        if (hideStart == false)
        {
            if (step < prologueText.Length)
            {
                if (prologueTime[step] != 0)
                {
                    if (prologueText[step].Contains("#hide") == false)
                    {
                        // Every text line after the first is shown in two calls. This call starts
                        // a fade-out and queues itself for 0.5 seconds later. The next call,
                        // seeing registered, shows the text, fades it in and schedules itself
                        // after that line's time.
                        if (step != 0 && registered == false)
                        {
                            registeredTime = 0.5f;
                            registered = true;
                            hideStart = true;
                        }
                        if (hideStart == false)
                        {
                            registered = false;
                            paperText.text = prologueText[step].Replace('@', '\n');
                            showAlpha = true;
                            Invoke("ShowText", prologueTime[step]);
                            step++;
                        }
                    }
                    else
                    {
                        // A "#hide" line shows nothing. It fades out the current text and makes
                        // the pause before the next line last this line's time.
                        hideStart = true;
                        registered = true;
                        paperText.text = string.Empty;
                        registeredTime = prologueTime[step];
                        step++;
                    }
                }
                else
                {
                    // Format "image:message": the part before the first ':' picks the portrait and
                    // speaker, and the message is cut at any second ':'. No timer is set, so the
                    // next line waits for a click in Update.
                    ShowTalkWindow(prologueText[step].Split(':')[1], prologueText[step].Split(':')[0]);
                    step++;
                }
            }
            else
            {
                
                // After the last line, any open window closes and hideStart blocks further lines;
                // the logo starts two seconds later.
                if (nowTalkWindow != null) CloseTalkWindow();
                hideStart = true;
                Invoke("EndRogo", 2);
            }
            if (volumeDown)
            {
                // Each ShowText call lowers volume by 5% until it drops to 0.05, then sets it to
                // zero.
                if (dataSet.GetComponent<AudioSource>().volume > 0.05f)
                {
                    dataSet.GetComponent<AudioSource>().volume *= 0.95f;
                }
                else
                {
                    dataSet.GetComponent<AudioSource>().volume = 0f;
                    volumeDown = false;
                    
                }
            }
        }
    }
    void EndRogo()
    {
        endRogo = true;
    }
    public void CloseTalkWindow()
    {
        
        // Plays the close animations and forgets the window; a null window does nothing.
        if (nowTalkWindow)
        {
            dataSet.PlaySound("clicked_2");
            nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_close");
            nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_close");
            nowTalkWindow = null;
        }
        
    }
    public void ShowTalkWindow(string msg, string image)
    {
        talking = true;
        // Fades out any centre text so it does not overlap the dialogue; registered is not set, so
        // no timed line is queued from here.
        if (paperText.text != string.Empty) hideStart = true;
        // With switch 83 set, "heroin" portraits use the "heroin14" images, so "heroin_a" becomes
        // "heroin14_a".
        if (image.Contains("heroin") && dataSet.switchList[83] == true) image = image.Replace("heroin", "heroin14");
        if(nowTalkWindow == null)
        {
            // The prefab, its Canvas parent and the scale are looked up only on the first window
            // and reused afterwards.
            if(talkWindow == null)
            {
                talkWindow = Resources.Load("UIPanel/talkWindow_1") as GameObject;
                mother = GameObject.Find("Canvas").transform;
                multiRatio = Screen.height / 392f;
            }
            nowTalkWindow = Instantiate(talkWindow, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            nowTalkWindow.transform.SetParent(mother);
            nowTalkWindow.GetComponent<RectTransform>().localScale *= multiRatio;
            // Puts the window's bottom edge at the screen bottom. Example: height 784 gives
            // multiRatio 2, and a sizeDelta.y of 100 gives y = -392 + 100 = -292.
            nowTalkWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -Screen.height / 2 + nowTalkWindow.GetComponent<RectTransform>().sizeDelta.y / 2 * multiRatio);
            
        }
        else
        {
            // The speaker name comes from the portrait key's part before '_'. A new speaker gets
            // close animations on the old window and a fresh instance, while the same speaker only
            // replays the pop animations.
            if(talkingName != dataSet.readCharacterName(image.Split('_')[0]))
            {
                dataSet.PlaySound("clicked_2");
                nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_close");
                nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_close");
                nowTalkWindow = Instantiate(talkWindow, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                nowTalkWindow.transform.SetParent(mother);
                nowTalkWindow.GetComponent<RectTransform>().localScale *= multiRatio;
                nowTalkWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -Screen.height / 2 + nowTalkWindow.GetComponent<RectTransform>().sizeDelta.y / 2 * multiRatio);
            }
            else
            {
                dataSet.PlaySound("clicked_2");
                nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_pop");
                nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_pop");
            }
        }
        // With a portrait, the sprite and the plain name and text fields are filled. With "none"
        // or a missing sprite, the image is hidden and the "_2" fields are used instead.
        if (image.Split('-')[0] != "none" && Resources.Load("Illust/" + image, typeof(Sprite)))
        {
            nowTalkWindow.transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
            nowTalkWindow.transform.Find("Image").GetComponent<Image>().sprite = (Sprite)Resources.Load("Illust/" + image, typeof(Sprite));
            talkingName = dataSet.readCharacterName(image.Split('_')[0]);
            nowTalkWindow.transform.Find("talkWindow/nameText").GetComponent<Text>().text = talkingName;
            nowTalkWindow.transform.Find("talkWindow/talkText").GetComponent<Text>().text = msg;
            nowTalkWindow.transform.Find("talkWindow/nameText_2").GetComponent<Text>().text = string.Empty;
            nowTalkWindow.transform.Find("talkWindow/talkText_2").GetComponent<Text>().text = string.Empty;
        }
        else
        {
            nowTalkWindow.transform.Find("Image").GetComponent<Image>().color = new Color(0, 0, 0, 0);
            talkingName = dataSet.readCharacterName(image.Split('_')[0]);
            nowTalkWindow.transform.Find("talkWindow/nameText").GetComponent<Text>().text = string.Empty;
            nowTalkWindow.transform.Find("talkWindow/talkText").GetComponent<Text>().text = string.Empty;
            nowTalkWindow.transform.Find("talkWindow/nameText_2").GetComponent<Text>().text = talkingName;
            nowTalkWindow.transform.Find("talkWindow/talkText_2").GetComponent<Text>().text = msg;
        }
        if (GameObject.Find("button_skipTalk")) Destroy(GameObject.Find("button_skipTalk").gameObject);
        Invoke("ReleaseTalking", 0.2f);
    }
    void ReleaseTalking()
    {
        talking = false;
    }
    void ShowStartButton()
    {
        startButton.GetComponent<CanvasGroup>().alpha = 1;
        startButton.GetComponent<Button>().interactable = true;

        // Continue appears only after end_6 or end_8 in normal play. Otherwise it is destroyed,
        // and only-ending mode is cleared either way.
        if (!dataSet.onlyEndingMode && continueButton && dataSet.switchList[180])
        {
            continueButton.GetComponent<CanvasGroup>().alpha = 1;
            continueButton.GetComponent<Button>().interactable = true;
        }
        else if(continueButton)
        {
            Destroy(continueButton);
        }
        dataSet.onlyEndingMode = false;
    }
    void ToRoomContinue()
    {
        // Asks for confirmation first; the panel is given this object and the name of the method
        // to call.
        roomCenter.CreateQuestionPanel(gameObject, "ToRoomContinueFinal", 98);
    }
    void ToRoomContinueFinal()
    {
        volumeDown = true;
        // Resets the world clock, both mode flags and the BGM name before loading the Room scene.
        dataSet.worldTime = 0;
        dataSet.endingMode = false;
        dataSet.titleMode = false;
        roomCenter.OpenBlackPanel("Room");
        dataSet.onlyEndingMode = false;
        dataSet.nowBGMname = string.Empty;
    }
    void ToRoom()
    {
        volumeDown = true;
        dataSet.endingMode = false;
        // Unlike the continue path, this keeps titleMode set because the Title scene is loaded
        // next.
        dataSet.titleMode = true;
        roomCenter.OpenBlackPanel("Title");
    }
}
