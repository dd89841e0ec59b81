/*
 * Holds the order details shown for a media item: indicating doctor, order reason and the
 * patient's pregnancy flag, plus Has flags for the two strings. Refresh looks up the order through
 * the media's tree, fills the values from it or resets all five when no order is found, and then
 * raises change notifications for every property.
 */
using System;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Presentation.Diagnosis
{
    public class OrderInformationPanelViewModel : NotifyPropertyChangedBase
    {
        public string IndicatingDoctor { get; private set; }

        public bool HasIndicatingDoctor { get; private set; }

        public string Reason { get; private set; }

        public bool HasReason { get; private set; }
        
        public bool IsPregnant { get; private set; }

        public void Refresh(IMediaBaseModel media)
        {

            var orderModel = media.TryGetOrderFromTree();
            if (orderModel != null)
            {
                var reasonString = orderModel.Reason ?? string.Empty;
                // Pipe separators become line breaks; "| " is replaced first so the space after a
                // pipe is dropped, e.g. "A| B|C" becomes "A", "B" and "C" on separate lines.
                Reason = reasonString.Replace("| ", Environment.NewLine).Replace("|",Environment.NewLine);
                HasReason = !string.IsNullOrEmpty(Reason);
                IndicatingDoctor = orderModel.IndicatingDoctor != null ? orderModel.IndicatingDoctor.FullName : string.Empty;
                HasIndicatingDoctor = !string.IsNullOrEmpty(IndicatingDoctor);
                IsPregnant = orderModel.Patient.IsPatientPregnant;
            }
            else
            {
                Reason = string.Empty;
                HasReason = false;
                IndicatingDoctor = string.Empty;
                HasIndicatingDoctor = false;
                IsPregnant = false;
            }

            // The properties are private-set auto properties that raise nothing themselves, so
            // each one is announced here after both branches.
            RaisePropertyChanged(() => IndicatingDoctor);
            RaisePropertyChanged(() => HasIndicatingDoctor);
            RaisePropertyChanged(() => Reason);
            RaisePropertyChanged(() => HasReason);
            RaisePropertyChanged(() => IsPregnant);
        }
    }
}
