/*
 * Sends and receives one fixed-size struct type as a custom packet on a wrapped replicator. Each
 * packet owns a buffer whose first three bytes hold the replicator key and the packet index,
 * written by RefreshBytes, and every send marshals the struct into the rest. All packets of the
 * same T share one static marshaller, created by the first Create call, which Setup relies on.
 * Incoming bytes arrive through ReplicatorWrapper.RevieveBytes, are checked for size and decoded,
 * and go to a callback only when the data's source player resolves.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using UnhollowerBaseLib;
using Newtonsoft.Json;
using SNetwork;

namespace Fendavex.RundownExperiment.Utils.CustomSNet.Shared;

public class CustomSNet_Packet<T> : CustomSNet_Packet where T : struct, ICustomPacket
{
    
    private T m_data = new();

    private byte[] m_internalBytes;
    private bool m_hasValidateAction;
    private static bool s_hasMarshaller;
    private static CustomSNet_Marshaller<T> s_marshaller;

    /// <summary>
    /// Runs from AddCustomPacket once the index is known; the buffer is then sized and its header
    /// written.
    /// </summary>
    public override void Setup(ReplicatorWrapper replicator, byte index)
    {
        base.Setup(replicator, index);

        SetInternalSize();
    }

    private Action<T> ValidateAction { get; set; }
    private Action<T> ReceiveAction { get; set; }

    public static CustomSNet_Packet<T> Create(Action<T> receiveAction, Action<T> validateAction = null) {
        if (!s_hasMarshaller)
        {
            ConsoleDebug.WriteLine("> No marshaller, creating");
            s_hasMarshaller = CustomSNet_Marshal.TryGetMarshaler(out s_marshaller);
            if (!s_hasMarshaller) // Impossible
            {
                ConsoleDebug.WriteLine("> Failed to create marshaler");
                return null;
            }
        }
        
        ConsoleDebug.WriteLine("> Creating packet...");
        return new CustomSNet_Packet<T>
        {
            ReceiveAction = receiveAction,
            ValidateAction = validateAction,
            m_hasValidateAction = validateAction != null,
        };
    }

    /// <summary>
    /// Request path: the master validates its own data locally without sending anything. A client
    /// sends only to the master, and does nothing while there is no master.
    /// </summary>
    public void Ask(T data, SNet_ChannelType channelType = SNet_ChannelType.GameOrderCritical)
    {
        if (SNet.IsMaster)
        {
            ValidateAction.Invoke(data);
            return;
        }

        if (!SNet.HasMaster) return;
        Send(data, channelType, SNet.Master);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Send(T data, SNet_ChannelType type)
    {
        // The struct goes into the shared unmanaged buffer and then behind the three header bytes,
        // leaving the key and index untouched.
        Marshal.StructureToPtr(data, s_marshaller.m_intPtr, true);
        Marshal.Copy(s_marshaller.m_intPtr, m_internalBytes, 3, s_marshaller.Size);

        // The group, quality and channel all come from the channel type; this overload sends to
        // that group.
        SNet.GetSendSettings(ref type, out SNet_SendGroup group, out SNet_SendQuality quality, out int channel);

        
        ConsoleDebug.WriteLine("> Sending data to EVERYONE, data: " + JsonConvert.SerializeObject(data));
        SNet.Core.SendBytes(m_internalBytes, group, quality, channel);
    }

    private static string ConvertByteArrayToString(byte[] bytes) {
        var builder = new StringBuilder();
        builder.Append('[');
        for (int i = 0; i < bytes.Length; i++) {
            if (i > 0)
                builder.Append(", ");

            builder.Append(bytes[i]);
        }
        builder.Append(']');
        return builder.ToString();
    }

    private void WriteDataToConsole() {
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Send(T data, SNet_ChannelType type, SNet_Player player) {
        // Sends to one player only; the group from the settings is discarded.
        s_marshaller.MarshalToBytes(data, m_internalBytes, 3);
        
        SNet.GetSendSettings(ref type, out _, out SNet_SendQuality quality, out int channel);
        
        
        ConsoleDebug.WriteLine("> Sending data to " + player.NickName + ", data: " + JsonConvert.SerializeObject(data));
        WriteDataToConsole();
        SNet.Core.SendBytes(m_internalBytes, quality, channel, player);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Send(T data, SNet_ChannelType type, SNet_SendQuality customQuality, SNet_Player player = null) {
        Marshal.StructureToPtr(data, s_marshaller.m_intPtr, true);
        Marshal.Copy(s_marshaller.m_intPtr, m_internalBytes, 3, s_marshaller.Size);

        SNet.GetSendSettings(ref type, out SNet_SendGroup group, out _, out int channel);

        // With no player the data goes to the channel's group, otherwise to that player; either
        // way the caller's quality replaces the channel's.
        if (player != null)
            SNet.Core.SendBytes(m_internalBytes, customQuality, channel, player);
        else
            SNet.Core.SendBytes(m_internalBytes, group, customQuality, channel);
    }

    /// <summary>
    /// Marshals the data behind the current header and passes the whole buffer to the game's
    /// capture system for the given pass.
    /// </summary>
    public void CaptureToBuffer(T data, eCapturePass captureDataType) {
        s_marshaller.MarshalToBytes(data, m_internalBytes, 3);
        
        SNet.Capture.CaptureToBuffer(m_internalBytes, captureDataType);
    }

    /// <summary>
    /// Called after Setup and whenever AddPacket moves this packet to a new index; stale header
    /// bytes would send the data to the wrong slot on receivers.
    /// </summary>
    public override void RefreshBytes() {
        Console.WriteLine("> Refresh packet index for " + typeof(T).Name);
        InjectIDPacketIndex(m_internalBytes, Replicator.KeyBytes);
    }

    /// <summary>
    /// bytes is the whole packet, header included, so a valid one is exactly SizeWithIDs long.
    /// </summary>
    public override void ReceiveBytes(byte[] bytes)
    {
        // Debug
        ConsoleDebug.WriteLine("> Received bytes (" + typeof(T).Name + "): " + ConvertByteArrayToString(bytes));
        
        // Check packet validity
        if (bytes.Length != s_marshaller.SizeWithIDs)
        {
            // Fetch sender
            SNet_Player player = null;
            if (SNet.Replication.TryGetLastSender(ref player, false))
                RundownExperimentCoreMain.LogWarning("WARNING : Faulty packet incoming from " + player.NickName 
                                                                                       + " " + typeof(T) +"! Expected size (" + s_marshaller.SizeWithIDs +
                                                                                       ", but got " + bytes.Length + ")");
            else RundownExperimentCoreMain.LogWarning("WARNING : Faulty packet incoming from " + SNet.Replication.LastSenderID + " " + typeof(T) + "!");

            return;
        }

        // Deserialize data
        s_marshaller.MarshalToData(bytes, ref m_data);

        // Get source
        if (m_data.GetSource().TryGet(out _))
        {
            // Get callback source
            ConsoleDebug.WriteLine("Successfully got agent");
            
            // Callback
            Console.WriteLine("> (" + typeof(T).Name + ") Data received: " + JsonConvert.SerializeObject(m_data));
            // When a validate action exists, the master validates instead of receiving; clients,
            // and packets without one, go straight to ReceiveAction.
            if (m_hasValidateAction && SNet.IsMaster)
                ValidateAction.Invoke(m_data);
            else ReceiveAction.Invoke(m_data);
        }
        else
        {
            ConsoleDebug.WriteLine("> Failed to extract agent from data (keyPlusOne: " + m_data.GetSource().pRep.keyPlusOne + ")");
        }
    }

    /// <summary>
    /// Relies on s_marshaller, which Create builds before any instance exists.
    /// </summary>
    private void SetInternalSize() {
        m_internalBytes = new byte[s_marshaller.SizeWithIDs];
        RefreshBytes();
    }
}

public abstract class CustomSNet_Packet
{
    public ReplicatorWrapper Replicator { get; set; }
    public byte Index { get; set; }

    public virtual void Setup(ReplicatorWrapper replicator, byte index)
    {
        Replicator = replicator;
        Index = index;
    }

    public virtual void ReceiveBytes(byte[] bytes)
    {
    }

    /// <summary>
    /// Header layout: bytes 0 and 1 are the replicator's KeyBytes, and byte 2 is the packet's index
    /// within the wrapper.
    /// </summary>
    protected void InjectIDPacketIndex(byte[] bytes, byte[] m_keyBytes)
    {
        bytes[0] = m_keyBytes[0];
        bytes[1] = m_keyBytes[1];
        bytes[2] = Index;
    }
    
    public virtual void RefreshBytes()
    {
    }

    /// <summary>
    /// Same as the instance form, but for the packet passed in.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected static void InjectIDPacketIndex(CustomSNet_Packet packet, byte[] bytes, byte[] m_keyBytes)
    {
        bytes[0] = m_keyBytes[0];
        bytes[1] = m_keyBytes[1];
        bytes[2] = packet.Index;
    }
}
