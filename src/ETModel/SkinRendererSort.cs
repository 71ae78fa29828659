/*
 * At start, sets sortingOrder to 100 on this object's SkinnedMeshRenderer, or on its MeshRenderer
 * when it has no skinned one. This draws it after lower orders in its sorting layer.
 */
using UnityEngine;

namespace ETModel
{
    public class SkinRendererSort : MonoBehaviour
    {
        void Start()
        {

            if (this.GetComponent<SkinnedMeshRenderer>() != null)
            {
                this.GetComponent<SkinnedMeshRenderer>().sortingOrder = 100;
            }
            else if (this.GetComponent<MeshRenderer>() != null)
            {
                this.GetComponent<MeshRenderer>().sortingOrder = 100;
            }


        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
