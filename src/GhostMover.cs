using System;
using UnityEngine;

/// <summary>
/// A new building being placed (CampManager.BuildGhost). While it lives, the interface buttons
/// ButtonConfirm and ButtonCancel build it (CampManager.Build) or drop it; it goes once built.
/// </summary>
public class GhostMover : MonoBehaviour
{
    public event Action OnConfirm = delegate { };
    public event Action OnCancel = delegate { };

    private bool Cancelled;
    private MyButton ButtonConfirm;
    private MyButton ButtonCancel;

    void Start()
    {
        ButtonConfirm = Helper.FindInChild(MultiplayerCamera.Instance.Interface.transform, "ButtonConfirm").GetComponent<MyButton>();
        ButtonCancel = Helper.FindInChild(MultiplayerCamera.Instance.Interface.transform, "ButtonCancel").GetComponent<MyButton>();
        ButtonConfirm.Click += OnConfirmButton;
        ButtonCancel.Click += OnCancelButton;
        ButtonConfirm.gameObject.SetActive(true);
        ButtonCancel.gameObject.SetActive(true);
    }

    void OnConfirmButton(GameObject Button)
    {
        Confirm();
    }

    void OnCancelButton(GameObject Button)
    {
        Selecter.Instance.Deselect();
    }

    /// <summary>
    /// Builds the ghost. When CampManager.Build refuses (no room, workers or money), the ghost
    /// stays to be moved or confirmed again.
    /// </summary>
    public void Confirm()
    {
        if (!CampManager.Instance.Build(GetComponent<MultiplayerBuilding>()))
            return;

        HideButtons();
        Destroy(this);
        OnConfirm();
    }

    /// <summary>
    /// Called on deselection (SelectableBuilding.OnDeselect). The ghost is dropped in LateUpdate,
    /// once the Selecter has let go, so OnCancel listeners see nothing selected.
    /// </summary>
    public void Cancel()
    {
        Cancelled = true;
    }

    void LateUpdate()
    {
        if (!Cancelled)
            return;

        Cancelled = false;
        // Selected again in the same frame: the placement goes on.
        if (Selecter.Instance.Active == GetComponent<SelectableBuilding>())
            return;

        HideButtons();
        enabled = false;
        CampManager.Instance.Remove(GetComponent<MultiplayerBuilding>());
        OnCancel();
    }

    private void HideButtons()
    {
        if (ButtonConfirm == null)
            return;

        ButtonConfirm.Click -= OnConfirmButton;
        ButtonCancel.Click -= OnCancelButton;
        ButtonConfirm.gameObject.SetActive(false);
        ButtonCancel.gameObject.SetActive(false);
    }
}
