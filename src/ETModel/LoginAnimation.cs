/*
 * Collects the Animator on this object and on its direct children (deeper descendants are not
 * searched). It then loops forever, firing the "Smile" trigger on all of them together after a
 * random wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    public class LoginAnimation : MonoBehaviour
    {
        List<Animator> animator = new List<Animator>();
        void Start()
        {
            if (GetComponent<Animator>() != null)
            {
                animator.Add(GetComponent<Animator>());
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                Animator child = transform.GetChild(i).GetComponent<Animator>();
                if (child != null)
                {
                    animator.Add(child);
                }
            }

            StartCoroutine(ChangeState());
        }

        IEnumerator ChangeState()
        {
            while (true)
            {
                // The int overload of Random.Range excludes its maximum, so each wait is 4, 5, 6
                // or 7 whole seconds.
                yield return new WaitForSeconds(UnityEngine.Random.Range(4, 8));
                foreach (var item in animator)
                {
                    item.SetTrigger("Smile");   // 执行动画trigger参数的名称
                }
            }
        }
    }
}
