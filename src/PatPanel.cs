/*
 * Lists every warrior XML entry whose pat field contains pat or ridingPat as a row of buttons,
 * darkening those not in dataSet.myAnimals. Owned buttons carry their list index and unowned ones
 * -1, which ShowInfo uses either to open a patInfoPanel wired back to this panel or to show info
 * pop 80. SetPat then records the chosen pat in dataSet and roomCenter. LateUpdate shares
 * dataSet.scrolling and roomCenter.dragStart with ScrollSub so a list scroll and a room drag don't
 * both start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;

public class PatPanel : MonoBehaviour {
    private GameObject contentsPanel;
    private DataSet dataSet;
    private RoomCenter roomCenter;
    private ScrollRect cMother;
    private List<string> patAllList = new List<string>();
    private bool touchChecking;
    private string nowPatID;
    private string nowPatName;
    private int nowPatNum;
    
	void Start () {
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        contentsPanel = transform.Find("patListPanel_sub/listPanel/contents").gameObject;
        Vector3 iniPos = transform.Find("patListPanel_sub/listPanel/contents/iniPos").transform.position;
        roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
        cMother = transform.Find("patListPanel_sub/listPanel").GetComponent<ScrollRect>();

        foreach (XmlNode xn in dataSet.warriorListXML.SelectNodes("Contents/Content")) {
            if (xn.SelectSingleNode("pat").InnerText.Contains("pat") || xn.SelectSingleNode("pat").InnerText.Contains("ridingPat")) {
                patAllList.Add(xn.SelectSingleNode("id").InnerText);
			}
		}

        // Content is 80 per button plus 90 wide and shifted right by 80 per button; buttons sit at
        // 80i - 40n, so 3 pats land at -120, -40 and 40.
        contentsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2((80 * patAllList.Count + 90), 85);
        contentsPanel.GetComponent<RectTransform>().anchoredPosition += new Vector2(80 * patAllList.Count, 0);

        for (int i = 0; i < patAllList.Count; i++) {
            GameObject obj = Instantiate(Resources.Load("UIPanel/Buttons/patListButton") as GameObject, iniPos, Quaternion.identity) as GameObject;
            obj.transform.SetParent(contentsPanel.transform);
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(80 * i - patAllList.Count * 40, 0);

            obj.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Illust/pat_" + patAllList[i], typeof(Sprite)) as Sprite;
            obj.GetComponent<ButtonBasic>().targetObj = gameObject.gameObject;

            //  인벤토리에 없으면 이미지 어둡게 
            bool patCheck = false;
            for (int n = 0; n < dataSet.myAnimals.Count; n++) {
                if (dataSet.myAnimals[n] == patAllList[i]) {
                    patCheck = true;
                }
            }

            if (!patCheck) {
                obj.transform.Find("Image").GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
                // -1 marks an unowned pat; ShowInfo treats it as not selectable.
                obj.GetComponent<ButtonBasic>().intMessage = -1;
            } else {
                obj.GetComponent<ButtonBasic>().intMessage = i;
            }
            obj.transform.localScale = obj.transform.localScale * roomCenter.multiRatio * 0.9f;
        }

        // The info text stays only when no pats are listed.
        if (patAllList.Count > 0) {
            Destroy(transform.Find("patListPanel_sub/infoText").gameObject);
        }
        
        // With cameraMovingNum 2 the backdrop and close button are removed.
        if (roomCenter.cameraMovingNum == 2 && transform.Find("black")) {
            Destroy(transform.Find("black").gameObject);
            Destroy(GameObject.Find("button_closePatListPanel").gameObject);
        }
}

    private void ShowInfo(int num) {
        if (num != -1) {
            nowPatNum = num;
            // Any open info pop is destroyed before the new window is created.
            if (GameObject.Find("infoPopWindow")) {
                Destroy(GameObject.Find("infoPopWindow").gameObject);
            }
            nowPatID = patAllList[num];
            roomCenter.CreateWindow("patInfoPanel");

            List<string> textList = dataSet.readXML(dataSet.warriorListXML, "id," + nowPatID + ",name_" + dataSet.language + ",explain_" + dataSet.language);

            // CreateWindow's panel is read back as the last entry of roomCenter.panelList;
            // textList holds the name, then the explanation.
            GameObject myMother = roomCenter.panelList[roomCenter.panelList.Count - 1];
            nowPatName = textList[0];
            myMother.transform.Find("patInfoPanel_sub/nameText").GetComponent<Text>().text = nowPatName;
            myMother.transform.Find("patInfoPanel_sub/infoText").GetComponent<Text>().text = textList[1];

            myMother.transform.Find("patInfoPanel_sub/button_yes").GetComponent<ButtonBasic>().targetObj = gameObject.gameObject;
            myMother.transform.Find("patInfoPanel_sub/button_no").GetComponent<ButtonBasic>().targetObj = gameObject.gameObject;

            myMother.transform.Find("patInfoPanel_sub/patImage").GetComponent<Image>().sprite = Resources.Load("Illust/pat_" + nowPatID, typeof(Sprite)) as Sprite;
        } else {
            roomCenter.ShowInfoPopWindow(80);
        }
    }

    void LateUpdate() {
        // Releasing the touch ends both scrolling and any room drag; a near-still list (below 0.5
        // horizontal speed) also ends scrolling.
        if (Input.GetMouseButtonUp(0)) {
            dataSet.scrolling = false;
            roomCenter.dragStart = false;
        }

        if (Mathf.Abs(cMother.velocity.x) < 0.5f) {
            dataSet.scrolling = false;
        }

        // A new room drag starts only when the list isn't scrolling, only one panel is open and
        // the camera is still; its start x is kept for RoomCenter.
        if (Input.GetMouseButtonDown(0) && !dataSet.scrolling && roomCenter.panelList.Count == 1 && !roomCenter.cameraMoving) {
            roomCenter.dragStart = true;
            roomCenter.iniTouchPointX = Input.mousePosition.x;
        }
    }

    private void SetPat() {
        dataSet.nowAnimal = nowPatID;
        roomCenter.nowPatNum = nowPatNum;
        roomCenter.ShowInfoPopWindow(26);
        // Info pop 26's text has its %pName placeholder filled with the chosen name.
        GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("%pName", nowPatName).ToString();
        if (roomCenter.cameraMovingNum == 5) {
            GameObject.Find("doorPanel").SendMessage("CheckPat");
        }
        roomCenter.CloseWindow();
    }

    private void CloseWindow() {
        // With cameraMovingNum 5, RoomCenter.CloseWindow runs with cameraToIniPos false, and the
        // flag is set true afterwards.
        if (roomCenter.cameraMovingNum == 5) {
            roomCenter.cameraToIniPos = false;
        }
        roomCenter.CloseWindow();
        if (roomCenter.cameraMovingNum == 5) {
            roomCenter.cameraToIniPos = true;
        }
    }
}
