/*
 * Class-only marker attribute deriving from BaseAttribute, with no members of its own.
 */
using System;

namespace ETModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigAttribute: BaseAttribute
    {
    }
}
