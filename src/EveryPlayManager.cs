/*
 * A component holding fire-rate timing values and an upload-status display flag.
 */
using UnityEngine;
using Rewired;
using Rewired.Integration.UnityUI;

public class EveryPlayManager : MonoBehaviour 
{
	
	float nextFire;
	float fireRate = 0.5f;
	public bool showUploadStatus = true;
}
