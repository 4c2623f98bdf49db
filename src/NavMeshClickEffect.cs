/*
 * Plays a pooled click animation where a left click hits this object's 2D collider or a
 * pickup-item collider, unless an AC action list is running. Awake creates five copies of
 * navClickPrefab under a new _NavPool object, and they are reused in turn, so a sixth effect
 * restarts the first. Start moves the navigation mesh's hole colliders to the Default layer.
 * ForceUpdate places an effect at a given point without a click.
 */
using System.Collections.Generic;
using UnityEngine;
using AC;

public class NavMeshClickEffect : MonoBehaviour
{
    private const int _NAV_POOL_SIZE = 5;
    private const string _ITEM_TAG = "PickupItemCollider";
    private const float _START_DELAY = 2f;
    
    public GameObject navClickPrefab;
    

    private Collider2D _coll2d;
    private List<Animation> _poolAnimObjects;
    private int _currentPoolObject;
    private List<PolygonCollider2D> _navHoles;

    void Awake()
    {
        _coll2d = GetComponent<Collider2D>();
        _poolAnimObjects = new List<Animation>();

        var poolParent = new GameObject("_NavPool");
        for (int i = 0; i < _NAV_POOL_SIZE; i++)
        {
            var navObject = Instantiate(navClickPrefab, poolParent.transform);
            _poolAnimObjects.Add(navObject.GetComponent<Animation>());
        }
        
        // Requires a NavigationMesh on the same GameObject; the hole list is read here and its
        // layers are changed in Start.
        _navHoles = GetComponent<NavigationMesh>().polygonColliderHoles;
    }

    void Start()
    {
        for (int i = 0; i < _navHoles.Count; i++)
        {
            _navHoles[i].gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && !KickStarter.actionListManager.IsActiveList)
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            var hit = Physics2D.Raycast(ray.origin, ray.direction);

            if (hit.collider == _coll2d || (hit.collider != null && hit.collider.tag == _ITEM_TAG))
            {
                _poolAnimObjects[_currentPoolObject].transform.position = hit.point;
                // The post-increment plays the current copy and then advances the index, which
                // wraps from 5 back to 0.
                _poolAnimObjects[_currentPoolObject++].Play();
                if (_currentPoolObject == _NAV_POOL_SIZE)
                {
                    _currentPoolObject = 0;
                }
            }
        }
    }
    
    /// <summary>
    /// Forces click effect in the given position.
    /// </summary>
    /// <param name="position">Position to place the NavClick effect.</param>
    public void ForceUpdate(Vector3 position)
    {
        // Shares the pool index with clicks, so forced and clicked effects take turns in the same
        // ring.
        _poolAnimObjects[_currentPoolObject].transform.position = position;
        _poolAnimObjects[_currentPoolObject++].Play();
        if (_currentPoolObject == _NAV_POOL_SIZE)
        {
            _currentPoolObject = 0;
        }
    }
}
