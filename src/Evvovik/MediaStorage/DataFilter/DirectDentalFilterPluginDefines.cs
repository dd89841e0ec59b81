namespace Evvovik.MediaStorage.DataFilter
{
    /// <summary>
    /// this is just a type by type binding for the direct dental platform and the direct dental plugin
    /// 
    /// this communicates the filter handle  to the direct dental plugin, 
    /// so resore ,restoreheader and restore properties can be passed through 
    /// the stack and load methods with a specific contracted handle
    ///
    /// the methods only fetches this handle in proper types,
    ///  the dd platform passes this handle in its generic way through the media stack.
    ///
    /// - ist kept extremly simple 
    /// </summary>
    public static class DirectDentalFilterPluginDefines
    {
        public static string DirectDentalFilterHandleName = "DirectDentalFilterPlugin";
    }
}
