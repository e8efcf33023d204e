// Stand-in for the Spine Unity components: a skeleton and its animation state on a world or UI object.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        readonly Skeleton skeleton = new Skeleton();
        readonly AnimationState animationState = new AnimationState();

        public Skeleton Skeleton => skeleton;
        public AnimationState state => animationState;

        public string AnimationName => animationState.GetCurrent(0)?.AnimationName;
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        readonly Skeleton skeleton = new Skeleton();
        readonly AnimationState animationState = new AnimationState();

        public Skeleton Skeleton => skeleton;
        public AnimationState AnimationState => animationState;
    }
}
