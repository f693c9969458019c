/// <summary>
/// How Highlight_ctrl loops its object: moving it (Jump) or scaling it (Scale).
/// </summary>
public enum HighlitingType
{
    Jump,
    Scale
}
