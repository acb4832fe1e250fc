/*
 * Holds the open scene's floor and wall reflection strengths and its shadow switch on
 * ModeStaticClass.ModeClass, and applies them to whichever scene objects exist. The getters read
 * the stored values. SetReflectionAndShadow stores new ones, writes each depth as the alpha of the
 * matching image or material colour, and toggles the shadow objects. Each target is null-checked,
 * so one call serves both plane and panorama scenes.
 */
using UnityEngine;

/// <summary>
/// Reflection depths and shadow of the open scene (kept on ModeStaticClass):
/// plane scenes use the RawImages, panorama scenes the reflection/shadow objects.
/// </summary>
public class RejectController : MonoBehaviour
{
    public static RejectController Init;
    private void Awake()
    {
        // The first instance to wake stays in Init, and later ones do not replace it.
        if (Init == null)
        {
            Init = this;
        }
    }
    public float FloorReflectionDepth { get { return ModeStaticClass.ModeClass.ReflectionDepth; } }
    public float WallReflectionDepth { get { return ModeStaticClass.ModeClass.WallReflectionDepth; } }
    public bool IsEnableShadow { get { return ModeStaticClass.ModeClass.IsEnableShadow; } }

    public void SetReflectionAndShadow(float floorReflectionDepth, float wallReflectionDepth, bool isEnableShadow)
    {
        ModeStaticClass Mode = ModeStaticClass.ModeClass;
        Mode.ReflectionDepth = floorReflectionDepth;
        Mode.WallReflectionDepth = wallReflectionDepth;
        Mode.IsEnableShadow = isEnableShadow;
        if (Mode.Reflection != null) Mode.Reflection.color = Alpha(Mode.Reflection.color, floorReflectionDepth);
        if (Mode.WallReflection != null) Mode.WallReflection.color = Alpha(Mode.WallReflection.color, wallReflectionDepth);
        if (Mode.Shadow != null) Mode.Shadow.gameObject.SetActive(isEnableShadow);
        if (Mode.FloorReflectionGO != null)
        {
            // Reading .material gives this renderer its own material instance, so the alpha change
            // affects only this object.
            Material m = Mode.FloorReflectionGO.GetComponent<MeshRenderer>().material;
            m.color = Alpha(m.color, floorReflectionDepth);
        }
        if (Mode.WallReflectionGO != null)
        {
            Material m = Mode.WallReflectionGO.GetComponent<MeshRenderer>().material;
            m.color = Alpha(m.color, wallReflectionDepth);
        }
        if (Mode.ShadowGO != null) Mode.ShadowGO.SetActive(isEnableShadow);
    }

    static Color Alpha(Color c, float a)
    {
        // Color is a struct, so only the local copy changes and its RGB is kept. White with a
        // depth of 0.3 becomes (1, 1, 1, 0.3).
        c.a = a;
        return c;
    }
}
