using UnityEngine;

/// <summary>
/// Single-piece inlay; its size is the diameter in metres.
/// </summary>
public class PinhuaMonomer : MonoBehaviour
{
    public float Diameter = 1;
    void Start()
    {
        transform.localScale = new Vector3(Diameter, transform.localScale.y, Diameter);
    }
}
