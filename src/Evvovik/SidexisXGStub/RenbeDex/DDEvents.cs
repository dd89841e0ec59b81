namespace Evvovik.SidexisXGStub.RenbeDex
{
	/// <summary>
	/// Specifies message constants associated with <see cref="NetNG.NgConnectNGEvents"/> and <see cref="NetNG.NgDatabaseEvents"/>
	/// </summary>
	public static class DDEvents
	{
		/// <summary>
		/// Posted after the data of the current protocol event has been updated.<br />Event parameters:
		/// <list type=" table">
		/// <listheader>
		/// <description>WPARAM wParam</description>
		/// <description>LPARAM lParam</description>
		/// </listheader>
		/// <item>
		/// <description>None</description>
		/// <description>None</description>
		/// </item>
		/// </list>
		/// </summary>
		public const int NGEvent_DataComplete = 1130;
        
        /// <summary>
        /// Posted when the editor shall be started.<br />Event parameters:
        /// <list type=" table">
        /// <listheader>
        /// <description>WPARAM wParam</description>
        /// <description>LPARAM lParam</description>
        /// </listheader>
        /// <item>
        /// <description>None</description>
        /// <description>None</description>
        /// </item>
        /// </list>
        /// </summary>
		public const int NGEvent_StartEditor = 1131;

        /// <summary>
        /// Posted when the message box shall be closed.<br />Event parameters:
        /// <list type=" table">
        /// <listheader>
        /// <description>WPARAM wParam</description>
        /// <description>LPARAM lParam</description>
        /// </listheader>
        /// <item>
        /// <description>None</description>
        /// <description>None</description>
        /// </item>
        /// </list>
        /// </summary>
        public const int NGEvent_Cancel = 1132;
	}
}
