/*
 * Called when the list scrolls: unless the camera is moving, it sets dataSet.scrolling and cancels
 * roomCenter.dragStart, which PatPanel's LateUpdate later clears and checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollSub : MonoBehaviour {
    private DataSet dataSet;
    private RoomCenter roomCenter;

    // Use this for initialization
    void Start() {
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
    }

    public void Scrolling() {
        if (!roomCenter.cameraMoving) {
            dataSet.scrolling = true;
            roomCenter.dragStart = false;
        }
    }
}
