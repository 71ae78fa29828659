namespace ETModel
{
    /// <summary>
    /// Added by Init; nothing in the model calls a member of it.
    /// </summary>
    public class MobileFastShadowComponent : Component
    {
    }
}
