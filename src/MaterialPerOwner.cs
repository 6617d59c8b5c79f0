/*
 * Tints this object's material with the color assigned to its current owner, recoloring whenever
 * ownership changes.
 */
using System;
using ExitGames.UtilityScripts;
using UnityEngine;


[RequireComponent(typeof(PhotonView))]
public class MaterialPerOwner : Photon.MonoBehaviour
{
    private int assignedColorForUserId;
    private Renderer m_Renderer;

    // Use this for initialization
    void Start()
    {
        m_Renderer = this.GetComponent<Renderer>();
		
    }
	
    // Update is called once per frame
    void Update()
    {
        if (this.photonView.ownerId != this.assignedColorForUserId)
        {
            // The owner's position in the room's player id list selects the entry in
            // ColorPerPlayer.Colors.
            int index = Array.IndexOf(PlayerRoomIndexing.instance.PlayerIds, this.photonView.ownerId);
            
            this.m_Renderer.material.color = UnityEngine.Object.FindObjectOfType<ColorPerPlayer>().Colors[index];

            this.assignedColorForUserId = this.photonView.ownerId;
        }
    }
}
