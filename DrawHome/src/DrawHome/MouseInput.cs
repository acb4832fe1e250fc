/*
 * Holds one process-wide static flag, IsMove, false until code sets it.
 */
namespace DrawHome
{
    /// <summary>
    /// 户型绘制时正在移动物体，场景点击不铺贴
    /// </summary>
    public static class MouseInput
    {
        public static bool IsMove;
    }
}
