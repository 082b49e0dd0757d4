/*
 * Serializes a packet struct behind a two-byte key and a one-byte ID. It sends byte arrays through
 * SNet, either to everyone or to one player, using the send settings that the channel type maps
 * to.
 */
using System;
using System.Runtime.InteropServices;
using SNetwork;

namespace CustomLevelProgression.Networking
{
    /// <summary>
    /// Sends packets as [key:2][packet ID:1][struct] over the game's networking.
    /// </summary>
    public static class NET
    {
        public static bool IsMaster => SNet.IsMaster;

        public static SNet_Player SNetMaster => SNet.Master;

        public static byte[] GetBytesFromPacket<T>(T packet, ushort key, byte id) where T : struct
        {
            // Example: an 8-byte struct with key 0x0102 and ID 5 gives 11 bytes. The key comes
            // first in machine byte order (02 01 on little-endian), then 05, then the marshaled
            // struct from index 3.
            int size = Marshal.SizeOf<T>();
            byte[] bytes = new byte[3 + size];
            BitConverter.GetBytes(key).CopyTo(bytes, 0);
            bytes[2] = id;
            // This is an unmanaged scratch buffer for StructureToPtr. The finally frees it even if
            // marshaling throws.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                // false, because the buffer is fresh and holds no old structure to free.
                Marshal.StructureToPtr(packet, ptr, false);
                Marshal.Copy(ptr, bytes, 3, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        /// <summary>
        /// Sends to every player, or to one when given.
        /// </summary>
        public static void Send(byte[] bytes, SNet_ChannelType channelType, SNet_Player player = null)
        {
            // Maps the channel type to a group, quality and channel. The group is used only for
            // the broadcast; the player overload targets that one player instead.
            SNet.GetSendSettings(ref channelType, out SNet_SendGroup group, out SNet_SendQuality quality, out int channel);
            if (player == null)
                SNet.Core.SendBytes(bytes, group, quality, channel);
            else
                SNet.Core.SendBytes(bytes, quality, channel, player);
        }
    }
}
