// Stand-in for Spine runtime (spine-unity): namespaces Spine and Spine.Unity, SkeletonGraphic as a UI graphic (no animation is played)
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
    }
}
