/*
 * Event id constants whose string values match their member names exactly.
 */
namespace ETModel
{
    public static class EventIdType
    {
        public const string ModelEventTest = "ModelEventTest";

        public const string LoadingBegin = "LoadingBegin";

        public const string LoadingFinish = "LoadingFinish";  
    }
}
