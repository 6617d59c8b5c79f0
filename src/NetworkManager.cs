/*
 * Connects this client to Photon, pairs it with one other player in a room, loads the arena for
 * both, and carries gameplay events between them. Connect sets isConnecting and either joins a
 * random room at once or connects first, after which OnConnectedToMaster joins; a failed join
 * creates a room with a random level and zeroed score properties. Once the room holds two players,
 * LoadArena runs on each client and builds the next level from the room's lvl property. The Send
 * methods raise Photon events keyed by EventType, and round scores arrive as room property changes
 * that drive the win and lose notices.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;

/// <summary>
/// Manages the communication to the Photon network.
/// Handles all incoming and outgoing events.
/// </summary>
public class NetworkManager : Photon.PunBehaviour
{
    /// <summary>
    /// Looks the component up in the scene on every access instead of caching it, so it returns
    /// null when no NetworkManager exists and costs a scene search on each call.
    /// </summary>
    public static NetworkManager Instance
    {
        get
        {
            return (NetworkManager)GameObject.FindObjectOfType(typeof(NetworkManager));
        }
    }

    [Tooltip("The maximum number of players per room. When a room is full, it can't be joined by new players, and so new room will be created")]
    public byte MaxPlayersPerRoom = 2;

    /// <summary>
    /// Set by Connect so that OnConnectedToMaster only starts matchmaking once Connect has been
    /// called; nothing in this class clears it again.
    /// </summary>
    private bool isConnecting;
    /// <summary>
    /// Passed to ConnectUsingSettings; Photon only matches clients that send the same game version.
    /// </summary>
    private string _gameVersion = "1";

    /// <summary>
    /// List of all network events that can be seen by the players and the server
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Each value is cast to a byte and used as the Photon event code, so senders and receivers
        /// must agree on these numbers; renumbering breaks play against clients using a different
        /// numbering.
        /// </summary>
        Shoot = 0,
        HealthChange = 1,
        BeginGame = 2,
        Position = 3,
        Respawn = 4,
        WaveStarted = 5,
        EnemyState = 6,
        RandomPoint = 7,
        SpawnPickup = 8,
        ItemPickedUp = 9
    }

    void Awake() {
        // #Critical
        // Don't join the lobby automatically. This way we can join a room directly.(we also want to set matchmaking logic in place)
        PhotonNetwork.autoJoinLobby = false;

        // Scene loading is not synced by the master client; each client loads the arena itself in
        // LoadArena.
        PhotonNetwork.automaticallySyncScene = false;
    }

    /// <summary>
    /// When already connected the master callback is skipped and a random room is joined straight
    /// away; otherwise the join happens in OnConnectedToMaster once the connection is up.
    /// </summary>
    public void Connect(){
        isConnecting = true;
        // we want auto match making
        PhotonNetwork.playerName = UserManager.Instance.User.Name;
        Debug.Log("calling connect for player:" + PhotonNetwork.playerName);
        if (PhotonNetwork.connected){
            PhotonNetwork.JoinRandomRoom();
        }else{
            PhotonNetwork.ConnectUsingSettings(_gameVersion);
        }
    }

    public void SendItemPickedup(int viewID, Item item)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;

        // Receivers read the payload by position: view ID, item type, item level.
        object[] content = new object[] { viewID, item.Type, item.Level };
        PhotonNetwork.RaiseEvent((byte)EventType.ItemPickedUp, content, false, raiseEventOptions);
    }

    public void SendSpawnPickup(Item.Types Type, int Level, float x, float y)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        // Sent to All, so the sending client gets its own spawn event back as well.
        raiseEventOptions.Receivers = ReceiverGroup.All;

        object[] content = new object[] { Type, Level, new Vector2(x, y) };
        PhotonNetwork.RaiseEvent((byte)EventType.SpawnPickup, content, false, raiseEventOptions);
    }

    public void SendHealth(double _CurrentHealth)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;;

        // Health updates go unreliably, since a later one supersedes a lost one; only the update
        // to zero is sent reliably so it cannot be dropped.
        bool Reliable = _CurrentHealth == 0;
        PhotonNetwork.RaiseEvent((byte)EventType.HealthChange, _CurrentHealth, Reliable, raiseEventOptions);
    }

    public void SendEnemyState(int viewID, PlaneController.AI_STATE state, Vector2 position, float rotation)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;

        // Payload order is view ID, AI state, position, rotation; receivers must unpack in the
        // same order.
        object[] content = new object[] { viewID, state, position, rotation };
        PhotonNetwork.RaiseEvent((byte)EventType.EnemyState, content, false, raiseEventOptions);
    }

    public void SendEnemyRandomPoint(int viewID, Vector3 randomPoint)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;

        object[] content = new object[] { viewID, randomPoint };
        PhotonNetwork.RaiseEvent((byte)EventType.RandomPoint, content, false, raiseEventOptions);
    }

    public void SendShoot()
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;;

        // The event code alone carries the meaning; the byte 1 is a minimal payload.
        PhotonNetwork.RaiseEvent((byte)EventType.Shoot, (byte)1, false, raiseEventOptions);
    }

    public void SendRespawn(Vector2 position)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;;

        PhotonNetwork.RaiseEvent((byte)EventType.Respawn, position, false, raiseEventOptions);
    }

    public void SendPosition(Vector2 position)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;;

        PhotonNetwork.RaiseEvent((byte)EventType.Position, position, false, raiseEventOptions);
    }

    public void SendBeginGame()
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.All;

        // Reliable and sent to All, so both players, sender included, are sure to receive it;
        // SendWaveStarted works the same way.
        PhotonNetwork.RaiseEvent((byte)EventType.BeginGame, true, true, raiseEventOptions);
    }

    public void SendWaveStarted()
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.All;

        PhotonNetwork.RaiseEvent((byte)EventType.WaveStarted, true, true, raiseEventOptions);
    }

    #region Photon.PunBehaviour CallBacks
    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster() was called by PUN");
        if (isConnecting){
            // The Photon user ID is set from the numeric user ID, as a string, before joining.
            PhotonNetwork.AuthValues.UserId = "" + UserManager.Instance.User.Id;
            Hashtable lvl = new Hashtable();
            lvl.Add("lvl", UserManager.Instance.User.MaxLevel - 1);
            // Joins any open room whose player limit matches MaxPlayersPerRoom; with no expected
            // properties the level is not used as a filter, and a failure leads to
            // OnPhotonRandomJoinFailed.
            PhotonNetwork.JoinRandomRoom(null, MaxPlayersPerRoom);
        }
    }

    public override void OnDisconnectedFromPhoton()
    {
        Debug.LogError("OnDisconnectedFromPhoton() was called by PUN");
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // Unity's integer Random.Range excludes the upper bound, so with MaxLevel 5 the room level
        // is 2, 3 or 4.
        int lvl = Random.Range(2, UserManager.Instance.User.MaxLevel);
        Debug.Log("OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one. codeAndMsg:" + codeAndMsg + " lvl will be:" + lvl);
        // Listing lvl for the lobby makes the level visible to matchmaking.
        RoomOptions roomoptions =  new RoomOptions(){ CustomRoomPropertiesForLobby = new string[]{"lvl"}};
        // gamesAWon and gamesBWon start at 0 and are the per-side round scores watched by
        // OnPhotonCustomRoomPropertiesChanged.
        roomoptions.CustomRoomProperties = new Hashtable(){
                {"lvl", lvl},
				{"gamesAWon", 0},
				{"gamesBWon", 0}
        };
        roomoptions.MaxPlayers = MaxPlayersPerRoom;
        // Lets players in the room see each other's user IDs, the ones set in OnConnectedToMaster.
        roomoptions.PublishUserId = true;
        PhotonNetwork.CreateRoom(null, roomoptions , null);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room:" + PhotonNetwork.room.Name + " ismaster? " +PhotonNetwork.isMasterClient);
        // The second player to arrive sees a full room here and loads the arena; the creator loads
        // instead through OnPhotonPlayerConnected.
        if (PhotonNetwork.room.PlayerCount == 2){
            LoadArena();
        }
    }
    public override void OnLeftRoom()
    {
        Debug.LogError("I left the room");
        // NextLevel is cleared on every exit from the room, before the state check.
        Level.NextLevel = null;
        // With no level, or a match already won or lost, the current scene stays; any other state
        // means the match was cut short, so the player is sent back to the Hangar scene.
        if (Scene.level == null || Scene.level.State == Level.GameState.WON || Scene.level.State == Level.GameState.LOST)
        {
            return;
        }
        Debug.LogError("loading Hangar because level state is:" + Scene.level.State);
        SceneManager.LoadScene("Hangar");
    }

    public void LeaveRoom()
    {
        Debug.LogError("LeaveRoom called");
        PhotonNetwork.LeaveRoom(true);
        // Disconnecting right after leaving means the next Connect goes through
        // ConnectUsingSettings and OnConnectedToMaster again.
        PhotonNetwork.Disconnect();
    }

    private void LoadArena()
    {
        Debug.Log("PhotonNetwork : Loading Level, players: " + PhotonNetwork.room.PlayerCount + " lvl:" +  PhotonNetwork.room.CustomProperties["lvl"]);
        // Checked again because OnPhotonPlayerConnected calls this on every new arrival.
        if (PhotonNetwork.room.PlayerCount == 2){
            Debug.Log("LoadOneVsOne");
            UserManager.Instance.PlayingMultiplayer = true;
            // Kept through the load, so that the arena reads the flag (each scene has its own UserManager).
            DontDestroyOnLoad(UserManager.Instance.gameObject);
            // lvl was stored as an int when the room was created in OnPhotonRandomJoinFailed, so
            // the cast holds for such rooms.
            LevelData ld = new LevelData((int)PhotonNetwork.room.CustomProperties["lvl"]);
            // The map name from LevelData must match a Level.MapTypes member or Enum.Parse throws;
            // the scene loaded has the same name as that member.
            Level.NextLevel = new LevelState((Level.MapTypes) Enum.Parse(typeof(Level.MapTypes), ld.GetMap()), ld.GetLevelNumber());
            SceneManager.LoadScene(Level.NextLevel.Map.ToString());
        }
    }

    public override void OnPhotonPlayerConnected( PhotonPlayer other  )
    {
        Debug.Log( "OnPhotonPlayerConnected() " + other.NickName ); // not seen if you're the player connecting

        // Triggers the creator's arena load when the opponent joins; LoadArena does nothing if the
        // room isn't full.
        LoadArena();
        Debug.Log("PhotonNetwork : playercount : " + PhotonNetwork.room.PlayerCount);
    }

    public override void OnPhotonPlayerDisconnected( PhotonPlayer other  )
    {
        Debug.Log( "OnPhotonPlayerDisconnected() " + other.NickName ); // seen when other disconnects
        if (PhotonNetwork.isMasterClient){
            Debug.Log( "OnPhotonPlayerDisconnected isMasterClient " + PhotonNetwork.isMasterClient);
        }
        Debug.Log("PhotonNetwork : playercount : " + PhotonNetwork.room.PlayerCount);
        // Any opponent leaving ends the match for this client too, which then leaves and
        // disconnects, reaching OnLeftRoom.
        LeaveRoom();
    }

	public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) {
        foreach (System.Collections.DictionaryEntry prop in propertiesThatChanged){
            string key = prop.Key.ToString();
            // Only the two score keys matter here; other room properties are ignored.
            if (key == "gamesAWon" || key == "gamesBWon"){
                // Scores arriving with no level or after the match is decided are ignored.
                if (Scene.level == null || Scene.level.State == Level.GameState.WON || Scene.level.State == Level.GameState.LOST){
                    continue;
                }
                int value = (int)prop.Value;
                // Zero values, such as the initial scores, show no notice.
                if (value <= 0){
                    continue;
                }
                // The master client is always side A and the other player side B; scoreA names
                // this client's own score key and scoreB the opponent's.
                string scoreA = PhotonNetwork.isMasterClient ? "gamesAWon" : "gamesBWon";
                string scoreB = PhotonNetwork.isMasterClient ? "gamesBWon" : "gamesAWon";
                int scoreOfB = (int)PhotonNetwork.room.CustomProperties[scoreB];
                // Three round wins end the match. Example: on the master client a change of
                // gamesAWon to 3 shows You Win with 3 - n, n being the other side's score, and
                // calls MultiplayerWin; the other client gets the same change as its scoreB, so it
                // shows the loss and calls MultiplayerLose.
                if (value == 3){
                    if (scoreA == key){
                        Scene.level.ui.SetNoticeText("GameOver\nYou Win\n" + value +" - " + PhotonNetwork.room.CustomProperties[scoreB]);
                        Scene.level.MultiplayerWin();
                    }else{
                        Scene.level.ui.SetNoticeText("GameOver\nYou lose\n" + PhotonNetwork.room.CustomProperties[scoreA]  + " - " + value);
                        Scene.level.MultiplayerLose();
                    }
                    // this is the last round set winner and last
                }else if (scoreA == key){
                    // Below three only a round notice is shown, always with this client's own
                    // score written first.
                    Scene.level.ui.SetNoticeText("You Win\n" + value +" - " + PhotonNetwork.room.CustomProperties[scoreB]);
                }else{
                    Scene.level.ui.SetNoticeText("You lose\n" + PhotonNetwork.room.CustomProperties[scoreA]  + " - " + value);
                }
            }
        }
    }
    #endregion
}
