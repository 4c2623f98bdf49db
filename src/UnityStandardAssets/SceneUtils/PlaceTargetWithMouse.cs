/*
 * On each left click, casts a ray from the main camera through the cursor and moves this object to
 * the hit point, pushed out along the surface normal.
 */
using UnityEngine;


namespace UnityStandardAssets.SceneUtils 
{
    public class PlaceTargetWithMouse : MonoBehaviour
    {
        public GameObject setTargetOn;
        public float surfaceOffset = 1.5f;

        // Update is called once per frame
        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // With surfaceOffset 1.5 and an upward normal, a hit at (2, 0, 5) places the
                    // object at (2, 1.5, 5).
                    transform.position = hit.point + hit.normal*surfaceOffset;
                    if (setTargetOn != null)
                    {
                        // SendMessage calls a SetTarget method on setTargetOn's components and
                        // passes this transform.
                        setTargetOn.SendMessage("SetTarget", transform);
                    }
                }
            }
        }
    }
}
