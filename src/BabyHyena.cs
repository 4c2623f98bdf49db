/*
 * When an object tagged Player enters this object's 2D trigger, the ActionList on the same object
 * runs from its first action.
 */
using UnityEngine;
using AC;

public class BabyHyena : MonoBehaviour
{
    private ActionList _actionList;

    private void Awake()
    {
        _actionList = GetComponent<ActionList>();
    }
    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            _actionList.RunFromIndex(0);
        }
    }
}
