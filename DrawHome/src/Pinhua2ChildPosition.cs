using UnityEngine;

/// <summary>
/// ph02 inlay: like ph01 with a second border line (Bodaxian2) inside the first.
/// </summary>
public class Pinhua2ChildPosition : PinhuaChildPosition
{
    public Texture2D Bodaxian2;

    public override void Initialize()
    {
        float b = BodaxianWidth;
        SetFrame(0, w, h, Bodaxian, Zhuanjiao);
        SetFrame(1, w - 2 * b, h - 2 * b, Bodaxian2, Zhuanjiao);
        SetPart("Huapian", Huapian, Vector3.zero, new Vector2(w - 4 * b, h - 4 * b), 0, Vector2.one).SetFloat("_Angle", Angle);
    }
}
