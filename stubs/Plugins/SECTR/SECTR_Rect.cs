// Stand-in for SECTR's SECTR_Rect, which the scripts only name in a using alias (the rest of SECTR is in src/).
public class SECTR_Rect
{
}
