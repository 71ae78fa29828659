/*
 * Delegate signatures for animation events; each one that carries a value takes it as a string.
 */
namespace ETModel
{
    public delegate void AnimationEvent_Int(string strValue);

    public delegate void AnimationEvent_Float(string strValue);

    public delegate void AnimationEvent_String(string strValue);

    public delegate void AnimationEvent_Effect();

    public delegate void AnimationEvent_Sound();
}
