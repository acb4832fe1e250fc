// A point of a layout share, sent as "Text*Position".
[System.Serializable]
public class HXFPointInformation
{
    public string Text;
    public string Position;
}
