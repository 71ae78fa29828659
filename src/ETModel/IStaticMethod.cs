/*
 * Common base for invoking a static method with zero to three object arguments.
 */
using UnityEngine;

namespace ETModel
{
    public abstract class IStaticMethod
    {
        public abstract void Run();

        public abstract void Run(object a);

        public abstract void Run(object a, object b);

        public abstract void Run(object a, object b, object c);
    }
}
