namespace Evvovik.Sidexis.Common.Resources.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TimePeriodResources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TimePeriodResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.TimePeriodResources", typeof(TimePeriodResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string DaysText {
            get {
                return ResourceManager.GetString("DaysText", resourceCulture);
            }
        }
        
        public static string InvalidDate {
            get {
                return ResourceManager.GetString("InvalidDate", resourceCulture);
            }
        }
        
        public static string MonthsText {
            get {
                return ResourceManager.GetString("MonthsText", resourceCulture);
            }
        }
        
        public static string SingleDayText {
            get {
                return ResourceManager.GetString("SingleDayText", resourceCulture);
            }
        }
        
        public static string SingleMonthText {
            get {
                return ResourceManager.GetString("SingleMonthText", resourceCulture);
            }
        }
        
        public static string SingleYearText {
            get {
                return ResourceManager.GetString("SingleYearText", resourceCulture);
            }
        }
        
        public static string TodayText {
            get {
                return ResourceManager.GetString("TodayText", resourceCulture);
            }
        }
        
        public static string YearsText {
            get {
                return ResourceManager.GetString("YearsText", resourceCulture);
            }
        }
    }
}
