/*
 * Exposes the live instance through Init. Init is set on wake and cleared on destroy, so it is
 * null when no instance exists.
 */
using UnityEngine;

namespace DrawHome
{
    /// <summary>
    /// 户型绘制器；存在时地面由绘制器生成
    /// </summary>
    public class DrawController : MonoBehaviour
    {
        public static DrawController Init;

        void Awake()
        {
            Init = this;
        }

        void OnDestroy()
        {
            Init = null;
        }
    }
}
