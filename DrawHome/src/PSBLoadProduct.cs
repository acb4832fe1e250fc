// Product series opened in a stone-matching (PSB) scene; saved with the plan as psbparent.
public class PSBLoadProduct
{
    public static string ParentName = string.Empty;
}
