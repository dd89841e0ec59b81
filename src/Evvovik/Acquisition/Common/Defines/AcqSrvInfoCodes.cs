namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Info codes use group 0x54 with numbers from 0x0402 up. IC_GENERAL_INFO shares the value
    /// 0x00ffffff with AcqSrvErrorCodes.EC_GENERAL_ERROR, so a bare int does not tell the two apart
    /// without knowing which table it came from.
    /// </summary>
    public static class AcqSrvInfoCodes
    {
        //! 
        //! \brief CaptureDevice Info codes (offset 0x54)
        //! 

        //!
        //! just an information: e.g. no action when we should not disturb a process
        //!
        public static int IC_GENERAL_INFO = 0x00ffffff;

        //!
        //! acknowledge: hostbreak 
        //!
        public static int IC_USER_BREAK = 0x00540402;

        //!
        //! the device sends a break
        //!
        public static int IC_DEVICE_BREAK = 0x00540403;

        //!
        //! the device sends a new ceph image
        //!
        public static int IC_CEPH_IMAGE_RECEIVED = 0x00540404;

        //!
        //! the device sends break with renew after a break with renew from the acquisition service
        //!
        public static int IC_DEVICE_BREAK_RENEW = 0x00540405;

        //!
        //! device sends HostBreakAccepted 
        //!
        public static int IC_DEVICE_HOSTBREAK_ACCEPTED = 0x00540406;

        //!
        //! device sends HostBreakDenied
        //!
        public static int IC_DEVICE_HOSTBREAK_DENIED = 0x00540407;
    }
}
