/*
 * Rotates the object continuously by m_SpinDegrees per second, in parent space.
 */
using UnityEngine;
public class Spinner : MonoBehaviour {
    public Vector3 m_SpinDegrees = Vector3.zero;
    void Update() {
        transform.localRotation = Quaternion.Euler(m_SpinDegrees * Time.deltaTime) * transform.localRotation;
    }
}
