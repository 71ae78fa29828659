using System;

namespace ETModel
{
    /// <summary>
    /// Attributes derived from this one are indexed by GameSystem.AddTypes.
    /// </summary>
    public class BaseAttribute : Attribute
    {
    }
}
