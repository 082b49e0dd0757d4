using CustomLevelProgression.DataBlocks;

namespace CustomLevelProgression.CustomEvents
{
    /// <summary>
    /// A warden event of the plug-ins' own: the level's events of this ID activate it.
    /// </summary>
    public abstract class CustomEvent
    {
        protected CustomEvent(uint id)
        {
            ID = id;
        }

        public uint ID { get; }

        public abstract void Activate(EventInfo info);
    }
}
