namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Codes pack a group in the byte above the low 16 bits and a running number below it. For
    /// example, 0x00bb0002 is group 0xbb, number 2. The fields are static but not readonly, so any
    /// caller can reassign them.
    /// </summary>
    public static class AcqSrvErrorCodes
    {
        //!SiOdbAcqSrv errors
        public static int EC_ORDER_UPDATE_FAILED = 0x00aa0001;

        //! \brief CaptureDevice Error codes are 8-Bit in base address 0xBB 

        //! Error codes of exception type DeviceCommunicationError
        //! \brief Device Communication Error
        //! \brief The device is busy.
        //! \brief Dev State: Communication Error
        public static int EC_DEV_COMMUNICATION = 0x00bb0001;
        //! \brief Download Error
        //! \brief Dev State: Communication Error
        public static int EC_DEV_DOWNLOAD = 0x00bb0002;
        //! \brief Upload Error
        //! \brief Dev State: Communication Error
        public static int EC_DEV_UPLOAD = 0x00bb0003;
        //! \brief Already connected
        //! \brief SyngDataIF is already connected. Only one connection per process is allowed
        //! \brief Dev State: Communication Error 
        public static int EC_DEV_ALREADYCONNECTED = 0x00bb0004;

        //! Error codes of exception type SiDiDServerError
        //! \brief SidiD Server Error
        //! \brief Error in SidiD Server (Technical Error) Class Init, Dev_File comparisation etc.
        //! \brief Dev State: SidiD Server Error
        public static int EC_SIDSRV_INIT_FAILED = 0x00dd0001;
        /// <summary>
        /// These share group 0xdd with the init failure above and carry the same device state.
        /// </summary>
        public static int EC_SIDSRV_IMPORT_FAILED = 0x00dd0002;
        public static int EC_SIDSRV_ADD_DEVICE_FAILED = 0x00dd0003;

        //! Error codes of exception type DataProviderError
        //! \brief Data Provider Error
        //! \brief Device Service Error, File Download-> DiDServer down when do file download
        //! \brief Dev State: Data Provider Error
        public static int EC_DP_INIT_FAILED = 0x00ee0001;
        /// <summary>
        /// These share group 0xee with the init failure above and carry the same device state.
        /// </summary>
        public static int EC_DP_DOWNLOAD_FAILED = 0x00ee0002;
        public static int EC_DP_COMMUNICATION = 0x00ee0003;
        public static int EC_DP_ERROR_RESPONSE = 0x00ee0004;

        //! Error codes of exception type AcquisitionServerError
        //! \brief General Acquisition Server Error
        //! \brief Dev State: Acquisition Server Error
        //! Aquisition Error
        public static int EC_ACQ_INIT_FAILED = 0x00ff0001;
        //! \brief Acquisition Serve Error Codes
        //! \brief Invalid action for DC
        public static int EC_ACQ_INVALID_DC_FOR_OPERATION = 0x00ff0002;
        //! \brief Not enough memory
        public static int EC_ACQ_NOT_ENOUGH_MEMORY = 0x00ff0003;
        //! \brief Exposure not possible.
        public static int EC_ACQ_EXPOSURE_TERMINATED = 0x00ff0004;

        // Generic error for the complete ErrorCode memory region reserved for SidiDAcquisitionServer  
        public static int EC_GENERAL_ERROR = 0x00ffffff;
    }
}
