/*
 * Renders the child "Camera" into a private 256x256 RenderTexture and shows that texture on the
 * child "Plane". The texture lives as long as the component and is destroyed with it.
 */
using System;
using UnityEngine;

namespace ETModel
{  
	public class ShadowScript : MonoBehaviour
    {
        public Transform role;
        private GameObject plane;
        private RenderTexture mTex;

        void Start()
        {
            plane = transform.Find("Plane").gameObject;
            Camera camera = transform.Find("Camera").GetComponent<Camera>();
            // When no role is assigned in the inspector, the parent transform is used.
            if (!role)
            {
                role = transform.parent;
            }
            // A depth of 0 creates the texture without a depth buffer.
            mTex = new RenderTexture(256, 256, 0);
            mTex.name = UnityEngine.Random.Range(0, 100).ToString();
            camera.targetTexture = mTex;
        }
        void Update()
        {
            // Accessing material gives this renderer its own material instance, which is then
            // pointed at the texture each frame.
            plane.GetComponent<Renderer>().material.mainTexture = mTex;
        }
        void OnDestroy()
        {
            // Unity does not free RenderTextures by garbage collection, so the texture is
            // destroyed here.
            Destroy(mTex);
        }
    }
}
