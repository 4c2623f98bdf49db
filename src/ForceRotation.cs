/*
 * Each LateUpdate overwrites the object's world Euler angles with targetRotation, keeping the
 * current value on any axis marked as excepted.
 */
using UnityEngine;

public class ForceRotation : MonoBehaviour 
{
    public Vector3 targetRotation;
    public bool exceptX;
    public bool exceptY;
    public bool exceptZ;

    void LateUpdate()
    {
        transform.eulerAngles = new Vector3(exceptX ? transform.eulerAngles.x : targetRotation.x, exceptY ? transform.eulerAngles.y : targetRotation.y, exceptZ ? transform.eulerAngles.z : targetRotation.z);
    }
}
