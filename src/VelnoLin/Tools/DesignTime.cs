using System;
using System.ComponentModel;
using System.Windows;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Tells whether the code runs inside a visual designer rather than in the program.
    /// </summary>
    public static class DesignTime
    {
        private static readonly Lazy<bool> _isInDesignMode = new Lazy<bool>(() => DesignerProperties.GetIsInDesignMode(new DependencyObject()));

        public static bool IsInDesignMode => _isInDesignMode.Value;
    }
}
