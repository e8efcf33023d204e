// Stand-in for CN Controls' on-screen joystick: a base (child 0) and a stick (child 1) writing two virtual axes.
using UnityEngine;

namespace CnControls
{
    public class SimpleJoystick : MonoBehaviour
    {
        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";

        public VirtualAxis HorizintalAxis { get; private set; }
        public VirtualAxis VerticalAxis { get; private set; }

        RectTransform joystickBase;
        Vector2 baseStartPosition;

        void Awake()
        {
            joystickBase = transform.GetChild(0).GetComponent<RectTransform>();
            baseStartPosition = joystickBase.anchoredPosition;
        }

        void OnEnable()
        {
            HorizintalAxis = HorizintalAxis ?? new VirtualAxis(HorizontalAxisName);
            VerticalAxis = VerticalAxis ?? new VirtualAxis(VerticalAxisName);
            CnInputManager.RegisterVirtualAxis(HorizintalAxis);
            CnInputManager.RegisterVirtualAxis(VerticalAxis);
        }

        void OnDisable()
        {
            CnInputManager.UnregisterVirtualAxis(HorizintalAxis);
            CnInputManager.UnregisterVirtualAxis(VerticalAxis);
            Release();
        }

        public void resetBase()
        {
            joystickBase.anchoredPosition = baseStartPosition;
        }

        /// <summary>
        /// Sets the axes directly and moves no graphic; CN Controls' joystick is driven by pointer
        /// drags and moves its stick.
        /// </summary>
        public void Drag(Vector2 direction)
        {
            if (direction.magnitude > 1)
                direction = direction.normalized;
            HorizintalAxis.Value = direction.x;
            VerticalAxis.Value = direction.y;
        }

        public void Release()
        {
            HorizintalAxis.Value = 0;
            VerticalAxis.Value = 0;
        }
    }
}
