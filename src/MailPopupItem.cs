/*
 * Shows one mail row with its subject, plus an action button when the mail carries an attack id.
 * Clicking the button requests that attack from the server. The reply fills the replay and attack
 * managers with its JSON and loads the multiplayer scene.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class MailPopupItem : MonoBehaviour
{
    public MyButton ButtonAction;

    private int AttackId;

    void Start()
    {
        this.ButtonAction.Click += OnAction;
    }


    public void SetData(MailItem mailItem)
    {
        Helper.FindInChild(transform, "Subject").GetComponent<TextMeshPro>().text = mailItem.subject;
        // A data value of "-1" means no attack, and the button keeps its prefab state; a
        // non-numeric value makes Convert.ToInt32 throw.
        if(mailItem.data != "-1")
        {
            this.ButtonAction.gameObject.SetActive(true);
            this.AttackId = Convert.ToInt32(mailItem.data);
        }
    }

    private void OnAction(GameObject Button)
    {
        NetworkAdapter.Instance.GetAttack(UserManager.Instance.User.Id, this.AttackId, OnAttackRequest, delegate(string Error)
        {
            Debug.LogError("Error getting attack");
            return;
        });
    }
    public void OnAttackRequest(AttackRequest attackRequest)
    {
        Instantiate(Multiplayer.Instance.ReplayManagerPrefab);
        // DontDestroyOnLoad keeps both managers alive through the LoadScene below, so the JSON set
        // here reaches the next scene.
        DontDestroyOnLoad(ReplayManager.Instance.gameObject);

        Instantiate(Multiplayer.Instance.AttackManagerPrefab);
        DontDestroyOnLoad(AttackManager.Instance.gameObject);

        AttackManager.Instance.JsonDefender = attackRequest.defender;
        AttackManager.Instance.JsonCamp = attackRequest.camp;

        ReplayManager.Instance.JsonAttack = attackRequest.attack;

        SceneManager.LoadScene("MultiplayerMain");
    }
}
