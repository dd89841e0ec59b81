using System;

namespace VelnoLin.Shell.Contracts.Help
{
    /// <summary>
    /// Help topic data; HelpFile is a delegate, so the path is resolved when the topic is opened.
    /// </summary>
    public class HelpItem
    {
        #region Properties (4)

        /// <summary>
        ///     Wird das Hilfethema aufgerufen, so wird die helpfile datei in der help Viewer anwendung gestartet
        /// </summary>
        public Func<string> HelpFile { get; set; }

        /// <summary>
        ///     Wird das Hilfethema aufgerufen, so werden die in diesem helpParameter gesetzten Parameter der helpfile datei bei
        ///     aufruf weitergereicht.
        /// </summary>
        public string ParameterFormat { get; set; }

        /// <summary>
        ///     Wird das Hilfethema aufgerufen, so wird der helpTitle genutzt, um innerhalb der bereits geöffneten help Viewer
        ///     anwendung zum diesen navigieren zu lassen.
        /// </summary>
        public string HelpTitle { get; set; }

        /// <summary>
        ///     Optionaler Uri, welcher an den WebViewer weitergegeben wird. Falls angegeben werden die lokalen Hilfedateien
        ///     durch diese Url ersetzt.
        /// </summary>
        public string OnlineHelpUrl { get; set; }

        #endregion Properties (4)
    }
}
