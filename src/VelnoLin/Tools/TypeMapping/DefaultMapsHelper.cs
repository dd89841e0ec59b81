/*
 * Registers GenericTypeMapper maps, each keyed by a type-name string and a version number, for
 * several framework value types and one project type. Simple types are described by their readable
 * properties through Prop. Where a value cannot be rebuilt that way, Ctor creates it from named
 * stored values, and Action writes those values back. The maps that need PresentationCore are
 * registered through a second class, so that if that assembly fails to load, the failure is caught
 * and the remaining maps are still registered.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Holds the maps that need no PresentationCore types and calls into the PresentationCore
    /// helper from inside a guarded block.
    /// </summary>
    class DefaultMapsHelper
    {
        public static void RegisterDefaultMaps()
        {       
            // Version 1 of Guid rebuilds the value from eleven stored fields, _a to _k, through
            // the Guid(int, short, short, byte×8) constructor. It defines only Ctor, with no Prop
            // or Action, so it reads values but declares nothing that writes them.
            GenericTypeMapper.DefineStaticMap<System.Guid>(1, nameof(System) + "." + nameof(Guid))
               .Ctor(m => new Guid(m.GetValue<int>("_a"), m.GetValue<short>("_b"), m.GetValue<short>("_c"), m.GetValue<byte>("_d"),
                                                        m.GetValue<byte>("_e"), m.GetValue<byte>("_f"), m.GetValue<byte>("_g"),
                                                        m.GetValue<byte>("_h"), m.GetValue<byte>("_i"), m.GetValue<byte>("_j"),
                                                        m.GetValue<byte>("_k")));

            // Version 2 stores the Guid as a single string in "D" format (hyphenated hex digits)
            // and reads it back with Guid.Parse. The Action passes the same type name and version
            // 2 as this map.
            GenericTypeMapper.DefineStaticMap<System.Guid>(2, nameof(System) + "." + nameof(Guid))
                .Ctor(m => Guid.Parse(m.GetValue<string>("value")))
                .Action((i, meta) => meta.SetValue("value", nameof(System) + "." + nameof(Guid), 2, i.ToString("D")));

            // Vector, Rect and Size are mapped only through their public double properties, with
            // no Ctor.
            GenericTypeMapper.DefineStaticMap<System.Windows.Vector>(1, "System.Windows.Vector")
                .Prop<double, double>(m => m.X)
                .Prop<double, double>(m => m.Y);

            GenericTypeMapper.DefineStaticMap<System.Windows.Rect>(1, "System.Windows.Rect")
                .Prop<double, double>(m => m.X)
                .Prop<double, double>(m => m.Y)
                .Prop<double, double>(m => m.Width)
                .Prop<double, double>(m => m.Height);

            GenericTypeMapper.DefineStaticMap<System.Windows.Size>(1, "System.Windows.Size")
                .Prop<double, double>(m => m.Width)
                .Prop<double, double>(m => m.Height);

            // The maps of the WPF media types (PresentationCore) stand in a class of their own: where that assembly
            // is missing (Mono), they cannot be registered, and the others still are.
            try
            {
                // The JIT resolves PresentationCore types when it compiles the called method, so a
                // load failure surfaces here as an exception rather than when DefaultMapsHelper
                // itself loads. The filter below swallows only the three listed load-related
                // exceptions; any other exception still propagates.
                PresentationCoreMapsHelper.RegisterDefaultMaps();
            }
            catch (Exception exception) when (exception is FileNotFoundException || exception is TypeLoadException || exception is BadImageFormatException)
            {
            }

            // Placed after the guarded block, so this map is registered whether or not
            // PresentationCore loaded.
            RegisterFenterixMapsV1();
        }

        private static void RegisterFenterixMapsV1()
        {
            // The Ctor reads the three values through property expressions and builds the range
            // with RangeWithDefault.Of; the same three properties are also declared with Prop.
            GenericTypeMapper.DefineStaticMap<RangeWithDefault<double>>(1, "VelnoLin.Tools.Types.RangeWithDefault<double>")
                .Ctor(meta => RangeWithDefault.Of<double>(meta.GetValue<double>(i => i.Minimum), meta.GetValue<double>(i => i.Maximum), meta.GetValue<double>(i => i.DefaultValue)))
                .Prop<double, double>(m => m.Minimum)
                .Prop<double, double>(m => m.Maximum)
                .Prop<double, double>(m => m.DefaultValue);
        }
    }

    /// <summary>
    /// Kept as a separate class so that its references to PresentationCore types are resolved only
    /// when its method is called.
    /// </summary>
    class PresentationCoreMapsHelper
    {
        public static void RegisterDefaultMaps()
        {
            GenericTypeMapper.DefineStaticMap<System.Windows.Media.Color>(1, "System.Windows.Media.Color")
                .Prop<byte, byte>(m => m.R)
                .Prop<byte, byte>(m => m.G)
                .Prop<byte, byte>(m => m.B)
                .Prop<byte, byte>(m => m.A);
            
            GenericTypeMapper.DefineStaticMap<System.Windows.Media.Media3D.Vector3D>(1, "System.Windows.Media.Media3D.Vector3D")
                .Prop<double, double>(m => m.X)
                .Prop<double, double>(m => m.Y)
                .Prop<double, double>(m => m.Z);

            GenericTypeMapper.DefineStaticMap<System.Windows.Media.Media3D.Point3D>(1, "System.Windows.Media.Media3D.Point3D")
                .Prop<double, double>(m => m.X)
                .Prop<double, double>(m => m.Y)
                .Prop<double, double>(m => m.Z);

            // Matrix3D exposes its fourth row as OffsetX, OffsetY, OffsetZ and M44, so these
            // sixteen properties cover every cell of the matrix.
            GenericTypeMapper.DefineStaticMap<System.Windows.Media.Media3D.Matrix3D>(1, "System.Windows.Media.Media3D.Matrix3D")
                .Prop<double, double>(m => m.M11)
                .Prop<double, double>(m => m.M12)
                .Prop<double, double>(m => m.M13)
                .Prop<double, double>(m => m.M14)
                .Prop<double, double>(m => m.M21)
                .Prop<double, double>(m => m.M22)
                .Prop<double, double>(m => m.M23)
                .Prop<double, double>(m => m.M24)
                .Prop<double, double>(m => m.M31)
                .Prop<double, double>(m => m.M32)
                .Prop<double, double>(m => m.M33)
                .Prop<double, double>(m => m.M34)
                .Prop<double, double>(m => m.OffsetX)
                .Prop<double, double>(m => m.OffsetY)
                .Prop<double, double>(m => m.OffsetZ)
                .Prop<double, double>(m => m.M44);

            GenericTypeMapper.DefineStaticMap<System.Windows.Media.Media3D.Rect3D>(1, "System.Windows.Media.Media3D.Rect3D")
                .Ctor(m =>
                {
                    // SizeX is read first because Rect3D.Empty stores negative-infinity sizes,
                    // which the Rect3D constructor rejects. Such data is therefore turned back
                    // into Empty instead of being passed to the constructor.
                    var sizeX = m.GetValue<double>("_sizeX");

                    if (double.IsNegativeInfinity(sizeX))
                        return Rect3D.Empty;

                    return new Rect3D
                           (
                               m.GetValue<double>("_x"), m.GetValue<double>("_y"), m.GetValue<double>("_z"),
                               sizeX, m.GetValue<double>("_sizeY"), m.GetValue<double>("_sizeZ")
                           );
                })
                .Action((i, meta) =>
                {
                    // Writes the six values under the same names the Ctor reads, with this map's
                    // type name and version 1. For Empty, SizeX is written as negative infinity,
                    // so reading the data back takes the Empty branch above.
                    meta.SetValue("_x", "System.Windows.Media.Media3D.Rect3D", 1, i.X);
                    meta.SetValue("_y", "System.Windows.Media.Media3D.Rect3D", 1, i.Y);
                    meta.SetValue("_z", "System.Windows.Media.Media3D.Rect3D", 1, i.Z);
                    meta.SetValue("_sizeX", "System.Windows.Media.Media3D.Rect3D", 1, i.SizeX);
                    meta.SetValue("_sizeY", "System.Windows.Media.Media3D.Rect3D", 1, i.SizeY);
                    meta.SetValue("_sizeZ", "System.Windows.Media.Media3D.Rect3D", 1, i.SizeZ);
                });
        }
    }
}
