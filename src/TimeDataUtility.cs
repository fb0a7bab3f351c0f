/*
 * Forwards reset and update calls to ITimeDataInternal and does nothing when the target is null.
 */
namespace Utility
{
    public static class TimeDataUtility
    {
        public static void Reset(ITimeDataInternal timeData)
        {
            timeData?.Reset();
        }

        public static void Update(ITimeDataInternal timeData, float dt, float timeScale)
        {
            timeData?.Update(dt, timeScale);
        }
    }
}
