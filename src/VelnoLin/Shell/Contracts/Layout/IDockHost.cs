/*
 * Host holding a collection of dock models, with a settable current item and a lock flag.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    public interface IDockHost
    {
        ICollection<IDockModel> Items { get; }

        IDockModel CurrentItem { get; set; }

        bool IsLocked { get; set; }

        void HideDockAbleView();
    }
}
