namespace CustomLevelProgression.DataBlocks
{
    /// <summary>
    /// The level event that activates a custom event.
    /// </summary>
    public class EventInfo
    {
    }
}
