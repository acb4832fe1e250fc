namespace DrawHome
{
    //户型绘制时正在移动物体，场景点击不铺贴
    public static class MouseInput
    {
        public static bool IsMove;
    }
}
