/*
 * Holds one globally shared behaviour-tree root in a static field, null until assigned.
 */
using UnityEngine;
using Utility.TreeModel;
using Utility.UpdaterSystem;

namespace Utility.BehaviourTree
{
    public static class BTVisualizerClient
    {
        public static BTRootNode target;
    }

}
