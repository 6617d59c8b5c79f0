using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The way into the camp: once the user is loaded, ServerCaller holds the server's information and
/// Multiplayer the server's user, multiplayer starts and the camp loads. A player who has not
/// finished the first steps has been sent on by Scene.Awake before this runs.
/// </summary>
public class MultiplayerLoader : MonoBehaviour
{
	private IEnumerator Start()
	{
		// A scene load asked for in Scene.Awake happens at the end of this frame and ends this
		// coroutine with the scene.
		yield return null;

		// Reading User starts loading it; a user that already has an id is loaded at once.
		if (UserManager.Instance.User != null && !UserManager.Instance.IsLoadingUser)
		{
			LoadServerInfo();
		}
		else
		{
			UserManager.Instance.OnUserLoaded += LoadServerInfo;
		}
	}

	private void LoadServerInfo()
	{
		NetworkAdapter.Instance.GetServerInfo(UserManager.Instance.User.Id, delegate (ServerInfoRequest info)
		{
			ServerCaller.Instance.SetServerInfo(info);
			// The user as the server has it (its unread messages): Multiplayer applies it in the camp.
			NetworkAdapter.Instance.GetUser(UserManager.Instance.User.Id, delegate (UserRequest user)
			{
				Multiplayer.Instance.UserData = user;
				Multiplayer.Instance.StartMultiplayer();
				SceneManager.LoadScene("MultiplayerMain");
			}, delegate (string error)
			{
				Debug.LogError("Could not get the user: " + error);
			});
		}, delegate (string error)
		{
			Debug.LogError("Could not get the server information: " + error);
		});
	}
}
