/*
 * Draws a sphere at the spawn point and a five-unit ray showing the facing angle, rotated about
 * the vertical axis from the transform's forward.
 */
using UnityEngine;

public class SpawnPointInfo : MonoBehaviour
{
    public float _spawnFaceToAngle = 0;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        float radian = Mathf.Deg2Rad * _spawnFaceToAngle;
        Vector3 direction = Vector3.one;
        // Rotates forward within the XZ plane by the angle; forward (0,0,1) at 90 degrees gives x
        // = 1, z = 0, pointing along +X.
        direction.x = transform.forward.x * Mathf.Cos(radian) + transform.forward.z * Mathf.Sin(radian);
        direction.z = -transform.forward.x * Mathf.Sin(radian) + transform.forward.z * Mathf.Cos(radian);
        direction.y = transform.forward.y;

        Gizmos.DrawSphere(this.transform.position, 0.2f);
        Gizmos.DrawRay(this.transform.position, direction * 5);
    }
}
