namespace CustomLevelProgression.Networking
{
    /// <summary>
    /// A packet of a replicator, told apart from its siblings by ID.
    /// </summary>
    public abstract class NET_Packet
    {
        protected NET_Packet(byte id)
        {
            ID = id;
        }

        public byte ID { get; }

        /// <summary>
        /// Reads the packet's struct from bytes at offset, past the key and ID.
        /// </summary>
        public abstract void HandleBytes(byte[] bytes, int offset);
    }
}
