using UnityEngine;
/// <summary>
/// Integer pair, since UnityEngine in this profile offers only float vectors.
/// </summary>
public struct Vector2Int
{
    public int x;   // The X component of the vector.
    public int y;

    public Vector2Int(int _x,  int _y)
    {
        x = _x;
        y = _y;
    }
}
