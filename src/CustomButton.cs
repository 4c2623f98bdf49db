/*
 * Forwards a mouse press on this object's collider to the UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CustomButton : MonoBehaviour {

  public UnityEvent ev;
  
  void OnMouseDown() {
    ev.Invoke();
  }
}
