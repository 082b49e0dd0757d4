/*
 * Hands out marshallers for packet structs. TryGetMarshaler always builds a fresh marshaller sized
 * by Marshal.SizeOf<T> and reports success, without consulting the dictionary that Add fills. Add
 * throws if a marshaller for the same type has already been added.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fendavex.RundownExperiment.Utils.CustomSNet.Shared;

public static class CustomSNet_Marshal
{
    private static bool s_isSetup = false;
    
    private static Dictionary<Type, CustomSNet_Marshaller> s_marshallers = new();
    
    private static void Setup() {
        if (s_isSetup)
            return;
        
        s_isSetup = true;
    }
        
    public static void Add<M>(int size) where M : CustomSNet_Marshaller, new()
    {
        var marshaler = new M();
        marshaler.Setup(size);
        s_marshallers.Add(marshaler.MarshalsType(), marshaler);
    }

    public static bool TryGetMarshaler<T>(out CustomSNet_Marshaller<T> marshaller) where T : struct
    {
        Setup();
        marshaller = new CustomSNet_Marshaller<T>();
        marshaller.Setup(Marshal.SizeOf<T>());
        return true;
    }
}
