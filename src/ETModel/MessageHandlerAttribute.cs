using System;

namespace ETModel
{
    /// <summary>
    /// Marks an IMHandler that MessageDispatherComponent creates and registers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageHandlerAttribute : BaseAttribute
    {
    }
}
