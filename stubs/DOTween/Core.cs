// Stand-in for DOTween (DG.Tweening): DG.Tweening.Core getter/setter delegates and the [DOTween] component that advances tweens each frame
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T newValue);

    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
