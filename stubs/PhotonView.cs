// Stands in for Photon PUN classic's PhotonView (a networked object's identity: its owner, view id and
// instantiation data), Photon.MonoBehaviour and Photon.PunBehaviour (the script bases with photonView and
// PUN's callbacks), IPunObservable, PhotonStream and PhotonMessageInfo. The view of an object instantiated
// through PhotonNetwork belongs to this client; a view placed in a scene (owner 0) is the master client's.
// A view of another client (one a test brought in) belongs to that client. Nothing is serialized to anyone.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    public int ownerId;
    public int viewID { get; set; }
    public object[] instantiationData { get; set; }
    // Unity's inspector keeps one empty slot here, which the game replaces.
    public List<Component> ObservedComponents = new List<Component> { null };

    public PhotonPlayer owner
    {
        get
        {
            if (PhotonNetwork.room == null) return null;
            return ownerId == PhotonNetwork.LocalPlayer.ID ? PhotonNetwork.LocalPlayer : PhotonNetwork.Others.Find(p => p.ID == ownerId);
        }
    }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.LocalPlayer.ID || (owner == null && PhotonNetwork.isMasterClient); }
    }
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

// What an observed component writes for the other clients, or reads from one of them.
public class PhotonStream
{
    readonly List<object> data;
    int read;

    internal PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        data = new List<object>(incoming ?? new object[0]);
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        if (!isWriting) Debug.LogError("Error: you cannot write/send to this stream as it's not writing.");
        else data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return data[read++];
    }
}

public struct PhotonMessageInfo
{
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponent<PhotonView>();
                return pvCache;
            }
        }
    }

    // PUN's callbacks that the game overrides; PhotonNetwork sends them by name.
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
    }
}
