// Stand-in for the Spine skeleton renderer add-on (Spine, Spine.Unity): keeps the animation name,
// the flip and the time scale that the scripts set, and draws nothing.
namespace Spine
{
    public class Skeleton
    {
        public bool FlipX;
    }

    public class AnimationState
    {
        public float TimeScale = 1f;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public string AnimationName;
        public Spine.Skeleton skeleton = new Spine.Skeleton();
        public Spine.AnimationState AnimationState = new Spine.AnimationState();

        public Spine.Skeleton Skeleton => skeleton;
    }
}
