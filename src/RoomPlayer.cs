/*
 * Caches RoomCenter on start and forwards a SetFaceNormal message to its FaceToNormal.
 */
using UnityEngine;

public class RoomPlayer : MonoBehaviour {
    private RoomCenter roomCenter;

    void Start() {
        roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
    }

    void SetFaceNormal() {
        roomCenter.FaceToNormal();
    }
}
