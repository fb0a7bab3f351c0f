/*
 * Accumulates a frame count plus scaled and unscaled time, changed only through the explicit
 * ITimeDataInternal members; with OptIn, Json.NET writes just the five [JsonProperty] values.
 */
using Newtonsoft.Json;

namespace Utility
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TimeData : ITimeDataInternal
    {
        [JsonProperty]
        public int Frames { get; private set; }

        [JsonProperty]
        public float Time { get; private set; }
        
        [JsonProperty]
        public float DeltaTime { get; private set; }
        
        [JsonProperty]
        public float UnscaledTime { get; private set; }
        
        [JsonProperty]
        public float UnscaledDeltaTime { get; private set; }
        
        /// <summary>
        /// Unscaled values take dt as it is, while scaled ones take dt × timeScale: dt 0.02 at
        /// scale 0.5 adds 0.01 to Time and 0.02 to UnscaledTime.
        /// </summary>
        void ITimeDataInternal.Update(float dt, float timeScale)
        {
            Frames++;

            UnscaledDeltaTime = dt;
            UnscaledTime += dt;

            DeltaTime = dt * timeScale;
            Time += DeltaTime;
        }

        /// <summary>
        /// Frames restarts at 0, so the next Update makes it 1, which Updater treats as a first
        /// frame.
        /// </summary>
        void ITimeDataInternal.Reset()
        {
            Frames = 0;

            Time = 0;
            DeltaTime = 0;
            
            UnscaledTime = 0;
            UnscaledDeltaTime = 0;
        }

        void ITimeDataInternal.CopyData(TimeData source)
        {
            Frames = source.Frames;

            Time = source.Time;
            DeltaTime = source.DeltaTime;

            UnscaledTime = source.UnscaledTime;
            UnscaledDeltaTime = source.UnscaledDeltaTime;
        }
    }
}
