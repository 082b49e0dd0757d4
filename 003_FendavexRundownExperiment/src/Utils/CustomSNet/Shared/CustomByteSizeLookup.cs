/*
 * Maps each marshalled byte size to the struct types of that size. RegisterTypeSize throws when
 * the declared size differs from Marshal.SizeOf for the type, so it also acts as a size check. A
 * type already listed under a size is not added again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Fendavex.RundownExperiment.Utils.CustomSNet.Shared;

public class CustomByteSizeLookup
{
    private static Dictionary<int, List<Type>> s_sizeToTypes = new();

    public static void RegisterTypeSize<T>(int size) where T : struct
    {
        var marshalledSize = Marshal.SizeOf<T>();
        
        if (marshalledSize != size)
            throw new Exception("ByteSizeLookup : RegisterTypeSize " + typeof(T) + " had size " + size + " when actual size is " + marshalledSize);
        
        List<Type> types;
        if (!s_sizeToTypes.TryGetValue(size, out types))
        {
            types = new List<Type>();
            s_sizeToTypes.Add(size, types);
        }

        if (types.Contains(typeof(T)))
            return;
        types.Add(typeof(T));
    }
}
