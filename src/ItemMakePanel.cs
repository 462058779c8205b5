/*
 * Builds and drives the item-making screen. Start finds the scene's UI objects by name, lays out
 * one button per entry of the data set's book list, then fills a grid from book 1's resource file.
 * Choosing a book through ShowList destroys the old grid buttons and builds new ones. MakeItem
 * checks the selected button and opens a confirmation panel that calls back MakeIt by name. MakeIt
 * then registers the new item and takes the ingredients. igrList, igrImages and needCounts are
 * matched by slot index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemMakePanel : MonoBehaviour {

    private RoomCenter roomCenter;
    private DataSet dataSet;
    private GameObject contentsPanel;
    private GameObject bookContentsPanel;
    private GameObject nowBookButton;
    public GameObject nowItemButton;
    /// <summary>
    /// Grid origin, read from the "iniPos" object. ShowBookList declares a local of the same name
    /// that hides this field.
    /// </summary>
    private Vector2 iniPos;
    /// <summary>
    /// Captured once in Start so that each ShowList call can reset the grid height before it is
    /// extended again.
    /// </summary>
    private Vector2 iniContentsSize;
    private Text magicBookTitle;
    public Image targetImage;

    private Image igrImage_0;
    private Image igrImage_1;
    private Image igrImage_2;
    private Image igrImage_3;
    private Text needCount_0;
    private Text needCount_1;
    private Text needCount_2;
    private Text needCount_3;

    public Text nameText;
    public Text explainText;

    private List<GameObject> buttonList = new List<GameObject>();
    /// <summary>
    /// One ingredient id per slot, matched by index to needCounts. MakeIt skips a slot whose id is
    /// an empty string, and its loop expects at least as many entries as needCounts has.
    /// </summary>
    public List<string> igrList = new List<string>();
    public List<Image> igrImages = new List<Image>();
    public List<Text> needCounts = new List<Text>();

    // Use this for initialization
    void Start () {
        // Order matters here: contentsPanel and its size must be known before ShowList(1).
        // ShowBookList must also run first, because ShowList finds the book button named
        // "magicBook_1" by name.
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        contentsPanel = transform.Find("itemMakePanel_sub/contentsPanel/rectPanel").gameObject;
        iniContentsSize = contentsPanel.GetComponent<RectTransform>().sizeDelta;
        GameObject.Find("button_closeItemMakePanel").GetComponent<ButtonBasic>().targetObj = GameObject.Find("RoomCenter").gameObject;
        magicBookTitle = GameObject.Find("infoText_magicBook").GetComponent<Text>();
        iniPos = GameObject.Find("iniPos").GetComponent<RectTransform>().anchoredPosition;
        igrImage_0 = GameObject.Find("igrImage_0").GetComponent<Image>(); igrImage_1 = GameObject.Find("igrImage_1").GetComponent<Image>(); igrImage_2 = GameObject.Find("igrImage_2").GetComponent<Image>(); igrImage_3 = GameObject.Find("igrImage_3").GetComponent<Image>();
        // The order of adding sets slot indexes 0 to 3, which ShowItemInfo and MakeIt index into.
        igrImages.Add(igrImage_0); igrImages.Add(igrImage_1); igrImages.Add(igrImage_2); igrImages.Add(igrImage_3);
        needCount_0 = GameObject.Find("needCountText_0").GetComponent<Text>(); needCount_1 = GameObject.Find("needCountText_1").GetComponent<Text>(); needCount_2 = GameObject.Find("needCountText_2").GetComponent<Text>(); needCount_3 = GameObject.Find("needCountText_3").GetComponent<Text>();
        needCounts.Add(needCount_0); needCounts.Add(needCount_1); needCounts.Add(needCount_2); needCounts.Add(needCount_3);
        nameText = GameObject.Find("targetNameText").GetComponent<Text>();
        explainText = GameObject.Find("targetExplainText").GetComponent<Text>();
        targetImage = GameObject.Find("targetImage").GetComponent<Image>();

        ShowBookList();
        ShowList(1);
    }

    void ShowItemInfo(int num) {
        // The item id is the second '_'-separated part of the slot sprite's name, so
        // "itemSprite_abc" gives "abc". A result of "none" marks an empty slot, and no window
        // opens.
        string imageKinds0 = igrImages[num].sprite.name.Split('_')[1];
        if (imageKinds0 != "none")
        {
            roomCenter.CreateWindow("itemResultPanel");
            roomCenter.nowPanel.GetComponent<ItemResultPanel>().onlyConfirm = true;
            // Only indexes 0 to 2 of the result are used, as name, explanation and area. An area
            // of "-" adds nothing; any other value appends UI text 138 with ^area replaced by the
            // character's name.
            List<string> text = dataSet.readXML(dataSet.itemListXML, "id," + imageKinds0 + ",name_" + dataSet.language + ",explain_" + dataSet.language + ",area");
            if (text[2] != "-")
            {
                text[1] = text[1] + "  " + dataSet.GetUIText(138).Replace("^area", dataSet.readCharacterName(text[2]));
            }
            roomCenter.nowPanel.GetComponent<ItemResultPanel>().ShowItemInfo(imageKinds0, text[0], text[1]);
        }
    }

    void MakeItem() {
        // The guards run in order: no selected button shows popup 14, and a button that cannot be
        // made shows popup 5. Either one stops before the question panel opens.
        if (nowItemButton == null) {
            roomCenter.ShowInfoPopWindow(14);
            return;
        }
        if (nowItemButton.GetComponent<ItemListButton>().makingPosibility == false) {
            roomCenter.ShowInfoPopWindow(5);
            return;
        }
        // The panel calls "MakeIt" on this object when it is answered. The #ntime placeholder in
        // its text is replaced just below.
        roomCenter.CreateQuestionPanel(gameObject, "MakeIt", 15);
        // The time is floor(cost / 250) with a minimum of 1. A cost of 600 gives 2, and a cost of
        // 200 gives 0, which is raised to 1. MakeIt repeats this formula, so the two must stay in
        // step.
        float useTime = Mathf.Floor(nowItemButton.GetComponent<ItemListButton>().cost / 250f);
        if (useTime < 1)
        {
            useTime = 1;
        }
        roomCenter.nowPanel.transform.Find("questionPanel_sub/questionText").GetComponent<Text>().text = roomCenter.nowPanel.transform.Find("questionPanel_sub/questionText").GetComponent<Text>().text.Replace("#ntime", useTime.ToString());
    }

    void MakeIt() {
        if (dataSet.nowHp <= 0 || dataSet.nowMp <= 0)
        {
            roomCenter.CloseWindow();
            roomCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[26], "heroin_normal");
            return;
        }
        roomCenter.registerdTime = Mathf.Floor(nowItemButton.GetComponent<ItemListButton>().cost / 250f);
        if (roomCenter.registerdTime < 1)
        {
            roomCenter.registerdTime = 1;
        }
        roomCenter.AddNewCreatedItem(nowItemButton.GetComponent<ItemListButton>().id, nowItemButton.GetComponent<ItemListButton>().itemName, nowItemButton.GetComponent<ItemListButton>().itemExplain);
        for (int i = 0; i < needCounts.Count; i++)
        {
            // Each count text has the form "held/needed", and only the part after '/' is used. For
            // "3/5", the needed amount is 5.
            string[] numData = needCounts[i].text.Split('/');
            if (igrList[i].Length > 0)
            {
                int baggedCount = dataSet.CountItem(igrList[i]);
                // If the held count covers the need, exactly the needed amount is taken by
                // RemoveItem. Otherwise whatever is held is taken and the shortfall goes to
                // RemoveBagItem. With need 5 and 3 held, that is RemoveItem 3 and RemoveBagItem 2.
                // With 0 held, only RemoveBagItem 5 runs.
                if (baggedCount >= int.Parse(numData[1]))
                {
                    dataSet.RemoveItem(igrList[i], int.Parse(numData[1]));
                }
                else
                {
                    if (baggedCount > 0)
                    {
                        dataSet.RemoveItem(igrList[i], baggedCount);
                    }
                    dataSet.RemoveBagItem(igrList[i], Mathf.Abs(int.Parse(numData[1]) - baggedCount));
                }
            }
        }
    }

    void ShowBookList() {
        Vector2 iniPos = GameObject.Find("magicBookIniPos").GetComponent<RectTransform>().anchoredPosition;
        bookContentsPanel = GameObject.Find("magicBookPanel/rectPanel").gameObject;
        for (int i = 0; i < dataSet.bookList.Count; i++) {
            GameObject button = Instantiate(Resources.Load("UIPanel/Buttons/magicBookButton") as GameObject, transform.position, Quaternion.identity) as GameObject;
            button.GetComponent<ButtonBasic>().targetObj = this.gameObject;
            // The number after the first '_' of the book entry is passed back through intMessage
            // and picks the sprite "itemSprite_magicBook_<n>".
            int bookNum = int.Parse(dataSet.bookList[i].Split('_')[1]);
            button.GetComponent<ButtonBasic>().intMessage = bookNum;
            button.transform.SetParent(bookContentsPanel.transform);
            // Books are spaced 90 apart, shifted left by 45 per book. With 3 books the x offsets
            // are -135, -45 and 45.
            button.GetComponent<RectTransform>().anchoredPosition = iniPos +  new Vector2(90 * i - 45 * dataSet.bookList.Count, 0);
            button.name = dataSet.bookList[i];
            button.transform.localScale *= roomCenter.multiRatio * 0.9f;
            button.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Item/itemSprite_magicBook_" + bookNum, typeof(Sprite)) as Sprite;
        }
        // The width allows 90 per book plus one more 90. With 3 books that is 360.
        bookContentsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(90 + 90 * dataSet.bookList.Count, 100);
    }

    void ShowList(int bookNum) {
        // The previously chosen book returns to white, and the new one is tinted (.5, 1, 1) to
        // mark it.
        if (nowBookButton) {
            nowBookButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        nowBookButton = GameObject.Find("magicBook_" + bookNum).gameObject;
        nowBookButton.GetComponent<Image>().color = new Color(.5f, 1, 1, 1);

        // The old grid buttons are destroyed and the list is cleared, so buttonList holds only the
        // current book's entries.
        for (int i = 0; i < buttonList.Count; i++)
        {
            Destroy(buttonList[i]);
        }
        buttonList.Clear();
        magicBookTitle.text = dataSet.readXML(dataSet.itemListXML, "id," + "magicBook_" + bookNum + ",name_" + dataSet.language)[0];

        // 魔法陣ファイルを読む
        TextAsset textAsset = (TextAsset)Resources.Load("XML/magicBook_" + bookNum, typeof(TextAsset));
        // The file holds two comma-separated sections divided by '/'. The first lists magic circle
        // ids and the second lists item ids, so at least one '/' is required.
        string[] circleFile = textAsset.ToString().Split('/');
        string[] circleData_0 = circleFile[0].Split(',');
        string[] circleData_1 = circleFile[1].Split(',');
        int listNum = 0;
        for (int i = 0; i < circleData_0.Length; i++) {
            GameObject button_0 = Instantiate(Resources.Load("UIPanel/Buttons/itemListButton") as GameObject, iniPos, Quaternion.identity) as GameObject;
            button_0.transform.SetParent(contentsPanel.transform);
            // The grid has 3 columns on a 90 step, and listNum keeps counting across both sections
            // so items follow the circles. Entry 4 sits in column 1, row 1, at offset (90, -90).
            button_0.GetComponent<RectTransform>().anchoredPosition = iniPos + new Vector2(90 * (listNum % 3), -90 * Mathf.Floor(listNum / 3));
            button_0.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Magic/magicCircle_" + circleData_0[i], typeof(Sprite)) as Sprite;
            button_0.GetComponent<ItemListButton>().id = circleData_0[i];
            button_0.GetComponent<ItemListButton>().kinds = "magicPlan";
            buttonList.Add(button_0);
            button_0.name = "itemListButton_" + listNum;
            button_0.transform.localScale *= roomCenter.multiRatio * 0.9f;
            listNum++;
        }
        for (int i = 0; i < circleData_1.Length; i++) {
            GameObject button_1 = Instantiate(Resources.Load("UIPanel/Buttons/itemListButton") as GameObject, iniPos, Quaternion.identity) as GameObject;
            button_1.transform.SetParent(contentsPanel.transform);
            button_1.GetComponent<RectTransform>().anchoredPosition = iniPos + new Vector2(90 * (listNum % 3), -90 * Mathf.Floor(listNum / 3));
            // Ids containing "pat" load their picture from Illust; all other ids use the item
            // sprite set.
            if (circleData_1[i].Contains("pat")) {
                button_1.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Illust/" + circleData_1[i], typeof(Sprite)) as Sprite;
            }
            else {
                button_1.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Item/itemSprite_" + circleData_1[i], typeof(Sprite)) as Sprite;
            }
            button_1.GetComponent<ItemListButton>().id = circleData_1[i];
            button_1.GetComponent<ItemListButton>().kinds = "item";
            buttonList.Add(button_1);
            button_1.name = "itemListButton_" + listNum;
            button_1.transform.localScale *= roomCenter.multiRatio * 0.9f;
            listNum++;
        }
        // The row count is rounded up. The height is only extended when there are 12 or more
        // entries, and it starts again from the original size on every call.
        contentsPanel.GetComponent<RectTransform>().sizeDelta = iniContentsSize;
        if (listNum / 3 > 3)
        {
            // For 13 entries, ceil(13 / 3) is 5, so 180 × 4 = 720 is added to the original height.
            contentsPanel.GetComponent<RectTransform>().sizeDelta += new Vector2(0, 180 * (Mathf.Ceil(listNum / 3f) - 1));
        }
    }

    void ShowFirstItem() {
        // Works only after ShowList has built at least one button. It sends "ShowInfo" to the
        // first grid entry.
        buttonList[0].SendMessage("ShowInfo");
    }
}
