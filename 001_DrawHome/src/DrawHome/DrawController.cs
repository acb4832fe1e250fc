using UnityEngine;

namespace DrawHome
{
    //户型绘制器；存在时地面由绘制器生成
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
