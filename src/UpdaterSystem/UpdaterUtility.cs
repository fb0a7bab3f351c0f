/*
 * Extensions that register an updatable with a GameObject's UpdaterComponent, added through
 * GetOrAddComponent.
 */
using UnityEngine;

namespace Utility.UpdaterSystem
{
    public static class UpdaterUtility
    {
        public static void AddToUpdateList(this GameObject go, IUpdatable updatable)
        {
            // Duplicates are not checked, so adding the same updatable twice updates it twice per
            // frame.
            go.GetOrAddComponent<UpdaterComponent>().Updater.TargetList.Add(updatable);
        }

        public static void AddToUpdateList(this Component c, IUpdatable updatable)
        {
            c.gameObject.AddToUpdateList(updatable);
        }
    }
}
