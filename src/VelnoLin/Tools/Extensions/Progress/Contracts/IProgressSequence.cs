using System;

namespace VelnoLin.Tools.Extensions.Progress.Contracts
{
    /// <summary>
    /// A publisher for progress associated with another logical thread.
    /// </summary>
    public interface IProgressSequence : IDisposable
    {
        /// <summary>
        /// The default theme maximum character length of the <see cref="Description"/>.
        /// </summary>
        int DescriptionMaxLength { get; }

        /// <summary>
        /// The default start value used from <see cref="PublishStart(string, float)"/>, <see cref="PublishStart(string, string, float)"/> and <see cref="PublishStart(string)"/>.
        /// </summary>
        float DefaultStartValue { get; }

        /// <summary>
        /// The default end value used from <see cref="PublishStart(string, float)"/>, <see cref="PublishStart(string, string, float)"/> and <see cref="PublishStart(string)"/>.
        /// </summary>
        float DefaultEndValue { get; }

        /// <summary>
        /// Unique id of this progress sequence.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The value associated with 0% progress.
        /// </summary>
        float StartValue { get; }

        /// <summary>
        /// The value associated with 100% progress.
        /// </summary>
        float EndValue { get; }

        /// <summary>
        /// The progress value passed through one of the <see cref="PublishProgress(float)"/>  overloads or <see cref="PublishEnd(float)"/> methods.
        /// </summary>
        float ProgressValue { get; }

        /// <summary>
        /// This property value is used by <see cref="PublishProgress(float)"/>, <see cref="PublishEnd()"/> and any <see cref="IDisposable.Dispose"/> overloads.
        /// <para></para>
        /// If this property is not assigned the value persist with the last assignment.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// This property value is used by <see cref="PublishProgress(float)"/>, <see cref="PublishEnd()"/> and any <see cref="IDisposable.Dispose"/> overloads.
        /// <para></para>
        /// If this property is not assigned the value persist with the last assignment.
        /// </summary>
        string LongDescription { get; set; }

        /// <summary>
        /// The state of the progress sequence.
        /// </summary>
        ProgressSequenceState State { get; }

        /// <summary>
        /// Publish that this <see cref="IProgressSequence"/> instance has started. Doing this will assign this <see cref="IProgressSequence"/> instance to its parent <see cref="IProgressSequenceOwner"/> for progress communication.
        /// </summary>
        /// <param name="description">The updated value for the <see cref="Description"/> property.</param>
        void PublishStart(string description);

        /// <summary>
        /// Publish that this <see cref="IProgressSequence"/> instance has started. Doing this will assign this <see cref="IProgressSequence"/> instance to its parent <see cref="IProgressSequenceOwner"/> for progress communication.
        /// </summary>
        /// <param name="description">The updated value for the <see cref="Description"/> property.</param>
        /// <param name="progressValue">If assigned this value must be >= <see cref="StartValue"/> and <= <see cref="EndValue"/>.</param>
        void PublishStart(string description, float progressValue);

        /// <summary>
        /// Publish that this <see cref="IProgressSequence"/> instance has started. Doing this will assign this <see cref="IProgressSequence"/> instance to its parent <see cref="IProgressSequenceOwner"/> for progress communication.
        /// </summary>
        /// <param name="description">The updated value for the <see cref="Description"/> property.</param>
        /// <param name="longDescription">If assigned this value will take effect for the <see cref="LongDescription"/> property.</param>
        /// <param name="progressValue">If assigned this value must be >= <see cref="StartValue"/> and <see cref="EndValue"/>.</param>
        void PublishStart(string description, string longDescription, float progressValue);

        /// <summary>
        /// Publish that this <see cref="IProgressSequence"/> instance has started. Doing this will assign this <see cref="IProgressSequence"/> instance to its parent <see cref="IProgressSequenceOwner"/> for progress communication.
        /// </summary>
        /// <remarks>
        /// This will override the <see cref="StartValue"/> and <see cref="EndValue"/> for this progress sequence instance.
        /// </remarks>
        /// <param name="description">The updated value for the <see cref="Description"/> property.</param>
        /// <param name="progressValue">The associated value that is assigned to <see cref="StartValue"/>.</param>
        /// <param name="startValue">Overrides <see cref="StartValue"/>. If assigned this value must be >= <see cref="float.MinValue"/> and < <paramref name="endValue"/>.</param>
        /// <param name="endValue">Overrides <see cref="EndValue"/>. If assigned this value must be > <paramref name="startValue"/> and <= <see cref="float.MaxValue"/>.</param>
        void PublishStart(string description, float progressValue, float startValue, float endValue);

        /// <summary>
        /// Publish that this <see cref="IProgressSequence"/> instance has started. Doing this will assign this <see cref="IProgressSequence"/> instance to its parent <see cref="IProgressSequenceOwner"/> for progress communication.
        /// </summary>
        /// <remarks>
        /// This will override the <see cref="StartValue"/> and <see cref="EndValue"/> for this progress sequence instance.
        /// </remarks>
        /// <param name="description">The updated value for the <see cref="Description"/> property.</param>
        /// <param name="longDescription">If assigned this value will take effect for the <see cref="LongDescription"/> property.</param>
        /// <param name="progressValue">The associated value that is assigned to <see cref="StartValue"/>.</param>
        /// <param name="startValue">Overrides <see cref="StartValue"/>. If assigned this value must be >= <see cref="float.MinValue"/> and < <paramref name="endValue"/>.</param>
        /// <param name="endValue">Overrides <see cref="EndValue"/>. If assigned this value must be > <paramref name="startValue"/> and <= <see cref="float.MaxValue"/>.</param>
        void PublishStart(string description, string longDescription, float progressValue, float startValue, float endValue);

        /// <summary>
        /// Publish the progress reported by the associated logical thread.
        /// </summary>
        /// <param name="progressValue">This value must be >= <see cref="StartValue"/> and <= <see cref="EndValue"/>.</param>
        void PublishProgress(float progressValue);

        /// <summary>
        /// Publish that this <see cref="IProgressSequence"/> instance is ending its progress and has reached the value <see cref="EndValue"/>. Doing this publish will remove this <see cref="IProgressSequence"/> instance from its parent <see cref="IProgressSequenceOwner"/> to stop further communication.
        /// </summary>
        /// <param name="progressValue">This value must be >= <see cref="StartValue"/> and <= <see cref="EndValue"/>.</param>
        void PublishEnd(float progressValue);

        /// <summary>
        /// Publish that this <see cref="IProgressSequence"/> instance is ending its progress and remove this <see cref="IProgressSequence"/> instance from its parent <see cref="IProgressSequenceOwner"/> to stop further communication.
        /// <para></para>
        /// <see cref="ProgressValue"/> is used for updating the parent <see cref="IProgressSequenceOwner"/>.
        /// </summary>
        void PublishEnd();
    }

    /// <summary>
    /// The manner in which calls to the associated <see cref="IProgressSequence"/> which have affected its <see cref="IProgressSequence.State"/> value.
    /// </summary>
    public enum ProgressSequenceState
    {
        /// <summary>
        /// The <see cref="IProgressSequence"/> has been created but has not been interacted with.
        /// </summary>
        Undefined,

        /// <summary>
        /// The <see cref="IProgressSequence"/> has been created and methods like <see cref="IProgressSequence.PublishStart(string)"/> has been called but not any methods like <see cref="IProgressSequence.PublishEnd()"/>.
        /// </summary>
        NotStarted,

        /// <summary>
        /// The <see cref="IProgressSequence"/> can potentially be assigned to its parent <see cref="IProgressSequenceOwner"/> for progress communication and an end is expected.
        /// </summary>
        Started,

        /// <summary>
        /// The <see cref="IProgressSequence"/> has been published to have ended.
        /// </summary>
        Ended
    }
}
