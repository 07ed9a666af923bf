/*
 * Spins this object at turnSpeed degrees per second, about its local up axis when aroundPoint is
 * set, else about its local forward axis.
 */
using UnityEngine;

public class RotationBG : MonoBehaviour
{
    public float turnSpeed = 5;
    public bool aroundPoint;
    

    void Update ()
    {
        if(aroundPoint)
        {
            transform.Rotate(Vector3.up, turnSpeed * Time.deltaTime);
        }
        else
        {
            transform.Rotate(Vector3.forward, turnSpeed * Time.deltaTime);
        }
    }
}
