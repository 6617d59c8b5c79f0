// Stands in for MyPhotonTransformView, the game's copy of PUN classic's PhotonTransformView (it is not among
// the game's sources), with PUN's settings classes for it: PhotonTransformViewPositionModel,
// PhotonTransformViewRotationModel and PhotonTransformViewScaleModel. Observed by a PhotonView, it writes the
// synchronized parts of its transform to the stream and sets them from a stream it reads (no interpolation).
using UnityEngine;

[System.Serializable]
public class PhotonTransformViewPositionModel
{
    public enum InterpolateOptions { Disabled, Lerp }
    public enum ExtrapolateOptions { Disabled, EstimateSpeedAndTurn }

    public bool SynchronizeEnabled;
    public InterpolateOptions InterpolateOption;
    public float InterpolateLerpSpeed = 1;
    public ExtrapolateOptions ExtrapolateOption;
    public bool DrawErrorGizmo = true;
}

[System.Serializable]
public class PhotonTransformViewRotationModel
{
    public enum InterpolateOptions { Disabled, Lerp }

    public bool SynchronizeEnabled;
    public InterpolateOptions InterpolateOption;
    public float InterpolateLerpSpeed = 5;
}

[System.Serializable]
public class PhotonTransformViewScaleModel
{
    public bool SynchronizeEnabled;
}

public class MyPhotonTransformView : MonoBehaviour, IPunObservable
{
    public PhotonTransformViewPositionModel m_PositionModel = new PhotonTransformViewPositionModel();
    public PhotonTransformViewRotationModel m_RotationModel = new PhotonTransformViewRotationModel();
    public PhotonTransformViewScaleModel m_ScaleModel = new PhotonTransformViewScaleModel();
    public PhotonView m_PhotonView;

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if (m_PositionModel.SynchronizeEnabled) stream.SendNext(transform.localPosition);
            if (m_RotationModel.SynchronizeEnabled) stream.SendNext(transform.localRotation);
            if (m_ScaleModel.SynchronizeEnabled) stream.SendNext(transform.localScale);
            return;
        }
        if (m_PositionModel.SynchronizeEnabled) transform.localPosition = (Vector3)stream.ReceiveNext();
        if (m_RotationModel.SynchronizeEnabled) transform.localRotation = (Quaternion)stream.ReceiveNext();
        if (m_ScaleModel.SynchronizeEnabled) transform.localScale = (Vector3)stream.ReceiveNext();
    }
}
