// Stand-in for CN Controls: virtual axes that on-screen sticks write and CnInputManager reads.
using System.Collections.Generic;

namespace CnControls
{
    public class VirtualAxis
    {
        public VirtualAxis(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public float Value { get; set; }
    }

    public static class CnInputManager
    {
        internal static readonly List<VirtualAxis> axes = new List<VirtualAxis>();

        /// <summary>
        /// A name with no registered axis gives 0 here; CN Controls instead reads Unity's Input
        /// axis of that name.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            foreach (var axis in axes)
                if (axis.Name == axisName && axis.Value != 0)
                    return axis.Value;
            return 0;
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (!axes.Contains(axis))
                axes.Add(axis);
        }

        public static void UnregisterVirtualAxis(VirtualAxis axis)
        {
            axes.Remove(axis);
        }
    }
}

namespace StandIn
{
    public static class CnInputHost
    {
        public static void Reset()
        {
            CnControls.CnInputManager.axes.Clear();
        }
    }
}
