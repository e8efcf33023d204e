// Stand-in for the engine's UnityEvent.
using System;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        public void Invoke() { }
    }
}
