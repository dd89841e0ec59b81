/*
 * Creates one shared instance of each frame type and indexes them by persistence ID. Static field
 * initializers run in declaration order before the static constructor, so every instance exists
 * when the constructor reflects over the public static fields and adds each MFType-valued one to
 * the dictionary under its PersistenceID. TryGetByPersistenceID then turns a stored string back
 * into the same shared instance, the kind of instance MFTypeExtensions uses as lookup keys and
 * return values.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    public static class MFTypes
    {
        /// <summary>
        /// Although public and static, this field is skipped by the static constructor's scan,
        /// because a dictionary is not an MFType and the as cast yields null.
        /// </summary>
        public static readonly Dictionary<string, MFType> _nameToType = new Dictionary<string, MFType>();

        /// <summary>
        /// The base MFType instance; the static constructor indexes it like the typed instances
        /// below.
        /// </summary>
        public static readonly MFType Any = new MFType();
        public static readonly MFTypeRasterImage RasterImage = new MFTypeRasterImage();
        public static readonly MFTypePanorama Panorama = new MFTypePanorama();
        public static readonly MFTypePerspective3D Perspective3D = new MFTypePerspective3D();
        public static readonly MFTypePlanar Planar = new MFTypePlanar();
        public static readonly MFTypePlanarCeph PlanarCeph = new MFTypePlanarCeph();
        public static readonly MFTypePlanarCephFrontal PlanarCephFrontal = new MFTypePlanarCephFrontal();
        public static readonly MFTypePlanarCephFrontalAP PlanarCephFrontalAP = new MFTypePlanarCephFrontalAP();
        public static readonly MFTypePlanarCephFrontalPA PlanarCephFrontalPA = new MFTypePlanarCephFrontalPA();
        public static readonly MFTypePlanarCephLateral PlanarCephLateral = new MFTypePlanarCephLateral();
        public static readonly MFTypePlanarCephLateralFromLeft PlanarCephLateralFromLeft = new MFTypePlanarCephLateralFromLeft();
        public static readonly MFTypePlanarCephLateralFromRight PlanarCephLateralFromRight = new MFTypePlanarCephLateralFromRight();
        public static readonly MFTypePlanarSlice PlanarSlice = new MFTypePlanarSlice();
        public static readonly MFTypePlanarSliceAxial PlanarSliceAxial = new MFTypePlanarSliceAxial();
        public static readonly MFTypePlanarSliceAxialFromBelow PlanarSliceAxialFromBelow = new MFTypePlanarSliceAxialFromBelow();
        public static readonly MFTypePlanarSliceAxialFromAbove PlanarSliceAxialFromAbove = new MFTypePlanarSliceAxialFromAbove();
        public static readonly MFTypePlanarSliceCoronal PlanarSliceCoronal = new MFTypePlanarSliceCoronal();
        public static readonly MFTypePlanarSliceCoronalFromFront PlanarSliceCoronalFromFront = new MFTypePlanarSliceCoronalFromFront();
        public static readonly MFTypePlanarSliceCoronalFromBack PlanarSliceCoronalFromBack = new MFTypePlanarSliceCoronalFromBack();
        public static readonly MFTypePlanarSliceSagittal PlanarSliceSagittal = new MFTypePlanarSliceSagittal();
        public static readonly MFTypePlanarSliceSagittalFromLeft PlanarSliceSagittalFromLeft = new MFTypePlanarSliceSagittalFromLeft();
        public static readonly MFTypePlanarSliceSagittalFromRight PlanarSliceSagittalFromRight = new MFTypePlanarSliceSagittalFromRight();
        public static readonly MFTypePlanarSliceTsa PlanarSliceTSA = new MFTypePlanarSliceTsa();
        public static readonly MFTypePlanarSliceLsa PlanarSliceLSA = new MFTypePlanarSliceLsa();

        static MFTypes()
        {
            foreach (FieldInfo field in typeof(MFTypes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                MFType mfType = field.GetValue(null) as MFType;
                if (mfType != null)
                {
                    // Dictionary.Add throws on a duplicate or null key, so two fields whose
                    // instances share a PersistenceID would make type initialization of MFTypes
                    // fail.
                    _nameToType.Add(mfType.PersistenceID, mfType);
                }
            }
        }

        /// <summary>
        /// Returns the <see cref="MFType"/> class instance with the given ID from an internal dictionary.
        /// </summary>
        /// <param name="id">Class ID like "Image", "Slice" etc.</param>
        /// <param name="type">Class instance</param>
        /// <returns>true if the class instance was found and returned, false otherwise.</returns>
        public static bool TryGetByPersistenceID(string id, out MFType type)
        {
            // ContainsKey throws for a null id, as a Dictionary key may not be null; an unknown id
            // sets type to null and returns false.
            if (_nameToType.ContainsKey(id))
            {
                type = _nameToType[id];
                return true;
            }
            type = null;
            return false;
        }
    }
}
