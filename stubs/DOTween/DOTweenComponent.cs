// Stand-in for DOTween's runner: a hidden object whose Update moves every tween with Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent instance;

        internal static void Add(Tween t)
        {
            if (!instance)
            {
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        private void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                // A tween whose target was destroyed is dropped without its callback.
                if (!t.target)
                {
                    tweens.Remove(t);
                    continue;
                }
                if (!t.started)
                {
                    t.started = true;
                    t.Startup();
                }
                // Time.deltaTime is always used here, since DOTween's unscaled and fixed update
                // types are absent.
                t.elapsed += Time.deltaTime;
                float p = t.duration <= 0 ? 1 : Mathf.Min(t.elapsed / t.duration, 1);
                // Default ease OutQuad.
                t.Apply(-p * (p - 2));
                if (p >= 1)
                {
                    tweens.Remove(t);
                    if (t.onComplete != null)
                        t.onComplete();
                }
            }
        }
    }
}
