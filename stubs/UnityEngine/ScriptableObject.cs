// Stand-in for the Unity engine (a host these machines lack): ScriptableObject, and the types
// that src/ names only: YieldInstruction and Playables.PlayableAsset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>Makes the object and runs its Awake, as the engine does.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            SendMessage(so, "Awake");
            return so;
        }
    }

    public class YieldInstruction { }
}

namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject { }
}
