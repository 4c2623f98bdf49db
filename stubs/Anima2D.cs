// Stand-in for Anima2D's sprite meshes as plain state: SpriteMesh, SpriteMeshInstance (mesh, colour,
// sorting) and SpriteMeshAnimation (setting a frame shows that frame's mesh).
using UnityEngine;

namespace Anima2D
{
    public class SpriteMesh : ScriptableObject { }

    public class SpriteMeshInstance : MonoBehaviour
    {
        public SpriteMesh spriteMesh;
        public Color color = Color.white;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteMeshAnimation : MonoBehaviour
    {
        int _frame;
        public SpriteMesh[] frames = new SpriteMesh[0];

        public int frame
        {
            get { return _frame; }
            set { _frame = value; GetComponent<SpriteMeshInstance>().spriteMesh = frames[value]; }
        }
    }
}
