namespace Evvovik.Acquisition.Web.Main.Areas.Service.Models.ViewModels.Reports
{
    /// <summary>
    /// Defines device type
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Device Type None
        /// </summary>
        NONE = 0,
        /// <summary>
        /// GALILEOS COMFORT Plus Type
        /// </summary>
        GALILEOS_COMFORT_PLUS = 5,
        /// <summary>
        /// GALILEOS COMFORT Type
        /// </summary>
        GALILEOS_COMFORT = 6,
        /// <summary>
        /// GALILEOS COMPACT Type
        /// </summary>
        GALILEOS_COMPACT = 7,
        /// <summary>
        /// ORTHOPHOS SL 2D Type
        /// </summary>
        ORTHOPHOS_SL_2D = (0x10 + 0),
        /// <summary>
        /// ORTHOPHOS SL 2DCeph Type
        /// </summary>
        ORTHOPHOS_SL_2D_CEPH = (0x10 + 1),
        /// <summary>
        /// ORTHOPHOS SL 3D Type
        /// </summary>
        ORTHOPHOS_SL_3D = (0x20 + 1),
        /// <summary>
        /// ORTHOPHOS SL 3DCeph Type
        /// </summary>
        ORTHOPHOS_SL_3D_CEPH = (0x20 + 2),
        /// <summary>
        /// ORTHOPHOS XG3 Type
        /// </summary>
        ORTHOPHOS_XG_3 = (0x30 + 1),
        /// <summary>
        /// ORTHOPHOS XG5 Type
        /// </summary>
        ORTHOPHOS_XG_5 = (0x40 + 1),
        /// <summary>
        /// ORTHOPHOS XG5Ceph Type
        /// </summary>
        ORTHOPHOS_XG_5_CEPH = (0x40 + 2),
        /// <summary>
        /// ORTHOPHOS XG 3D Type
        /// </summary>
        ORTHOPHOS_XG_3D = (0x50 + 1),
        /// <summary>
        /// ORTHOPHOS XG 3D Ceph Type
        /// </summary>
        ORTHOPHOS_XG_3D_CEPH = (0x50 + 2),
        /// <summary>
        /// ORTHOPHOS XG 3D READY Type
        /// </summary>
        ORTHOPHOS_XG_3D_READY = (0x60 + 1),
        /// <summary>
        /// ORTHOPHOS XG 3D READY CEPH Type
        /// </summary>
        ORTHOPHOS_XG_3D_READY_CEPH = (0x60 + 2),
        /// <summary>
        /// ORTHOPHOS XG 3D READY TSA Type
        /// </summary>
        ORTHOPHOS_XG_3D_READY_TSA = (0x60 + 3),
        /// <summary>
        /// ORTHOPHOS XG 3D UPGRADED Type
        /// </summary>
        ORTHOPHOS_XG_3D_UPGRADED = (0x70 + 1),
        /// <summary>
        /// Others Type
        /// </summary>
        OTHERS = (0x80 + 1),
        /// <summary>
        /// Others Ceph Type
        /// </summary>
        OTHERS_CEPH = (0x80 + 2),
        /// <summary>
        /// Others TSA Type
        /// </summary>
        OTHERS_TSA = (0x80 + 3)
    }
}
