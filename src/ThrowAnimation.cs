/*
 * Swaps the object held by forceAnim for a fresh instance of the same prefab at its position.
 * ContinuePlace leaves the copy there, while ContinueThrow flies it over 0.75 s along a
 * three-point iTween path that rises over a raised midpoint. Both do nothing when nothing is held.
 */
using UnityEngine;

public class ThrowAnimation : MonoBehaviour {
  private const float _THROW_ANIM_TIME = 0.75f;
  private readonly Vector3 _THROW_OFFSET = new Vector2(6f, -1.7f);
  private const float _MID_Y_OFFSET = 2f;

  public ForceAnimation forceAnim;

  private GameObject _instantiatedObject;
  private float _currentAnimTime;
  private Vector3 _targetPos;
  private Vector3 _midPos;
  private Vector3 _initPos;

  void Update() {
  }

  public void ContinueThrow() {
    if (!forceAnim.IsHoldingObject()) {
      return;
    }

    var lastItemPosition = forceAnim.DestroyInstantiatedObject();
    _instantiatedObject = Instantiate(Resources.Load(ForceAnimation._ITEM_PREFABS_RESOURCES[forceAnim.LastItemIndex])) as GameObject;
    _instantiatedObject.transform.position = lastItemPosition;

    _initPos = lastItemPosition;
    _targetPos = _initPos + _THROW_OFFSET;
    // Example: from (0, 0, 0) the target is (6, -1.7, 0); the halfway point is (3, -0.85, 0),
    // raised 2 units to (3, 1.15, 0).
    _midPos = Vector3.Lerp(_initPos, _targetPos, 0.5f) + Vector3.up * _MID_Y_OFFSET;
    _currentAnimTime = Time.time;
    iTween.MoveTo(_instantiatedObject, iTween.Hash("path", new[] { _initPos, _midPos, _targetPos }, "time",
                                                   _THROW_ANIM_TIME,
                                                   "easetype",
                                                   iTween.EaseType.linear));
  }

  public void ContinuePlace() {
    if (!forceAnim.IsHoldingObject()) {
      return;
    }
    var lastItemPosition = forceAnim.DestroyInstantiatedObject();
    _instantiatedObject = Instantiate(Resources.Load(ForceAnimation._ITEM_PREFABS_RESOURCES[forceAnim.LastItemIndex])) as GameObject;
    _instantiatedObject.transform.position = lastItemPosition;
  }
}
