/*
 * Moves the object along world x at speed units per second, and with useLoops shifts it back by
 * xLimit once it passes xLimit from its starting x in the direction of travel.
 */
using UnityEngine;
using AC;

public class MoveObject : MonoBehaviour
{
    public float speed;
    public float xLimit;
    public bool useLoops;

    private float _originalX;

    void Awake()
    {
        _originalX = transform.position.x;
    }

    void LateUpdate()
    {
        transform.position += Vector3.right * (speed * Time.deltaTime);
        if (useLoops)
        {
            if (speed < 0f)
            {
                if (transform.position.x < _originalX - xLimit)
                {
                    // For example, with a start x of 0, xLimit 10 and a negative speed, reaching x
                    // -10.02 puts it at -0.02.
                    transform.position += Vector3.right * xLimit;
                }
            }
            else if (speed > 0f)
            {
                if (transform.position.x > _originalX + xLimit)
                {
                    transform.position -= Vector3.right * xLimit;
                }
            }
        }
    }
}
