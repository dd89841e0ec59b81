using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Metadata;

namespace Resources
{
  internal partial class EmbeddedResourceLoader
  {
    /// <summary>
    /// Starts empty, so OnResourceResolve matches nothing until USWc2PUKlC fills it.
    /// </summary>
    private static object resourceNames = (object) new string[0];
    private static object resourceAssembly = (object) null;
    /// <summary>
    /// Both resolve paths check this and load lazily before reading resourceNames or
    /// resourceAssembly.
    /// </summary>
    private static bool resourcesLoaded = false;
    private static bool isInitialized = false;

    internal static string[] GetAllResourceNames(object assembly)
    {
      // Any assembly other than the one owning the token's type gets its own manifest names,
      // unmerged.
      if ((Assembly) assembly != MetadataHelper.GetTypeFromHandle(MetadataHelper.GetTypeHandle(33554566)).Assembly)
        return ((Assembly) assembly).GetManifestResourceNames();
      // Loading must happen first, or resourceAssembly is still null when the merge below reads
      // it.
      if (!EmbeddedResourceLoader.resourcesLoaded)
        EmbeddedResourceLoader.USWc2PUKlC();
      // Own names come first, then resourceAssembly's; duplicates are kept, so 2 names plus 3
      // names gives 5.
      List<string> stringList = new List<string>();
      stringList.AddRange((IEnumerable<string>) ((Assembly) assembly).GetManifestResourceNames());
      stringList.AddRange((IEnumerable<string>) ((Assembly) EmbeddedResourceLoader.resourceAssembly).GetManifestResourceNames());
      return stringList.ToArray();
    }

    /// <summary>
    /// A requested name found in resourceNames is served by resourceAssembly; returning null lets
    /// the runtime report the resource as missing.
    /// </summary>
    private static Assembly OnResourceResolve(object sender, object args)
    {
      if (!EmbeddedResourceLoader.resourcesLoaded)
        EmbeddedResourceLoader.USWc2PUKlC();
      string str = ((ResolveEventArgs) args).Name;
      for (int index = 0; index < ((Array) EmbeddedResourceLoader.resourceNames).Length; ++index)
      {
        // Uses the string == operator, so the match is ordinal and case-sensitive.
        if ((string) ((object[]) EmbeddedResourceLoader.resourceNames)[index] == str)
          return (Assembly) EmbeddedResourceLoader.resourceAssembly;
      }
      return (Assembly) null;
    }

    /// <summary>
    /// Each construction adds one more ResourceResolve subscription, so construction should go
    /// through EnsureInitialized.
    /// </summary>
    public EmbeddedResourceLoader()
    {
      AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(EmbeddedResourceLoader.OnResourceResolve);
      Startup.Bootstrapper.Initialize();
    }

    internal static void EnsureInitialized()
    {
      if (EmbeddedResourceLoader.isInitialized)
        return;
      // The flag is set before construction, so a re-entrant call made during construction returns
      // early.
      EmbeddedResourceLoader.isInitialized = true;
      new EmbeddedResourceLoader();
    }

    internal static Type GetTypeFromHandle(
      RuntimeTypeHandle handle)
    {
      return Type.GetTypeFromHandle(handle);
    }

    internal static object GetResourceStream(
      object assembly,
      object name)
    {
      return ((Assembly) assembly).GetManifestResourceStream((string) name);
    }

    internal static object GetUnderlyingStream(object reader)
    {
      return (object) ((ig2VLpJ25LLn0ChEBO.ViewHost.WNLWKK6dxS7gayldCk) reader).BZAwAv1MUC();
    }

    internal static void SetStreamPosition(object stream, long position)
    {
      ((Stream) stream).Position = position;
    }

    internal static long GetStreamLength(object stream)
    {
      return ((Stream) stream).Length;
    }

    internal static object ReadBlock(
      object reader,
      int count)
    {
      return (object) ((ig2VLpJ25LLn0ChEBO.ViewHost.WNLWKK6dxS7gayldCk) reader).htZw5FORF7(count);
    }

    /// <summary>
    /// MethodBase.Invoke wraps any exception thrown by Load, such as a bad image, in
    /// TargetInvocationException.
    /// </summary>
    internal static object LoadAssemblyFromBytes(object assemblyBytes)
    {
      return EmbeddedResourceLoader.MemoryHelper.InvokeAssemblyLoad(assemblyBytes);
    }

    internal static void CopyStream(object source, object destination)
    {
      ((Stream) source).CopyTo((Stream) destination);
    }

    internal static void DisposeObject(object disposable)
    {
      ((IDisposable) disposable).Dispose();
    }

    internal static object ToByteArray(object stream)
    {
      return (object) ((MemoryStream) stream).ToArray();
    }

    internal static void CloseStream(object stream)
    {
      ((Stream) stream).Dispose();
    }

    internal static object ReadStreamBytes(object data, uint size)
    {
      return EmbeddedResourceLoader.MemoryHelper.ReadBytes(data, size);
    }

    internal static object GetResourceNames(object assembly)
    {
      return (object) ((Assembly) assembly).GetManifestResourceNames();
    }

    internal static bool AlwaysTrue()
    {
      return null == null;
    }

    internal static object GetNull()
    {
      return (object) null;
    }

    internal enum AccessFlags
    {
      ReadWrite = 3,
    }

    internal partial class MemoryHelper
    {
      /// <summary>
      /// On little-endian hosts four bytes are always read whatever size says, so data needs four
      /// readable bytes. Otherwise sizes 1 to 4 read little-endian, so bytes 01 02 with size 2 give
      /// 0x0201; any other size gives 0.
      /// </summary>
      private static unsafe uint ReadUInt32(void* data, uint size)
      {
        uint num1 = 0;
        if (BitConverter.IsLittleEndian)
        {
          num1 = *(uint*) data;
        }
        else
        {
          byte* numPtr = (byte*) data;
          switch (size)
          {
            case 1:
              num1 = (uint) *numPtr;
              break;
            case 2:
              num1 = (uint) ((int) *numPtr | (int) numPtr[1] << 8);
              break;
            case 3:
              num1 = (uint) ((int) *numPtr | (int) numPtr[1] << 8 | (int) numPtr[2] << 16);
              break;
            case 4:
              num1 = (uint) ((int) *numPtr | (int) numPtr[1] << 8 | (int) numPtr[2] << 16 | (int) numPtr[3] << 24);
              break;
          }
        }
        return num1;
      }

      /// <summary>
      /// Stops at the first mismatch; a count of 0 returns true.
      /// </summary>
      private static unsafe bool BytesEqual(void* left, void* right, uint count)
      {
        bool flag = true;
        for (uint index = 0; flag && index < count; ++index)
          flag = ((byte*) left)[index] == ((byte*) right)[index];
        return flag;
      }

      private static unsafe void FillBytes(void* destination, byte value, uint count)
      {
        for (uint index = 0; index < count; ++index)
          ((byte*) destination)[index] = value;
      }

      private static unsafe void CopyBytes(void* destination, void* source, uint count)
      {
        for (uint index = 0; index < count; ++index)
          ((byte*) destination)[index] = ((byte*) source)[index];
      }

      /// <summary>
      /// The little-endian path copies whole 4-byte words. Counts below 5 write exactly 4 bytes,
      /// and larger counts round up, so a count of 6 writes 8 bytes. Both buffers must cover that
      /// rounded length.
      /// </summary>
      private static unsafe void CopyBlock(byte* destination, byte* source, uint count)
      {
        if (BitConverter.IsLittleEndian)
        {
          if (count < 5U)
          {
            *(int*) destination = (int) *(uint*) source;
          }
          else
          {
            byte* numPtr = destination + (int) count;
            while (destination < numPtr)
            {
              *(int*) destination = (int) *(uint*) source;
              destination += 4;
              source += 4;
            }
          }
        }
        else
        {
          // Byte-wise copy either way; this branch applies only when more than 8 bytes are copied
          // and the source range ends below the destination.
          if (count > 8U && source + (int) count < destination)
          {
            EmbeddedResourceLoader.MemoryHelper.CopyBytes((void*) destination, (void*) source, count);
            return;
          }
          byte* numPtr = destination + (int) count;
          while (destination < numPtr)
          {
            *destination = *source;
            ++destination;
            ++source;
          }
        }
      }

      public static uint GetSize(object data, uint size)
      {
        return EmbeddedResourceLoader.MemoryHelper.GetLength(data, size, EmbeddedResourceLoader.AccessFlags.ReadWrite);
      }

      internal static object InvokeAssemblyLoad(object assemblyBytes)
      {
        // The name is trimmed before lookup, so the literal's trailing space never reaches
        // GetMethod; a null target means a static method is invoked.
        return EmbeddedResourceLoader.MemoryHelper.InvokeMethod((object) EmbeddedResourceLoader.GetTypeFromHandle(MetadataHelper.GetTypeHandle(16777365)).GetMethod((string) EmbeddedResourceLoader.MemoryHelper.TrimString((object) "Load "), new Type[1]
        {
          typeof (byte[])
        }), (object) null, (object) new object[1]{ assemblyBytes });
      }

      /// <summary>
      /// A length of 0 yields null rather than an empty array, so callers must handle null.
      /// </summary>
      public static byte[] ReadBytes(object data, uint size)
      {
        uint num1 = EmbeddedResourceLoader.MemoryHelper.ReadLength(data, size);
        byte[] numArray = (byte[]) null;
        if ((int) num1 != 0)
        {
          numArray = new byte[(long) num1];
          EmbeddedResourceLoader.MemoryHelper.GetLengthWithMode(data, size, (object) numArray);
        }
        return numArray;
      }

      private static uint GetLength(
        object data,
        uint size,
        EmbeddedResourceLoader.AccessFlags flags)
      {
        return EmbeddedResourceLoader.MemoryHelper.mQrcnd6wxU(data, size, flags);
      }

      internal static object TrimString(object text)
      {
        return (object) ((string) text).Trim();
      }

      internal static object InvokeMethod(
        object method,
        object target,
        object arguments)
      {
        return ((MethodBase) method).Invoke(target, (object[]) arguments);
      }

      internal static uint ReadLength(object data, uint size)
      {
        return EmbeddedResourceLoader.MemoryHelper.GetSize(data, size);
      }

      internal static uint GetLengthWithMode(
        object data,
        uint size,
        object buffer)
      {
        return EmbeddedResourceLoader.MemoryHelper.LIxcL7UXMc(data, size, buffer);
      }
    }
  }
}
