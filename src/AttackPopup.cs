using UnityEngine;
using TMPro;

/// <summary>
/// The content of the attack popup: asks the server for a camp to attack, near the player's xp, shows
/// whose it is and starts the attack on it. Without one, the server's message shows.
/// </summary>
public class AttackPopup : MonoBehaviour
{
    public MyButton ButtonAttack;

    private AttackableRequest Attackable;

    void Start()
    {
        this.ButtonAttack.Click += OnAttack;
        NetworkAdapter.Instance.GetAttackable(UserManager.Instance.User.Id, UserManager.Instance.User.Xp, OnAttackable, delegate (string Error)
        {
            Helper.FindInChild(transform, "Message").GetComponent<TextMeshPro>().text = Error;
        });
    }

    public void OnAttackable(AttackableRequest attackable)
    {
        if (attackable.error)
        {
            Helper.FindInChild(transform, "Message").GetComponent<TextMeshPro>().text = i18n.i.t(attackable.message);
            return;
        }

        Attackable = attackable;
        Helper.FindInChild(transform, "Message").GetComponent<TextMeshPro>().text = "";
        Helper.FindInChild(transform, "Opponent").GetComponent<TextMeshPro>().text = attackable.user.username + " (" + attackable.user.battlepoints + ")";
        this.ButtonAttack.gameObject.SetActive(true);
    }

    private void OnAttack(GameObject Button)
    {
        Multiplayer.Instance.AttackUser(Attackable.user, Attackable.camp);
    }
}
