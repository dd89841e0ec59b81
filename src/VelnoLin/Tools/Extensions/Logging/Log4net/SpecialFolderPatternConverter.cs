/*
 * A log4net pattern converter that writes the path of the Environment.SpecialFolder named by its
 * Option, matched case-insensitively.
 */
using log4net.Util;
using System;
using System.IO;

namespace VelnoLin.Tools.Extensions.Logging.Log4net
{
    public class SpecialFolderPatternConverter : PatternConverter
    {
        protected override void Convert(TextWriter writer, object state)
        {
            // An Option that names no SpecialFolder, or is null, makes Enum.Parse throw.
            Environment.SpecialFolder folder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), Option, true);
            writer.Write(Environment.GetFolderPath(folder));
        }
    }
}
