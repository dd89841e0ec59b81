using System;

using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Presentation.PatientManagement
{
  /// <summary>
  /// Factory for producing patient list presentation items.
  /// </summary>
  public sealed class PatientListPresentationItemFactory :
    IDataListPresentationItemFactory<IPatientListPresentationItem>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PatientListPresentationItemFactory" /> class.
    /// </summary>
    /// <param name="dispatcher">The dispatcher.</param>
    /// <param name="loggerService">The logger service.</param>
    public PatientListPresentationItemFactory(
      IUIDispatcherContext dispatcher,
      ILoggerService loggerService)
    {
      #region Argument checks

      // Only the dispatcher is checked; a null logger service is stored as given and passed on to
      // every item created.
      if (dispatcher == null)
      {
        throw new ArgumentNullException("dispatcher",
          string.Format("The dispatcher handed over to the newly created '{0}' instance must not be NULL.",
            typeof(PatientListPresentationItemFactory).FullName));
      }

      #endregion

      Dispatcher = dispatcher;
      LoggerService = loggerService;
    }

    /// <summary>
    /// Gets the dispatcher.
    /// </summary>
    /// <value>The dispatcher.</value>
    public IUIDispatcherContext Dispatcher
    {
      get;
    }

    /// <summary>
    /// Gets the logger service.
    /// </summary>
    /// <value>The logger service.</value>
    public ILoggerService LoggerService
    {
      get;
    }

    /// <summary>
    /// Creates presentation item for the data item at the specified index <paramref name="index" />.
    /// </summary>
    /// <param name="index">The index of the data item this factory should create a presentation item for.</param>
    /// <returns>
    /// Presentation item providing presentation relevant data on the data item at the specified index <paramref name="index" />.
    /// </returns>
    public IPatientListPresentationItem Create(int index)
    {
      // This overload creates an item that knows only its index and has no patient model yet.
      return new PatientListPresentationItem(Dispatcher, LoggerService, index);
    }

    /// <summary>
    /// Creates presentation item based on the original item <paramref name="source" /> provided.
    /// </summary>
    /// <param name="source">The item this factory should clone the new presentation item from.</param>
    /// <returns>
    /// Presentation item providing presentation relevant data based on the item <paramref name="source" /> provided.
    /// </returns>
    public IPatientListPresentationItem Create(object source)
    {
      // Anything that is not an IPatientListPresentationItem becomes null here and is handled by
      // the typed overload.
      return Create(source as IPatientListPresentationItem);
    }

    /// <summary>
    /// Creates presentation item based on the original item <paramref name="original" /> provided.
    /// </summary>
    /// <param name="original">The item this factory should clone the new presentation item from.</param>
    /// <returns>
    /// Presentation item providing presentation relevant data based on the item <paramref name="original" /> provided.
    /// </returns>
    public IPatientListPresentationItem Create(IPatientListPresentationItem original)
    {
      // A null original gives an empty item that holds no place in the list (index -1).
      return new PatientListPresentationItem(Dispatcher, LoggerService, original?.PatientModel, original?.Index ?? -1);
    }
  }
}
