/*
 * Makes this object chase a target with DOTween. While the target keeps moving, a rotate-then-move
 * tween is issued at most once per second of accumulated frame time. Once the target is found at
 * the same position as in the previous frame, a tween to its current pose is issued instead. A
 * "move" bool on the child "World" animator, when it has one, is set true when chasing starts and
 * false when the target is still.
 */
using DG.Tweening;
using UnityEngine;

namespace ETModel
{
    public class FollowGameObject : MonoBehaviour
    {
        public GameObject targetGameObject;
        public float speed;
        private Animator animator;

        // 动画机是否有move参数
        private bool hasMoveBool;
        private float moveTime = 1;
        /// <summary>
        /// Starting equal to moveTime means the first frame the target moves pushes currentTime
        /// past 1, so chasing starts at once.
        /// </summary>
        private float currentTime = 1;
        private float dis;
        private Vector3 currentPos;

        public void Start()
        {
            // With no child named "World" the null-conditional leaves animator null, and
            // hasMoveBool stays false, so SetBool is never reached.
            animator = transform.Find("World")?.GetComponent<Animator>();

            if (animator != null)
            {
                AnimatorControllerParameter[] parameters = animator.parameters;
                foreach (var para in parameters)
                {
                    if (para.name == "move" && para.type == AnimatorControllerParameterType.Bool)
                    {
                        hasMoveBool = true;
                        break;
                    }
                }
            }
        }

        public void SetFollowGameObject(GameObject target, float speed)
        {
            this.targetGameObject = target;
            this.speed = speed;
        }
        
        public void StopFollow()
        {
            this.targetGameObject = null;
        }

        public void Update()
        {
            if (targetGameObject!=null)
            {
                // currentPos holds the target position from the previous frame. This branch runs
                // on every frame the target stays still, each time starting a new tween toward it.
                if (currentPos == targetGameObject.transform.position)
                {
                    Quaternion tarRotation = targetGameObject.transform.rotation;
                    Vector3 targetPosition = targetGameObject.transform.position;
                    // The pose is captured in locals, so after the 0.5 s rotation the move heads
                    // to where the target was when the tween was issued.
                    transform.DORotateQuaternion(tarRotation, 0.5f).OnComplete(() =>
                        {
                            this.transform.DOMove(targetPosition, 1f);
                        }
                    );
                    if (hasMoveBool)
                    {
                        animator.SetBool("move", false);
                    }

                    return;
                }

                // At 60 fps deltaTime is about 0.0167, so about 60 moving frames pass before
                // currentTime exceeds 1 and another tween is issued.
                currentTime += Time.deltaTime;
                currentPos = targetGameObject.transform.position;
                if (currentTime > moveTime)
                {
                    currentTime = 0;
                    if (hasMoveBool)
                    {
                        animator.SetBool("move", true);
                    }

                    Quaternion tarRotation = targetGameObject.transform.rotation;
                    Vector3 targetPosition = targetGameObject.transform.position;
                    transform.DORotateQuaternion(tarRotation, 0.5f).OnComplete(() =>
                        {
                            this.transform.DOMove(targetPosition, 1f);
                        }
                    );
                }
            }
        }
    }
}
