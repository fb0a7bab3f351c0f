/*
 * Gives each MonoBehaviour subclass T one shared instance, which is found or created on first
 * access of Inst.
 */
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Unity 单例类
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        private static T inst;
        public static T Inst
        {
            get
            {
                // Unity's overloaded == also treats a destroyed instance as null, so the lookup
                // runs again after the old instance is destroyed.
                if (inst == null)
                {
                    // FindObjectsOfType skips inactive objects. With none found, a new GameObject
                    // named after T is created; with several, the first is kept and the rest are
                    // destroyed.
                    var insts = (T[]) FindObjectsOfType(typeof(T));
                    var count = insts?.Length ?? 0;
                    switch (count)
                    {
                        case 0:
                            inst = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
                            break;
                        case 1:
                            inst = insts[0];
                            break;
                        default:
                            Debug.LogError($"Find more than one {typeof(T).Name} in the scene, destroy extra");
                            inst = insts[0];
                            for (var i = 1; i < insts.Length; i++)
                            {
                                Destroy(insts[i].gameObject);
                            }
                            break;
                    }
                    
                    if (Application.isPlaying)
                    {
                        DontDestroyOnLoad(inst);
                    }
                }

                return inst;
            }

            // The setter stores the value with no scene lookup and no DontDestroyOnLoad.
            set => inst = value;
        }
    }
}
