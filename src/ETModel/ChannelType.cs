/*
 * Two channel kinds, Connect and Accept, numbered 0 and 1 by default.
 */
namespace ETModel
{
    public enum ChannelType
    {
        Connect,
        Accept,
    }
}
