using System;
using System.ComponentModel;

namespace Evvovik.Business.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Describes a bar that displays the progress of a lengthy operation to a user.
    /// </summary>
    public interface IProgressModel : INotifyPropertyChanged
    {
        // Properties (4) 

        /// <summary> 
        /// Gets or sets the brief description of what the program is working on.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets the unique identifier of this progress entry.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets or sets the full description of what the program is working on.
        /// </summary>
        string LongDescription { get; set; }

        /// <summary>
        /// Gets or sets a value specifying how far along the program is in working on something.
        /// </summary>
        float ProgressValue { get; set; }
    }
}
