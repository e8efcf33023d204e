// Stand-in for the 2D camera follow of Unity's Standard Assets: a target and a damping.
using UnityEngine;

namespace UnityStandardAssets._2D
{
    /// <summary>
    /// Keeps the camera over its target in x and y; z stays the camera's own. With damping 0 it snaps
    /// to the target, otherwise it closes Time.deltaTime / damping of the gap each frame.
    /// </summary>
    public class Camera2DFollow : MonoBehaviour
    {
        public Transform target;
        public float damping;

        private void LateUpdate()
        {
            if (target == null)
            {
                return;
            }

            Vector3 targetPosition = new Vector3(target.position.x, target.position.y, transform.position.z);
            if (damping <= 0)
            {
                transform.position = targetPosition;
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime / damping);
            }
        }
    }
}
