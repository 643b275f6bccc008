/*
 * Spins this menu object slowly around its own Z axis.
 */
using UnityEngine;

public class MenuMoonsTurningSlowly : MonoBehaviour
{
    void Update()
    {
        // Multiplying by deltaTime keeps the rate at 5 degrees per second whatever the frame rate.
        transform.Rotate(Vector3.forward * Time.deltaTime * 5, Space.Self);
    }
}
