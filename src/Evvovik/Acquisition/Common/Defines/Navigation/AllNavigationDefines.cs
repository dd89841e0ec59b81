/*
 * Four serializable enums name nodes under adjustment and calibration, acceptance check, constancy
 * check and software update prefixes. Each starts with Unknown, which takes the value 0 and is
 * therefore the default. The names suggest a tree through shared prefixes such as AdjustCalib,
 * AdjustCalib_Pan and AdjustCalib_PanSensorAdjust, but the enums hold no parent links, only
 * declaration order. All values are implicit, so inserting a member renumbers everything after it
 * in any form that stores the number.
 */
using System;

namespace Evvovik.Acquisition.Common.Defines.Navigation
{
    #region ADJUST_CALIB_NODE


    [Serializable()]
    public enum ADJUST_CALIB_NODE
    {
        Unknown,

        /// <summary>
        /// Five nodes come before the AdjustCalib root, so AdjustCalib is 6; the list runs to
        /// AdjustCalib_3DDose at 50, giving 51 members in all.
        /// </summary>
        AdjustCalib_PanNvRam_Ajat,
        AdjustCalib_PanFactory_Ajat,

        AdjustCalib_PanBlemish_Ajat,
        AdjustCalib_PanBlemish_Hamamatsu,

        AdjustCalib_3DBlemish_Hamamatsu,

        AdjustCalib,
        AdjustCalib_ResetBackup,
        AdjustCalib_ResetPan,
        AdjustCalib_ResetCeph,
        AdjustCalib_Reset3D,

        AdjustCalib_Backup,

        AdjustCalib_Pan,
        AdjustCalib_PanSensorAdjust,
        AdjustCalib_PanDiaphragmAdjust,
        AdjustCalib_PanSymmetryAdjust,
        AdjustCalib_PanSensorCalib_Ajat,
        AdjustCalib_PanSensorCalib_Hamamatsu,

        AdjustCalib_Ceph,
        AdjustCalib_CephPrimaryDiaphragmAdjust,
        AdjustCalib_CephFixedPointRotationAdjust,
        AdjustCalib_CephFixedPointRotationQuickAdjust,
        AdjustCalib_CephMainBeamDirectionAdjust,
        AdjustCalib_CephEarPlugAdjust,

        AdjustCalib_3D,
        AdjustCalib_3DSensorAdjust,
        AdjustCalib_3DDiaphragmAdjust,

        AdjustCalib_3DSensorCalib,
        AdjustCalib_3DDiaphragmCalib,
        AdjustCalib_3DDiaphragmCalib_5_5,
        AdjustCalib_3DDiaphragmCalib_8_8,
        AdjustCalib_3DDiaphragmCalib_11_10,

        AdjustCalib_3DGeometryCalib,

        AdjustCalib_3DGeometryCalib_Volume_5_5,
        AdjustCalib_3DGeometryCalib_Volume_5_5_MolarLeft,
        AdjustCalib_3DGeometryCalib_Volume_5_5_PreMolarLeft,
        AdjustCalib_3DGeometryCalib_Volume_5_5_Front,
        AdjustCalib_3DGeometryCalib_Volume_5_5_PreMolarRight,
        AdjustCalib_3DGeometryCalib_Volume_5_5_MolarRight,

        AdjustCalib_3DGeometryCalib_Volume_8_8,
        AdjustCalib_3DGeometryCalib_Volume_8_8_MolarLeft,
        AdjustCalib_3DGeometryCalib_Volume_8_8_PreMolarLeft,
        AdjustCalib_3DGeometryCalib_Volume_8_8_Front,
        AdjustCalib_3DGeometryCalib_Volume_8_8_PreMolarRight,
        AdjustCalib_3DGeometryCalib_Volume_8_8_MolarRight,

        /// <summary>
        /// The 11_10 volume has four position nodes, including Center, against five each for 5_5
        /// and 8_8, so code that walks positions per volume cannot assume a fixed count.
        /// </summary>
        AdjustCalib_3DGeometryCalib_Volume_11_10,
        AdjustCalib_3DGeometryCalib_Volume_11_10_MolarLeft,
        AdjustCalib_3DGeometryCalib_Volume_11_10_Front,
        AdjustCalib_3DGeometryCalib_Volume_11_10_MolarRight,
        AdjustCalib_3DGeometryCalib_Volume_11_10_Center,

        AdjustCalib_3DDose
    }
    #endregion

    #region ACCEPTANCE_CHECK_NODE


    [Serializable()]
    public enum ACCEPTANCE_CHECK_NODE
    {
        Unknown,

        Acceptance,
        Acceptance_2D,
        Acceptance_2DPan,
        Acceptance_2DCeph,
        /// <summary>
        /// Acceptance_3D_Din and Acceptance_3DDin differ only by an underscore and are separate
        /// values, 5 and 7; the same holds for the Norm pair, 8 and 10.
        /// </summary>
        Acceptance_3D_Din,
        Acceptance_3DDoseDin,
        Acceptance_3DDin,
        Acceptance_3D_Norm,
        Acceptance_3DDoseNorm,
        Acceptance_3DNorm
    }
    #endregion

    #region CONSTANCY_CHECK_NODE

    [Serializable()]
    public enum CONSTANCY_CHECK_NODE
    {
        Unknown,

        Constancy,
        Constancy_2D,
        Constancy_2DPan,
        Constancy_2DCeph,
        /// <summary>
        /// Constancy_3D_Din is 5; Constancy_3D_Norm at 12 and Constancy_3DNorm at 13 likewise
        /// differ only by an underscore.
        /// </summary>
        Constancy_3D_Din,
        Constancy_Monthly,
        Constancy_3DDinMonthly,
        Constancy_Yearly,
        Constancy_3DDiaphragmDinYearly,
        Constancy_3DDoseDinYearly,
        Constancy_3DDinYearly,
        Constancy_3D_Norm,
        Constancy_3DNorm
    }
    #endregion

    #region SOFTWARE_UPDATE_NODE

    [Serializable()]
    public enum SOFTWARE_UPDATE_NODE
    {
        Unknown,

        SoftwareUpdate,
        SoftwareUpdate_SelectSui,
        SoftwareUpdate_AutomaticUpdate,
        SoftwareUpdate_MainVersionUpdate,
        SoftwareUpdate_ModuleUpdate
    }
    #endregion
}
