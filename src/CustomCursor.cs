using UnityEngine;

/// <summary>
/// Wow! I'm being so productive with the scripts!
/// </summary>
public class CustomCursor : MonoBehaviour 
{
    void Update()
    {
        // Hide the cursor
        Cursor.visible = false;

        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Screen points have z 0, so the result sits at camera depth. Zeroing z keeps the cursor
        // on the 2D plane.
        mousePos.z = 0.0f;
        transform.position = mousePos;
    }
}
