/*
 * Wraps a TaskCmdTypes value in an immutable command; TaskCmds keeps one shared instance each for
 * Wait, Fail and Success, so callers reuse them instead of allocating.
 */
using System;
using UnityEngine;

namespace Utility.TaskSystem
{
    public class TaskCmd
    {
        public TaskCmdTypes Type { get; }

        public TaskCmd(TaskCmdTypes type)
        {
            Type = type;
        }
    }

    public static class TaskCmds
    {
        public static TaskCmd Wait { get; } = new TaskCmd(TaskCmdTypes.Wait);
        public static TaskCmd Fail { get; } = new TaskCmd(TaskCmdTypes.Fail);
        public static TaskCmd Success { get; } = new TaskCmd(TaskCmdTypes.Success);
    }
}
