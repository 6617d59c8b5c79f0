/*
 * On click, and only while joined to a room, spawns Prefab over the network in one of two ways
 * chosen by InstantiateType; other values do nothing.
 */
using UnityEngine;


public class InstantiateCube : UnityEngine.MonoBehaviour
{
    public GameObject Prefab;
    public int InstantiateType=0;
	public bool showGui=false;

    void OnClick()
    {
		if (PhotonNetwork.connectionStateDetailed != ClientState.Joined)
        {
            return;
        }

        switch (InstantiateType)
        {
            case 0:
                // Type 0: owned by this client, 3 units above this object.
                PhotonNetwork.Instantiate(this.Prefab.name, this.transform.position + (3.0f * Vector3.up), Quaternion.identity, 0);

            break;
            case 1:
                // Type 1: room-owned scene object, 5 units above InputToEvent's last hit point.
                PhotonNetwork.InstantiateSceneObject(this.Prefab.name, InputToEvent.inputHitPos + new Vector3(0,5.0f,0), Quaternion.identity, 0, null);
                break;
        }
    }



}
