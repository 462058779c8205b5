/*
 * Lets the player fill three magic slots, each holding up to three plan IDs. Start builds one
 * button per entry of dataSet.magicPlanList, marks those already in any slot as ready and shows
 * slot nowSlotNum. ShowSlot copies a slot's comma-separated IDs into ids and loads each one's
 * power and needMp, which SetNowPlanInfoText and PutPattern read. MoveSlot steps between slots and
 * SaveSlot writes ids back into dataSet.magicSlot. ids must already hold at least
 * maxIngredientCount entries, since ShowSlot only overwrites existing entries but then reads that
 * many.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MagicPanel : MonoBehaviour {
    private DataSet dataSet;
    private GameObject contentsPanel;

    public List<GameObject> buttonList = new List<GameObject>();
    public GameObject putButton;
    public GameObject nowInfoButton;

    public List<string> ids = new List<string>();
    public List<string> mergedPlanList = new List<string>();
    /// <summary>
    /// Number of slots MoveSlot wraps through; the readiness check in Start and the image loop in
    /// ShowSlot use a fixed 3 instead.
    /// </summary>
    private int maxSlotCount = 3;
    public int maxIngredientCount = 3;

    public float[] powers;
    public float[] needMps;

    public List<Image> plans = new List<Image>();
    public Image innerImage, middleImage, outImage;

    public float saveMpRate;

    private Text slotName;
    private Text mergedPlanInfoText;
    public Text usingInfoText;
    public int nowSlotNum;

    private RoomCenter roomCenter;
    /// <summary>
    /// Set by PutPattern just before it calls RemoveIngredient, letting position 0 be replaced;
    /// RemoveIngredient clears it again on every call.
    /// </summary>
    private bool centerSetting;

    void Start() {
        // Allocated before ShowSlot runs below, which writes one power and needMp per ingredient
        // index.
        powers = new float[maxIngredientCount];
        needMps = new float[maxIngredientCount];

        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        putButton = GameObject.Find("button_set").gameObject;
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        slotName = GameObject.Find("slotName").GetComponent<Text>();
        usingInfoText = GameObject.Find("useInfoText").GetComponent<Text>();
        GameObject.Find("button_closeMagicPanel").GetComponent<ButtonBasic>().targetObj = GameObject.Find("RoomCenter").gameObject;
        roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();

        innerImage = GameObject.Find("magicPlan_0").GetComponent<Image>();
        middleImage = GameObject.Find("magicPlan_1").GetComponent<Image>();
        outImage = GameObject.Find("magicPlan_2").GetComponent<Image>();
        plans.Add(innerImage);
        plans.Add(middleImage);
        plans.Add(outImage);

        mergedPlanInfoText = GameObject.Find("mergedPlanInfoText").GetComponent<Text>();

        ShowSlot(nowSlotNum);

        contentsPanel = transform.Find("magicPanel_sub/markListPanel/contents").gameObject;

        Vector3 iniPos = transform.Find("magicPanel_sub/markListPanel/contents/iniPos").transform.position;
        float buttonPosition = 0;
        putButton = GameObject.Find("button_set").gameObject;

        // Picks the x of the first button so the row, 80 units per button, sits around the origin:
        // 4 plans start at -115, giving -115, -35, 45, 125; 3 plans start at -80, giving -80, 0,
        // 80.
        if (dataSet.magicPlanList.Count % 2 == 0) {
            buttonPosition = -(dataSet.magicPlanList.Count / 2f) * 80 + 45;
        } else {
            buttonPosition = -((dataSet.magicPlanList.Count - 1) / 2f * 80);
        }
        contentsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(80 * dataSet.magicPlanList.Count + 45, 85);

        for (int i = 0; i < dataSet.magicPlanList.Count; i++) {
            GameObject obj = Instantiate(Resources.Load("UIPanel/Buttons/magicPlanButton") as GameObject, iniPos, Quaternion.identity) as GameObject;
            obj.GetComponent<MagicPlanButton>().dataSet = dataSet;
            obj.transform.SetParent(contentsPanel.transform);
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(buttonPosition + 80 * i, 0);
            obj.GetComponent<MagicPlanButton>().myID = dataSet.magicPlanList[i];
            string newMagicID = dataSet.magicPlanList[i].Split('_')[0];
            obj.GetComponent<MagicPlanButton>().magicInfo = dataSet.readXML_enabled(dataSet.magicPlanListXML, "id," + newMagicID + ",id,pos,type,power,needMp,needItem,needCost,name_" + dataSet.language + ",explain_" + dataSet.language);
            obj.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Magic/magicCircle_" + newMagicID, typeof(Sprite)) as Sprite;
            obj.GetComponent<MagicPlanButton>().magicPanel = GetComponent<MagicPanel>();

            // Only the first button is told to show its info, so one plan's info is shown when the
            // panel opens.
            if (i == 0) {
                obj.SendMessage("ShowInfo");
            }

            buttonList.Add(obj);
            obj.transform.localScale = obj.transform.localScale * roomCenter.multiRatio * 0.9f;
            obj.name = "magicPlanButton_" + i;
        }

        // Each button whose ID equals any of the three comma fields of any of the three saved
        // slots gets SetReady; every magicSlot entry therefore needs at least three fields.
        for (int j = 0; j < buttonList.Count; j++) {
            for (int i = 0; i < 3; i++) {
                for (int k = 0; k < 3; k++) {
                    if (buttonList[j].GetComponent<MagicPlanButton>().myID == dataSet.magicSlot[i].Split(',')[k]) {
                        buttonList[j].SendMessage("SetReady");
                    }
                }
            }
        }

        // Counts plans whose ID contains inn or mnc; with fewer than two, both slot-switching
        // buttons are disabled.
        int slotCount = 0;
        for (int i = 0; i < dataSet.magicPlanList.Count; i++) {
            if (dataSet.magicPlanList[i].Contains("inn") || dataSet.magicPlanList[i].Contains("mnc")) {
                slotCount++;
            }
        }

        if (slotCount < 2) {
            GameObject.Find("button_leftSlot").GetComponent<Button>().interactable = false;
            GameObject.Find("button_rightSlot").GetComponent<Button>().interactable = false;
        }
    }

    public void ShowSlot(int num) {
        slotName.text = dataSet.GetUIText(21) + (nowSlotNum + 1) + ")";
        string[] slotSplit = dataSet.magicSlot[num].Split(',');
        for (int i = 0; i < ids.Count; i++) {
           ids[i] = slotSplit[i];
        }

        // An empty field shows the basic image for its position index; otherwise the part of the
        // ID before the first underscore picks the circle sprite.
        for (int i = 0; i < 3; i++) {
            if (slotSplit[i] == string.Empty) {
                plans[i].sprite = Resources.Load("Magic/magicPlan_basic_" + i, typeof(Sprite)) as Sprite;
            } else {
                plans[i].sprite = Resources.Load("Magic/magicCircle_" + slotSplit[i].Split('_')[0], typeof(Sprite)) as Sprite;
            }
        }

        // Fills powers and needMps from the plan XML, using zero for empty IDs; SetNowPlanInfoText
        // and PutPattern treat a powers[0] of zero as an empty first position.
        for (int i = 0; i < maxIngredientCount; i++) {
            string newMagicID = ids[i].Split('_')[0];
            if (ids[i] != string.Empty) {
                List<string> magicPowerAndMp = dataSet.readXML_enabled(dataSet.magicPlanListXML, "id," + newMagicID + ",power,needMp");
                GameObject.Find("slot_id_" + i + "/Image").GetComponent<Image>().sprite = Resources.Load("Magic/magicCircle_" + newMagicID, typeof(Sprite)) as Sprite;
                powers[i] = float.Parse(magicPowerAndMp[0]);
                needMps[i] = float.Parse(magicPowerAndMp[1]);
            } else {
                GameObject.Find("slot_id_" + i + "/Image").GetComponent<Image>().sprite = Resources.Load("Magic/magicPlan_basic_" + i, typeof(Sprite)) as Sprite;
                powers[i] = 0;
                needMps[i] = 0;
            }
        }

        SetNowPlanInfoText();
    }

    /// <summary>
    /// Position 0 can't be cleared directly (info pop 8) unless PutPattern set centerSetting; even
    /// then, with fewer than three plans and no event running, a talk line is shown and closed
    /// after two seconds instead. Otherwise the button holding ids[num] is told to remove its plan,
    /// stopping at the first match.
    /// </summary>
    private void RemoveIngredient(int num) {
        if (num == 0 && !centerSetting) {
            roomCenter.ShowInfoPopWindow(8);
        } else if (num == 0 && dataSet.magicPlanList.Count < 3 && !roomCenter.eventing) {
            roomCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[239], "heroin_normal");
            Invoke("CloseTalkWindow", 2f);
        } else {
            for (int i = 0; i < buttonList.Count; i++) {
               if (buttonList[i].GetComponent<MagicPlanButton>().myID == ids[num]) {
                   buttonList[i].SendMessage("RemoveMyPlan");
                   break;
               }
            }
        }

        if (GameObject.Find("doorPanel")) {
            GameObject.Find("doorPanel").SendMessage("ShowMagicList");
        }
        
        centerSetting = false;
    }

    private void PutPattern() {
        // A plan is refused (info pop 7) while the first position is empty, unless its second info
        // field is "0".
        if (powers[0] == 0 && nowInfoButton.GetComponent<MagicPlanButton>().magicInfo[1] != "0") {
            roomCenter.ShowInfoPopWindow(7);
        } else {
            // centerSetting must be set before RemoveIngredient so that clearing position 0 is
            // allowed; the plan at the selected button's position is removed before the new one is
            // set.
            centerSetting = true;
            RemoveIngredient(nowInfoButton.GetComponent<MagicPlanButton>().myPosNum);
            nowInfoButton.SendMessage("SetPattern");

            if (GameObject.Find("doorPanel")) {
                GameObject.Find("doorPanel").SendMessage("ShowMagicList");
            }
        }
    }

    private void CloseTalkWindow() {
        roomCenter.CloseTalkWindow();
    }

    public void SaveSlot() {
        dataSet.PlaySound("buttonTouch_1");
        // Stores the slot as "a,b,c"; ShowSlot splits it back on commas, so empty IDs keep their
        // places.
        dataSet.magicSlot[nowSlotNum] = ids[0] + ',' + ids[1] + ',' + ids[2];

        if (GameObject.Find("doorPanel")) {
            GameObject.Find("doorPanel").SendMessage("ShowMagicList");
        }
    }

    private void MoveSlot(int dir) {
        for (int i = 0; i < ids.Count; i++) {
            ids[i] = string.Empty;
        }
        dataSet.PlaySound("buttonTouch_1");
        // Steps nowSlotNum by dir with wraparound: with three slots, 2 + 1 becomes 0 and 0 - 1
        // becomes 2.
        nowSlotNum += dir;
        if (nowSlotNum > maxSlotCount - 1) {
            nowSlotNum = 0;
        } else if(nowSlotNum < 0) {
            nowSlotNum = maxSlotCount - 1;
        }

        ShowSlot(nowSlotNum);

        // nowInfoButton may be unset, so the message is sent only when it exists.
        if (nowInfoButton) {
            nowInfoButton.SendMessage("CheckPutButton");
        }
    }

    public void SetNowPlanInfoText() {
        // Shows the merged explanation of all three IDs only while the first position has power;
        // otherwise UI text 34.
        if (powers[0] > 0) {
            mergedPlanInfoText.text = dataSet.MakeMergedMagicPlanExplain(ids[0] + ',' + ids[1] + ',' + ids[2]);
        } else {
            mergedPlanInfoText.text = dataSet.GetUIText(34);
        }
    }
}
