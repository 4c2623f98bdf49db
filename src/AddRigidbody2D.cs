/*
 * Gives its object a kinematic Rigidbody2D on Awake, so forces and gravity do not move it.
 */
using UnityEngine;

public class AddRigidbody2D : MonoBehaviour 
{
    void Awake()
    {
        Rigidbody2D rb = gameObject.AddComponent<Rigidbody2D>();
        rb.bodyType = RigidbodyType2D.Kinematic;
    }
}
