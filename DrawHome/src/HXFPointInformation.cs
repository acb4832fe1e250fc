/// <summary>
/// A point of a layout share, sent as "Text*Position".
/// </summary>
[System.Serializable]
public class HXFPointInformation
{
    public string Text;
    public string Position;
}
