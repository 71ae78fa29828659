/*
 * Tests for small visual MonoBehaviours, each set up on bare GameObjects and advanced frame by
 * frame with TestEnv.Tick. FollowBack applies its target's per-frame change, and FollowGameObject
 * turns toward a target before moving after it. ShadowScript renders a camera into a texture shown
 * on a plane, SkinRendererSort sets sorting orders, and LoginAnimation sets Smile bools.
 * RecyclingListViewItem reports its list and row. Each test destroys its objects at the end.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace ETModel.Tests
{
    public class LooksTests
    {
        [Fact]
        public void FollowBackAddsTheTargetsChangeEachFrame()
        {
            GameObject back = new GameObject("Back");
            back.transform.localPosition = new Vector3(1, 0, 0);
            back.transform.localEulerAngles = new Vector3(0, 10, 0);
            GameObject go = new GameObject("Follower");
            go.transform.localPosition = new Vector3(5, 5, 5);
            go.AddComponent<FollowBack>().targetBack = back;
            TestEnv.Tick();
            // Between frames the target moves by (2,0,0) and turns by 20 degrees, so the follower
            // at (5,5,5) is expected at (7,5,5) with a yaw of 20.
            back.transform.localPosition = new Vector3(3, 0, 0);
            back.transform.localEulerAngles = new Vector3(0, 30, 0);
            TestEnv.Tick(2);

            Assert.True(go.transform.localPosition == new Vector3(7, 5, 5));
            Assert.True(go.transform.localEulerAngles == new Vector3(0, 20, 0));
            UnityEngine.Object.Destroy(back);
            // After the target is destroyed, moving it no longer moves the follower.
            back.transform.localPosition = new Vector3(9, 0, 0);
            TestEnv.Tick();
            Assert.True(go.transform.localPosition == new Vector3(7, 5, 5));
            UnityEngine.Object.Destroy(go);
        }

        /// <summary>
        /// The follower's Animator is on a child named World and has one parameter, "move", of the
        /// given type; the follower then follows target with the value 1.
        /// </summary>
        private static GameObject Follower(AnimatorControllerParameterType type, GameObject target, out Animator animator)
        {
            GameObject go = new GameObject("Follower");
            GameObject world = new GameObject("World");
            world.transform.SetParent(go.transform);
            animator = world.AddComponent<Animator>();
            animator.parameters = new[] { new AnimatorControllerParameter { name = "move", type = type } };
            go.AddComponent<FollowGameObject>().SetFollowGameObject(target, 1);
            return go;
        }

        [Fact]
        public void FollowGameObjectTurnsThenMovesAtMostOnceASecond()
        {
            // Both are unit-length yaw rotations (0.36 + 0.64 = 1), so the exact equality checks
            // compare against these targets.
            Quaternion q1 = new Quaternion(0, 0.6f, 0, 0.8f), q2 = new Quaternion(0, 0.8f, 0, 0.6f);
            GameObject target = new GameObject("Target");
            target.transform.rotation = q1;
            GameObject go = Follower(AnimatorControllerParameterType.Bool, target, out Animator animator);
            // This follower's "move" is a Trigger, so reading it as a bool is expected to stay
            // false while the Bool follower's turns true.
            GameObject other = Follower(AnimatorControllerParameterType.Trigger, target, out Animator noBool);
            Transform follower = go.transform;
            // The target moves one unit in x per frame, starting at 31. By frame 10 the follower
            // has turned but not moved, with move set. At frame 25 it faces q1 although the target
            // now faces q2. By frame 40 it has moved partway, and after frame 60 it faces q2.
            for (int i = 1; i <= 60; ++i)
            {
                target.transform.position = new Vector3(30 + i, 0, 0);
                TestEnv.Tick();
                if (i == 10)
                {
                    Assert.True(follower.position == Vector3.zero && animator.GetBool("move") && !noBool.GetBool("move"));
                    Assert.NotEqual(Quaternion.identity, follower.rotation);
                    target.transform.rotation = q2;
                }
                if (i == 25)
                {
                    Assert.Equal(q1, follower.rotation);
                }
                if (i == 40)
                {
                    Assert.InRange(follower.position.x, 1, 30.99f);
                }
            }
            Assert.Equal(q2, follower.rotation);
            TestEnv.Tick();
            // One more frame clears move, and 150 frames later the follower is within 1 unit of
            // the target.
            Assert.False(animator.GetBool("move"));
            TestEnv.Tick(150);
            Assert.True((follower.position - target.transform.position).magnitude < 1);

            // After StopFollow, neither elapsed frames nor moving the target change the follower's
            // position.
            go.GetComponent<FollowGameObject>().StopFollow();
            TestEnv.Tick(60);
            Vector3 stopped = follower.position;
            target.transform.position = Vector3.zero;
            TestEnv.Tick(60);
            Assert.True(follower.position == stopped);
            UnityEngine.Object.Destroy(go);
            UnityEngine.Object.Destroy(other);
            UnityEngine.Object.Destroy(target);
        }

        /// <summary>
        /// ShadowScript works with the child objects named Plane, which has a MeshRenderer, and
        /// Camera.
        /// </summary>
        private static ShadowScript Shadow(Transform parent)
        {
            GameObject go = new GameObject("Shadow");
            go.transform.SetParent(parent);
            new GameObject("Plane").AddComponent<MeshRenderer>().transform.SetParent(go.transform);
            new GameObject("Camera").AddComponent<Camera>().transform.SetParent(go.transform);
            return go.AddComponent<ShadowScript>();
        }

        [Fact]
        public void ShadowScriptRendersItsCameraOntoThePlane()
        {
            GameObject role = new GameObject("Role"), other = new GameObject("Other");
            ShadowScript shadow = Shadow(role.transform), assigned = Shadow(role.transform);
            // assigned has its role set before the first tick and keeps it; shadow's unset role
            // becomes its parent.
            assigned.role = other.transform;
            TestEnv.Tick();

            // After one tick, the camera renders into a 256x256 texture that is also the plane
            // material's main texture.
            RenderTexture texture = shadow.transform.Find("Camera").GetComponent<Camera>().targetTexture;
            Assert.Equal((256, 256), (texture.width, texture.height));
            Assert.Same(texture, shadow.transform.Find("Plane").GetComponent<Renderer>().material.mainTexture);
            Assert.Same(role.transform, shadow.role);
            Assert.Same(other.transform, assigned.role);
            UnityEngine.Object.Destroy(role);
            UnityEngine.Object.Destroy(other);
        }

        [Fact]
        public void SkinRendererSortPutsTheRendererAt100()
        {
            GameObject both = new GameObject("Both"), plain = new GameObject("Mesh");
            SkinnedMeshRenderer skinned = both.AddComponent<SkinnedMeshRenderer>();
            MeshRenderer mesh = both.AddComponent<MeshRenderer>(), only = plain.AddComponent<MeshRenderer>();
            both.AddComponent<SkinRendererSort>();
            plain.AddComponent<SkinRendererSort>();
            TestEnv.Tick();

            // On the object with both renderers only the skinned one gets 100, while a
            // MeshRenderer alone gets 100.
            Assert.Equal((100, 0, 100), (skinned.sortingOrder, mesh.sortingOrder, only.sortingOrder));
            UnityEngine.Object.Destroy(both);
            UnityEngine.Object.Destroy(plain);
        }

        [Fact]
        public void LoginAnimationSmilesEvery4To7Seconds()
        {
            GameObject root = new GameObject("Login"), child = new GameObject("Child"), grandchild = new GameObject("Grandchild");
            child.transform.SetParent(root.transform);
            grandchild.transform.SetParent(child.transform);
            Animator[] animators = { root.AddComponent<Animator>(), child.AddComponent<Animator>(), grandchild.AddComponent<Animator>() };
            root.AddComponent<LoginAnimation>();
            Func<string> smiles = () => string.Concat(animators.Select(a => a.GetBool("Smile") ? "1" : "0"));

            // Nothing smiles after 119 frames. After 94 more, the root and child do and the
            // grandchild does not. Once the two are cleared, 213 more frames set them again.
            TestEnv.Tick(119);
            Assert.Equal("000", smiles());
            TestEnv.Tick(94);
            Assert.Equal("110", smiles());
            animators[0].SetBool("Smile", false);
            animators[1].SetBool("Smile", false);
            TestEnv.Tick(213);
            Assert.Equal("110", smiles());
            UnityEngine.Object.Destroy(root);
        }

        [Fact]
        public void RecyclingListViewItemReportsItsAssignment()
        {
            GameObject go = new GameObject("Row");
            // The row is inactive when the component is added, yet RectTransform is expected to be
            // present and to be the GameObject's own.
            go.SetActive(false);
            RecyclingListViewItem item = go.AddComponent<RecyclingListViewItem>();
            RecyclingListView list = new GameObject("List").AddComponent<RecyclingListView>();
            item.NotifyCurrentAssignment(list, 3);

            Assert.NotNull(item.RectTransform);
            Assert.Same(go.GetComponent<RectTransform>(), item.RectTransform);
            Assert.Equal((list, 3), (item.ParentList, item.CurrentRow));
            UnityEngine.Object.Destroy(go);
            UnityEngine.Object.Destroy(list.gameObject);
        }
    }
}
