// Stand-in for UnityEngine's Camera, Renderer, Material, Collider and Animator (the Unity engine cannot run
// here): nothing is drawn or animated; these only keep what scripts set on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        // No projection here: screen and world coincide.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        private Material rendererMaterial;

        public Material material
        {
            get { return rendererMaterial ?? (rendererMaterial = new Material()); }
            set { rendererMaterial = value; }
        }

        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
    }

    public enum AnimatorControllerParameterType
    {
        Float,
        Int,
        Bool,
        Trigger
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();

        // The controller's parameters; settable here since there is no controller asset.
        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];

        public void SetBool(string name, bool value)
        {
            flags[name] = value;
        }

        // Also reads a trigger: set by SetTrigger (no state machine consumes it here).
        public bool GetBool(string name)
        {
            return flags.TryGetValue(name, out bool value) && value;
        }

        public void SetTrigger(string name)
        {
            flags[name] = true;
        }
    }
}
