/*
 * Draws the ProjectileSpawn.tif icon at this object's position in the Scene view.
 */
using UnityEngine;

public class BulletGizmo : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "ProjectileSpawn.tif", true);
    }
}
