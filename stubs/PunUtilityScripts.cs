// Stands in for three of PUN classic's utility and demo scripts: ExitGames.UtilityScripts.PlayerRoomIndexing
// (the players of the room by index), ColorPerPlayer (a colour for each index) and InputToEvent (the pointer
// pressed and dragged over its camera). The stand-in has no 3D colliders for InputToEvent's ray cast, so it
// hits nothing: it sends no OnPress/OnClick/OnRelease and leaves inputHitPos where it was.
using UnityEngine;

namespace ExitGames.UtilityScripts
{
    public class PlayerRoomIndexing : Photon.PunBehaviour
    {
        public static PlayerRoomIndexing instance;

        // The actor numbers by index, 0 for a free place; this client alone takes index 0. Null outside a room.
        public int[] PlayerIds
        {
            get
            {
                var room = PhotonNetwork.room;
                if (room == null) return null;
                var ids = new int[Mathf.Max(1, room.MaxPlayers)];
                ids[0] = PhotonNetwork.LocalPlayer.ID;
                return ids;
            }
        }

        void Awake() { instance = this; }
    }
}

public class ColorPerPlayer : MonoBehaviour
{
    public Color[] Colors = { new Color(1, 0, 0), new Color(0, 0, 1), new Color(1, 0.92f, 0.016f), new Color(0, 1, 0) };
}

public class InputToEvent : MonoBehaviour
{
    public static Vector3 inputHitPos;

    Vector2 pressedPosition, currentPos;

    public bool Dragging { get; private set; }

    public Vector2 DragVector { get { return Dragging ? currentPos - pressedPosition : Vector2.zero; } }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            currentPos = touch.position;
            if (touch.phase == TouchPhase.Began) Press(touch.position);
            else if (touch.phase == TouchPhase.Ended) Release();
            return;
        }
        currentPos = Input.mousePosition;
        if (Input.GetMouseButton(0) && !Dragging) Press(currentPos);
        if (Input.GetMouseButtonUp(0)) Release();
    }

    void Press(Vector2 screenPos)
    {
        pressedPosition = screenPos;
        Dragging = true;
    }

    void Release()
    {
        pressedPosition = Vector2.zero;
        Dragging = false;
    }
}
