using UnityEngine;

/// <summary>
/// Floating window over the scene; hidden when a saved VR panorama opens.
/// </summary>
public class FloatingController : MonoBehaviour
{
    public static FloatingController Init;
    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    public static void Hide()
    {
        Init.gameObject.SetActive(false);
    }
}
