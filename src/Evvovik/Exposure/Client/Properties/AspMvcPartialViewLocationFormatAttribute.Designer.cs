using System;

namespace Evvovik.Exposure.Client.Properties
{
    /// <summary>
    /// ASP.NET MVC attribute. Allows passing location format for partial views when they are called without path.
    /// </summary>
    /// <example><code>
    /// [assembly: AspMvcPartialViewLocationFormat("~/Views/{1}/{0}.ascx")]
    /// [assembly: AspMvcPartialViewLocationFormat("~/Views/Common/{0}.ascx")]
    /// <br/>
    /// public class HomeController
    /// {
    ///     public ActionResult Foo()
    ///     {
    ///         return PartialView("MyPartial"); // Resolves to the path "~/Views/Home/MyPartial.aspx"
    ///     }
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcPartialViewLocationFormatAttribute : System.Attribute
    {
        public AspMvcPartialViewLocationFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }
}
