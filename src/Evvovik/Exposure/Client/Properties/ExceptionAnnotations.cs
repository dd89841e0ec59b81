using System;
using JetBrains.Annotations;

namespace Evvovik.Exposure.Client.Properties
{
    /// <summary>
    /// ASP.NET MVC attribute. Allows passing location format for view template when they are called without path.
    /// </summary>
    /// <example><code>
    /// [assembly: AspMvcViewLocationFormat("~/Views/{1}/{0}.aspx")]
    /// [assembly: AspMvcViewLocationFormat("~/Views/Common/{0}.aspx")]
    /// <br/>
    /// public class HomeController
    /// {
    ///     public ActionResult Foo()
    ///     {
    ///         return View("MyView"); // Resolves to the path "~/Views/Home/MyView.aspx"
    ///     }
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcViewLocationFormatAttribute : System.Attribute
    {
        /// <summary>
        /// The attribute may be repeated on an assembly, so several location formats can coexist,
        /// each kept in its own instance.
        /// </summary>
        public AspMvcViewLocationFormatAttribute(string format)
        {
            Format = format;
        }

        /// <summary>
        /// The private setter means the format comes only from the constructor argument. It is
        /// stored unchanged, with no check for null or empty.
        /// </summary>
        public string Format { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter or a method is MVC action. Use the optional anonymousProperty argument for specifying some other property that should be treated as an anonymous object (similar to RouteValues on Html.ActionLink).
    /// </summary>
    /// <example><code>
    /// <br/>
    /// // Marks an anonymous object property as MVC action
    /// [AspMvcAction("anonymouseProperty")]
    /// ActionResult Foo(object anonymousProperty = null)
    /// <br/>
    /// // Marks a parameter as MVC action
    /// ActionResult Bar([AspMvcAction]string someProperty = null)
    /// <br/>
    /// // Marks a method as MVC action
    /// [AspMvcAction]
    /// ActionResult Index(object anonymousProperty = null)
    /// <br/>
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcActionAttribute : System.Attribute
    {
        /// <summary>
        /// With this constructor AnonymousProperty stays null, which is how the unnamed form
        /// differs from the named one.
        /// </summary>
        public AspMvcActionAttribute() { }

        public AspMvcActionAttribute(string anonymousProperty)
        {
            // Stored verbatim; nothing here checks that the name matches a real property.
            AnonymousProperty = anonymousProperty;
        }

        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC area. Use this attribute for custom wrappers similar to Html.ActionLink(..., string areaName). 
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcAreaAttribute : PathReferenceAttribute
    {
        /// <summary>
        /// Same two-constructor shape as the action attribute: AnonymousProperty is null here and
        /// set only by the string overload.
        /// </summary>
        public AspMvcAreaAttribute() { }

        public AspMvcAreaAttribute(string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC controller. Use this attribute for custom wrappers similar to Html.ActionLink(..., string controllerName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcControllerAttribute : System.Attribute
    {
        /// <summary>
        /// Parameterless use leaves AnonymousProperty null; the string overload is the only way to
        /// set it.
        /// </summary>
        public AspMvcControllerAttribute() { }

        public AspMvcControllerAttribute(string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC Master. Use this attribute for custom wrappers similar to Controller.View(string viewName, string masterName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcMasterAttribute : System.Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC model type. Use this attribute for custom wrappers similar to Controller.View(string viewName, object model).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcModelTypeAttribute : System.Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC partial view. Use this attribute for custom wrappers similar to Html.RenderPartial(string partialViewName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Allows disabling all inspections for MVC views within a class or a method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcSupressViewErrorAttribute : System.Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC display template. Use this attribute for custom wrappers similar to Html.DisplayForModel(string templateName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcDisplayTemplateAttribute : System.Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC editor template. Use this attribute for custom wrappers similar to Html.EditorForModel(string templateName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcEditorTemplateAttribute : System.Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC template. Use this attribute for custom wrappers similar to Html.RenderPartial(string templateName).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcTemplateAttribute : System.Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC view. Use this attribute for custom wrappers similar to Controller.View(String).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute { }

    /// <summary>
    /// ASP.NET MVC attribute. When applied to a parameter of an attribute, indicates that this parameter is an MVC action name.
    /// </summary>
    /// <example><code>
    /// [ActionName("Foo")]
    /// public ActionResult Login(string returnUrl) {
    ///   ViewBag.ReturnUrl = Url.Action("Foo"); // OK
    ///   return RedirectToAction("Bar"); // Error: Cannot resolve action
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMvcActionSelectorAttribute : System.Attribute { }

    /// <summary>
    /// Razor attribute. Indicates that a parameter or a method is a Razor section. Use this attribute for custom wrappers similar to System.Web.WebPages.WebPageBase.RenderSection(String).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RazorSectionAttribute : System.Attribute { }

    /// <summary>
    /// Indicates how method invocation affects content of the collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class CollectionAccessAttribute : System.Attribute
    {
        /// <summary>
        /// There is no parameterless constructor, so every use has to name an access type.
        /// </summary>
        public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
        {
            CollectionAccessType = collectionAccessType;
        }

        public CollectionAccessType CollectionAccessType { get; private set; }
    }

    /// <summary>
    /// Marks a method as an assertion method. Its condition parameters are marked by [<see cref="AssertionConditionAttribute"/>].
    /// </summary>
    [AttributeUsage(AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AssertionMethodAttribute : System.Attribute { }

    /// <summary>
    /// Indicates the condition parameter of the assertion method. The method itself should be marked by [<see cref="AssertionMethodAttribute"/>] attribute. The mandatory argument of the attribute is the assertion type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AssertionConditionAttribute : System.Attribute
    {
        /// <summary>
        /// The condition type is required; this mark cannot be applied without one.
        /// </summary>
        public AssertionConditionAttribute(AssertionConditionType conditionType)
        {
            ConditionType = conditionType;
        }

        public AssertionConditionType ConditionType { get; private set; }
    }

    /// <summary>
    /// Indicates that the marked method unconditionally terminates control flow execution.
    /// For example, it could unconditionally throw exception
    /// </summary>
    [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    [AttributeUsage(AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class TerminatesProgramAttribute : System.Attribute { }

    /// <summary>
    /// Indicates that method is pure LINQ method, with postponed enumeration (like Enumerable.Select, .Where).
    /// This annotation allows inference of [InstantHandle] annotation for parameters of delegate type by analyzing LINQ method chains.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class LinqTunnelAttribute : System.Attribute { }

    /// <summary>
    /// Indicates that IEnumerable, passed as parameter, is not enumerated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class NoEnumerationAttribute : System.Attribute { }

    /// <summary>
    /// Indicates that parameter is regular expression pattern.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RegexPatternAttribute : System.Attribute { }

    /// <summary>
    /// XAML attribute. Indicates the type that has <c>ItemsSource</c> property and should be treated
    /// as <c>ItemsControl</c>-derived type, to enable inner items <c>DataContext</c> type resolve.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class XamlItemsControlAttribute : System.Attribute { }

    /// <summary>
    /// XAML attribute. Indicates the property of some <c>BindingBase</c>-derived type, that
    /// is used to provide item type of the bound collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class XamlItemBindingOfItemsControlAttribute : System.Attribute { }

    /// <example><code>
    /// [AspChildControlType("tagName", typeof(WebControl))]
    /// public class MyControl : Control
    /// {
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspChildControlTypeAttribute : System.Attribute
    {
        /// <summary>
        /// Both values are required and stored as given. Repeating the attribute lets one class
        /// declare several tag names, each paired with its own control type.
        /// </summary>
        public AspChildControlTypeAttribute(string tagName, System.Type controlType)
        {
            TagName = tagName;
            ControlType = controlType;
        }

        public string TagName { get; private set; }
        /// <summary>
        /// Held as a System.Type, so the compiler checks the control type, unlike the string-based
        /// names elsewhere in this file.
        /// </summary>
        public System.Type ControlType { get; private set; }
    }

    /// <summary>
    /// Marker with no members; only its presence matters. As with every attribute here, it reaches
    /// compiled metadata only where JETBRAINS_ANNOTATIONS is defined; otherwise the mark is
    /// dropped.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspDataFieldAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspDataFieldsAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.Property), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspMethodPropertyAttribute : System.Attribute { }

    /// <summary>
    /// Repeatable on a class, so each required attribute name takes its own application.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspRequiredAttributeAttribute : System.Attribute
    {
        public AspRequiredAttributeAttribute(string attribute)
        {
            // Stored as a plain string and not checked against anything.
            Attribute = attribute;
        }

        public string Attribute { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class AspTypePropertyAttribute : System.Attribute
    {
        /// <summary>
        /// Declared before its constructor but set only there, so it always matches the argument
        /// given.
        /// </summary>
        public bool CreateConstructorReferences { get; private set; }

        public AspTypePropertyAttribute(bool createConstructorReferences)
        {
            CreateConstructorReferences = createConstructorReferences;
        }
    }

    /// <summary>
    /// Assembly-level and repeatable: each injected field takes one application.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RazorInjectionAttribute : System.Attribute
    {
        public RazorInjectionAttribute(string type, string fieldName)
        {
            // The type is passed as a string rather than a System.Type, so the compiler does not
            // check that it names an existing type.
            Type = type;
            FieldName = fieldName;
        }

        public string Type { get; private set; }
        public string FieldName { get; private set; }
    }

    /// <summary>
    /// Razor attribute. Indicates that the marked method declares Razor helper. Use this attribute for custom wrappers similar to system.Web.WebPages.WebPageBase.RenderSection(String).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RazorHelperCommonAttribute : System.Attribute { }

    /// <summary>
    /// Marker without members; its presence on a property is the whole signal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RazorLayoutAttribute : System.Attribute { }

    /// <summary>
    /// Marker without members, applicable to methods only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RazorWriteLiteralMethodAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.Method), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RazorWriteMethodAttribute : System.Attribute { }

    /// <summary>
    /// Marker without members, applicable to parameters only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class RazorWriteMethodParameterAttribute : System.Attribute { }

    /// <summary>
    /// Special InspectCode value. Do not show 'Reorder type members' and 'Reorder ...' suggestions for this member.
    /// </summary>
    [AttributeUsage(AttributeTargets.All), System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class NoReorder : System.Attribute { }
}
