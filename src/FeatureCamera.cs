/*
 * Holds one camera framing and writes it onto a camera, either directly or blended from another
 * framing by a 0..1 percent. A framing is an offset from the followed target, a field of view,
 * near and far clip planes (x, y) and the target itself. Position is written as the offset alone,
 * and the caller adds the target position.
 */
using UnityEngine;

public class FeatureCamera : MonoBehaviour
{
    public Vector3 Translation;
    public float FieldOfView;
    public Vector2 ClipPlanes;
    public Transform Target;

    void Start()
    {
    }

    public void UpdateLocal(float percent, FeatureCamera fromTrans, ref Camera cam, ref Transform targetTrans)
    {
        targetTrans.position = Vector3.Lerp(fromTrans.Translation, Translation, percent);
        cam.fieldOfView = Mathf.Lerp(fromTrans.FieldOfView, FieldOfView, percent);
        cam.nearClipPlane = Mathf.Lerp(fromTrans.ClipPlanes.x, ClipPlanes.x, percent);
        cam.farClipPlane = Mathf.Lerp(fromTrans.ClipPlanes.y, ClipPlanes.y, percent);
    }

    public void UpdateLocal(ref Camera cam, ref Transform targetTrans)
    {
        targetTrans.position = Translation;
        cam.fieldOfView = FieldOfView;
        cam.nearClipPlane = ClipPlanes.x;
        cam.farClipPlane = ClipPlanes.y;
    }
}
