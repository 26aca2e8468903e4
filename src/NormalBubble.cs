namespace LORNEREX
{
    /////////////////////////// <summary>
    /// 通常バブル
    /// </summary>
    public class NormalBubble : BubbleBase
    {
    }
}
