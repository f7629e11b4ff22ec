// Stand-in for the Umeng analytics service: an event is written to the console.
namespace Umeng
{
    public static class Analytics
    {
        public static void Event(string eventId)
        {
            UnityEngine.Debug.Log("Umeng event: " + eventId);
        }
    }
}
