/*
 * Copies a struct to and from a packet byte array through one unmanaged buffer allocated in Setup.
 * By default the payload starts at offset 3, after two replicator key bytes and one packet index
 * byte. For an 8-byte struct the packet is 11 bytes long and the data occupies bytes 3 to 10.
 */
using System;
using System.Runtime.InteropServices;

namespace Fendavex.RundownExperiment.Utils.CustomSNet.Shared;

public class CustomSNet_Marshaller<T>: CustomSNet_Marshaller where T : struct
{
    public int SizeWithIDs;
    public int Size;
    public IntPtr m_intPtr;
        
    public override void Setup(int size) {
        CustomByteSizeLookup.RegisterTypeSize<T>(size);
        Size = size;
        SizeWithIDs = Size + 3; // Why 3? Because replicator keys and the byte index
        m_intPtr = Marshal.AllocHGlobal(SizeWithIDs);
        m_marshallingType = typeof(T);
    }

    public virtual void MarshalToBytes(T data, byte[] bytes, int offset = 3) {
        Marshal.StructureToPtr(data, m_intPtr, true);
        Marshal.Copy(m_intPtr, bytes, offset, Size);
    }

    public void MarshalToData(byte[] bytes, ref T data, int offset = 3)
    {
        Marshal.Copy(bytes, offset, m_intPtr, Size);
        data = (T) Marshal.PtrToStructure(m_intPtr, m_marshallingType);
    }
}

public abstract class CustomSNet_Marshaller
{
    protected Type m_marshallingType;

    public abstract void Setup(int size);
        
    public Type MarshalsType() => m_marshallingType;
}
