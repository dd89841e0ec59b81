/*
 * Supplies patient details to reports while hiding fields according to a HIPAA configuration. The
 * data is captured once at construction. Each property getter then checks the anonymized flag and
 * the matching Show setting on every read. When the configuration raises PropertyChanged, the
 * matching property change is re-raised so bound report views refresh. A shared anonymized
 * instance returns empty or null for every field.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media.Imaging;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
  public sealed class ReportPatientInfo : NotifyPropertyChangedBase, IReportPatientInfo
  {
    private readonly string _firstName;
    private readonly string _lastName;
    private readonly DateTime? _birthDate;
    private readonly string _displayId;
    private readonly BitmapImage _patientImage;
    private readonly IHipaaConfiguration _hipaaConfiguration;
    private readonly bool _isAnonymized;

    /// <summary>
    /// The shared anonymized instance has no patient and no configuration, and its flag makes every
    /// getter return empty or null.
    /// </summary>
    static ReportPatientInfo()
    {
      AnonymizedPatientInfo = new ReportPatientInfo(null, true, null);
    }

    public ReportPatientInfo(IPatientModel patient)
      : this(patient, false, null)
    {
    }

    public ReportPatientInfo(IPatientModel patient, IHipaaConfiguration hipaaConfiguration)
      : this(patient, false, hipaaConfiguration)
    {
    }

    /// <summary>
    /// A null patient yields empty strings, a null birth date and no image.
    /// </summary>
    public ReportPatientInfo(IPatientModel patient, bool isAnonymized, IHipaaConfiguration hipaaConfiguration)
    {
      _isAnonymized = isAnonymized;
      if (patient == null)
      {
        _firstName = string.Empty;
        _lastName = string.Empty;
        _birthDate = null;
        _displayId = string.Empty;
      }
      else
      {
        _firstName = patient.FirstName;
        _lastName = patient.LastName;
        _birthDate = patient.BirthDate;
        // The external ID wins when it is not null or empty. For example, an external ID of ""
        // with an internal card ID "A7" gives "A7". Without either, the result is an empty string.
        _displayId = patient.ExternalPatientId.IsNotNullOrEmpty() ? patient.ExternalPatientId : patient.GetValueOrDefault(p => p.InternalCardId, string.Empty);
        _patientImage = patient.HasPatientImage ? patient.PatientImage.ToBitmapImage() : null;
      }

      _hipaaConfiguration = hipaaConfiguration;
      // Only a configuration that notifies is subscribed to, and anonymized instances never
      // subscribe, because their values cannot change.
      if (_hipaaConfiguration is INotifyPropertyChanged && !_isAnonymized)
        ((INotifyPropertyChanged) _hipaaConfiguration).PropertyChanged += HandleHipaaConfigurationPropertyChanged;
    }

    /// <summary>
    /// This overload sets no display ID or image, so DisplayId returns null rather than empty when
    /// it is shown, and PatientImage returns null.
    /// </summary>
    public ReportPatientInfo(string firstName, string lastName, DateTime? birthDate, bool isAnonymized, IHipaaConfiguration hipaaConfiguration)
    {
      _isAnonymized = isAnonymized;
      _firstName = firstName;
      _lastName = lastName;
      _birthDate = birthDate;

      _hipaaConfiguration = hipaaConfiguration;
      if (_hipaaConfiguration is INotifyPropertyChanged && !_isAnonymized)
        ((INotifyPropertyChanged)_hipaaConfiguration).PropertyChanged += HandleHipaaConfigurationPropertyChanged;
    }

    public static ReportPatientInfo AnonymizedPatientInfo { get; private set; }

    /// <summary>
    /// Maps each configuration property name to the report property it controls. Other names, or
    /// null event args, are ignored.
    /// </summary>
    private void HandleHipaaConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e == null)
        return;

      switch (e.PropertyName)
      {
        case "ShowCardId":
          RaisePropertyChanged(() => DisplayId); 
          break;
        case "ShowFirstName":
          RaisePropertyChanged(() => FirstName);
          break;
        case "ShowLastName":
          RaisePropertyChanged(() => LastName);
          break;
        case "ShowBirthDate":
          RaisePropertyChanged(() => BirthDate);
          break;
        case "ShowPatientImage":
          RaisePropertyChanged(() => PatientImage);
          break;
      }
    }

    public string FirstName
    {
      get
      {
        // The second argument is the fallback when no configuration is set. Names default to
        // hidden, while birth date, ID and image default to shown. So with a null configuration,
        // FirstName is empty but DisplayId is returned.
        if (_isAnonymized || !_hipaaConfiguration.GetValueOrDefault(i => i.ShowFirstName, false))
          return string.Empty;

        return _firstName;
      }
    }

    public string LastName
    {
      get
      {
        if (_isAnonymized || !_hipaaConfiguration.GetValueOrDefault(i => i.ShowLastName, false))
          return string.Empty;

        return _lastName;
      }
    }

    public DateTime? BirthDate
    {
      get
      {
        // Hidden birth dates return null rather than a default date.
        if (_isAnonymized || !_hipaaConfiguration.GetValueOrDefault(i => i.ShowBirthDate, true))
          return null;

        return _birthDate;
      }
    }

    public string DisplayId
    {
      get
      {
        if (_isAnonymized || !_hipaaConfiguration.GetValueOrDefault(i => i.ShowCardId, true))
          return string.Empty;

        return _displayId;
      }
    }

    public BitmapImage PatientImage
    {
      get
      {
        if (_isAnonymized || !_hipaaConfiguration.GetValueOrDefault(i => i.ShowPatientImage, true))
          return null;

        return _patientImage;
      }
    }
  }
}
