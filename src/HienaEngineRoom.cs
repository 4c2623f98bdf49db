/*
 * Moves this object back and forth 45 units along x at speed 7, forever, using iTween's oncomplete
 * callback to alternate GoRight and GoLeft. The x scale is negated before each leg to mirror the
 * object. Player contact with the 2D trigger only writes a debug log.
 */
using UnityEngine;

public class HienaEngineRoom : MonoBehaviour
{
    private void Start()
    {
        GoRight();
    }
    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            Debug.Log("PLAYAAAA IS GOING TO DIEEEE");
        }
    }

    private void GoRight()
    {
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

        // The target is relative to the current position, and iTween finds oncomplete by method
        // name on this GameObject, so renaming GoLeft or GoRight ends the loop without an error.
        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(45, 0, 0), "easetype", iTween.EaseType.linear, "speed", 7,
        "oncomplete", "GoLeft"));
    }

    private void GoLeft()
    {
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(-45, 0, 0), "easetype", iTween.EaseType.linear, "speed", 7,
        "oncomplete", "GoRight"));
    }
}
