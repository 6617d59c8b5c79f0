// Stands in for Photon PUN classic's PhotonNetwork and the types around it (PhotonPlayer, Room, RoomOptions,
// RaiseEventOptions, ReceiverGroup, ClientState, AuthenticationValues). There is no game server: after
// ConnectUsingSettings this client is on a master server whose lobby no other player ever enters, so a random
// room is never found and a room it creates holds this client alone, as its master. The server's answers come
// a frame later, as PUN's callbacks (OnConnectedToMaster or OnJoinedLobby, OnPhotonRandomJoinFailed,
// OnCreatedRoom, OnJoinedRoom, OnLeftRoom, OnDisconnectedFromPhoton, OnPhotonCustomRoomPropertiesChanged) sent
// to every active object's MonoBehaviours that have a method of that name. Instantiate copies a Resources
// prefab whose PhotonViews carry the instantiation data and belong to this client; leaving the room destroys
// what was instantiated. A raised event comes back to OnEventCall only for ReceiverGroup.All (Others: nobody
// else is here). Only a test's own call brings another client into this client's room (OtherPlayerJoins): its
// plane (OtherPlayerInstantiates), its events (OtherPlayerRaisesEvent) and its leaving (OtherPlayerLeaves).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

public enum ReceiverGroup : byte { Others = 0, All = 1 }

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool PublishUserId;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class AuthenticationValues
{
    public string UserId { get; set; }
}

public class PhotonPlayer
{
    // The actor number in the room; -1 outside one.
    internal int ID = -1;

    public string NickName { get; set; } = "";
}

public class Room
{
    internal readonly int MaxPlayers;

    internal Room(string name, RoomOptions options)
    {
        Name = name;
        MaxPlayers = options != null ? options.MaxPlayers : 0;
        if (options != null && options.CustomRoomProperties != null)
            foreach (var p in (Dictionary<object, object>)options.CustomRoomProperties) CustomProperties[p.Key] = p.Value;
    }

    public string Name { get; private set; }
    public int PlayerCount { get { return 1 + PhotonNetwork.Others.Count; } }
    public Hashtable CustomProperties { get; } = new Hashtable();

    // Sets the properties at once (a null value removes one); the change is announced a frame later.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        var changed = new Hashtable();
        foreach (var p in (Dictionary<object, object>)propertiesToSet)
        {
            if (p.Value == null) CustomProperties.Remove(p.Key);
            else CustomProperties[p.Key] = p.Value;
            changed[p.Key] = p.Value;
        }
        PhotonNetwork.Later(() => { if (PhotonNetwork.room == this) PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed); });
    }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    // Answers waiting for the next frame, with the time they were asked at.
    static readonly List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();
    static readonly List<GameObject> instantiated = new List<GameObject>();
    // The other clients in the room: only those a test has brought in.
    internal static readonly List<PhotonPlayer> Others = new List<PhotonPlayer>();
    static GameObject handler;
    static ClientState state;
    static int rooms, lastViewSubId, lastSceneViewSubId;

    public static EventCallback OnEventCall;
    public static bool autoJoinLobby { get; set; }
    public static bool automaticallySyncScene { get; set; }
    public static AuthenticationValues AuthValues { get; set; }
    public static Room room { get; private set; }
    internal static PhotonPlayer LocalPlayer { get; private set; }

    static PhotonNetwork() { Reset(); }

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init() { Host.OnReset += Reset; }

    static void Reset()
    {
        later.Clear();
        instantiated.Clear();
        Others.Clear();
        handler = null;
        state = ClientState.PeerCreated;
        rooms = lastViewSubId = lastSceneViewSubId = 0;
        OnEventCall = null;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        AuthValues = null;
        room = null;
        LocalPlayer = new PhotonPlayer();
        ExitGames.UtilityScripts.PlayerRoomIndexing.instance = null;
        InputToEvent.inputHitPos = Vector3.zero;
    }

    public static ClientState connectionStateDetailed { get { return state; } }

    public static bool connected
    {
        get { return state >= ClientState.ConnectedToMaster && state <= ClientState.Leaving; }
    }

    public static bool isMasterClient { get { return room != null; } }

    public static string playerName
    {
        get { return LocalPlayer.NickName; }
        set { LocalPlayer.NickName = value; }
    }

    static bool OnMaster { get { return state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby; } }

    static ClientState MasterState { get { return autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster; } }

    static string MasterMessage { get { return autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster"; } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        state = ClientState.ConnectingToMasterserver;
        Later(() =>
        {
            if (state != ClientState.ConnectingToMasterserver) return;
            if (AuthValues == null) AuthValues = new AuthenticationValues();
            state = MasterState;
            Send("OnConnectedToPhoton");
            Send(MasterMessage);
        });
        return true;
    }

    public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0); }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!OnMaster) return NotOnMaster("JoinRandomRoom");
        Later(() => { if (OnMaster) Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }); });
        return true;
    }

    // typedLobby: PUN's TypedLobby; there is one lobby here.
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, object typedLobby)
    {
        if (!OnMaster) return NotOnMaster("CreateRoom");
        state = ClientState.Joining;
        var name = roomName ?? "room-" + ++rooms;
        Later(() =>
        {
            if (state != ClientState.Joining) return;
            room = new Room(name, roomOptions);
            LocalPlayer.ID = 1;
            state = ClientState.Joined;
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    static bool NotOnMaster(string operation)
    {
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
            return false;
        }
        state = ClientState.Leaving;
        Later(() =>
        {
            if (room != null) LeftRoom();
            if (state != ClientState.Leaving) return;
            state = MasterState;
            Send(MasterMessage);
        });
        return true;
    }

    public static void Disconnect()
    {
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected) return;
        state = ClientState.Disconnecting;
        Later(() =>
        {
            if (room != null) LeftRoom();
            state = ClientState.Disconnected;
            Send("OnDisconnectedFromPhoton");
        });
    }

    static void LeftRoom()
    {
        foreach (var go in instantiated)
            if (go != null) UnityEngine.Object.Destroy(go);
        instantiated.Clear();
        Others.Clear();
        room = null;
        LocalPlayer.ID = -1;
        Send("OnLeftRoom");
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        if (room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
            return null;
        }
        return Make(prefabName, position, rotation, data, LocalPlayer.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return Make(prefabName, position, rotation, data, 0);
    }

    // As PUN does, the prefab's views get the owner, a new view id and the data while it is copied, so that
    // the copy's Awake reads them; then the prefab gets its own values back.
    static GameObject Make(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner)
    {
        var prefab = Resources.Load(prefabName) as GameObject;
        var views = prefab != null ? prefab.GetComponentsInChildren<PhotonView>(true) : new PhotonView[0];
        if (views.Length == 0)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". " + (prefab == null ? "Verify the Prefab is in a Resources folder." : "Prefab must have a PhotonView component."));
            return null;
        }
        var saved = Array.ConvertAll(views, v => new object[] { v.ownerId, v.viewID, v.instantiationData });
        foreach (var v in views)
        {
            v.ownerId = owner;
            v.viewID = owner * 1000 + (owner == 0 ? ++lastSceneViewSubId : ++lastViewSubId);
            v.instantiationData = data;
        }
        GameObject go;
        try
        {
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < views.Length; i++)
            {
                views[i].ownerId = (int)saved[i][0];
                views[i].viewID = (int)saved[i][1];
                views[i].instantiationData = (object[])saved[i][2];
            }
        }
        instantiated.Add(go);
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        var view = targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        if (room != null && !view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (room == null || eventCode >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        if (options != null && options.Receivers == ReceiverGroup.All)
        {
            int sender = LocalPlayer.ID;
            Later(() => { if (room != null && OnEventCall != null) OnEventCall(eventCode, eventContent, sender); });
        }
        return true;
    }

    // Test-only: another client joins this client's room; PUN tells this client a frame later.
    public static PhotonPlayer OtherPlayerJoins(string nickName)
    {
        var other = new PhotonPlayer { ID = 2 + Others.Count, NickName = nickName };
        Others.Add(other);
        Later(() => Send("OnPhotonPlayerConnected", other));
        return other;
    }

    // Test-only: what the other client instantiates through PhotonNetwork, as its copy here (owned by it).
    public static GameObject OtherPlayerInstantiates(PhotonPlayer other, string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        return Make(prefabName, position, rotation, data, other.ID);
    }

    // Test-only: an event the other client raises for the others (or all) reaches this client a frame later.
    public static void OtherPlayerRaisesEvent(PhotonPlayer other, byte eventCode, object eventContent)
    {
        Later(() => { if (room != null && OnEventCall != null) OnEventCall(eventCode, eventContent, other.ID); });
    }

    // Test-only: the other client leaves the room; its objects go with it and PUN tells this client a frame later.
    public static void OtherPlayerLeaves(PhotonPlayer other)
    {
        Others.Remove(other);
        foreach (var go in instantiated.FindAll(g => g != null && g.GetComponent<PhotonView>().ownerId == other.ID))
        {
            instantiated.Remove(go);
            UnityEngine.Object.Destroy(go);
        }
        Later(() => Send("OnPhotonPlayerDisconnected", other));
    }

    internal static void Later(Action answer)
    {
        if (handler == null)
        {
            handler = new GameObject("PhotonMono", typeof(PhotonHandler));
            UnityEngine.Object.DontDestroyOnLoad(handler);
        }
        later.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup, answer));
    }

    // Sends a PUN callback to the MonoBehaviours of every active object, as PUN's SendMonoMessage does.
    internal static void Send(string message, object argument = null)
    {
        foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            Engine.Send(go, message, argument, false);
    }

    // Runs, in order, the answers asked for before this frame.
    internal static void Deliver()
    {
        int due = later.FindIndex(p => p.Key >= Time.realtimeSinceStartup);
        var run = later.GetRange(0, due < 0 ? later.Count : due);
        later.RemoveRange(0, run.Count);
        foreach (var p in run)
        {
            try { p.Value(); }
            catch (Exception e) { Debug.LogError(e); }
        }
    }

    sealed class PhotonHandler : UnityEngine.MonoBehaviour
    {
        void Update() { Deliver(); }
    }
}
