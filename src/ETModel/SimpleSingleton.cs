/*
 * Lazy per-type singleton base: Instance builds a T on first access, and Release drops it so the
 * next access builds a fresh one.
 */
using System;

namespace  ETModel
{
    /// <summary>
    /// 简单单例（无构造方法，无多线程，无法继承）（使用场景：UI数据等）
    /// </summary>
    public abstract class SimpleSingleton<T> where T:new()
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                if (instance== null)
                {
                    // Activator calls T's parameterless constructor, which the new() constraint
                    // guarantees exists.
                    instance = (T)Activator.CreateInstance(typeof(T));
                }

                return instance;
            }
        }

        protected SimpleSingleton() { }

        /// <summary>
        /// 释放单例
        /// </summary>
        public static void Release()
        {
            if (instance != null)
            {
                // This only clears the reference; neither Disponse nor any other cleanup runs
                // here.
                instance =default(T);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// 销毁清理
        /// </summary>
        public virtual void Disponse()
        {
        }
    }
}
