/*
 * Turns import info records into domain models for patients, orders, findings, doctors and media
 * descriptors. Patients, doctors and descriptors are looked up first and created only when the
 * lookup finds nothing; orders are always created new, and findings come from a factory with no
 * lookup. Orders and findings resolve their doctors through GetOrCreateDoctor, so importing them
 * can add user records along the way. All state lives in the injected managers; the class itself
 * holds only those references.
 */
using System;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Business.Import
{
    public class ModelImportFactories : IModelImportFactories
    {
        private readonly IPatientManager _patientManager;
        private readonly IOrderManager _orderManager;
        private readonly IUserManager _userManager;
        /// <summary>
        /// Invoked once for each CreateFindingModel call to obtain the model that is then filled
        /// from the import info.
        /// </summary>
        private readonly Func<IFindingModel> _findingFactory;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        public ModelImportFactories(
            IPatientManager patientManager,
            IUserManager userManager,
            Func<IFindingModel> findingFactory,
            IOrderManager orderManager,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            _patientManager = patientManager;
            _userManager = userManager;
            _findingFactory = findingFactory;
            _orderManager = orderManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        }

        /// <summary>
        /// An ambiguous match throws before anything is created, so an import never picks one of
        /// several candidate patients or adds yet another; with no match and no ambiguity a new
        /// patient is created.
        /// </summary>
        public IPatientModel GetOrCreatePatient(PatientImportInfo patientInfo)
        {
            IPatientModel existingPatient = _patientManager.TryFindPatientForImport(patientInfo, out var ambiguous);

            if (ambiguous)
            {
                throw new Exception("Ambiguous patients are not allowed for import");
            }

            return existingPatient ?? CreatePatient(patientInfo);
        }

        private IPatientModel CreatePatient(PatientImportInfo patientInfo)
        {
            // The patient's edit model carries the imported data, its attending doctor found or created through the
            // user manager.
            return _patientManager.CreateOrUpdate(_patientManager.GetOrCreateFromImportInfo(patientInfo));
        }

        public IOrderModel CreateOrderModel(OrderImportInfo currentOrder, IMediaBaseModel mediaBaseModel)
        {
            // The order takes its patient from the media's root node, not from the order info, so
            // the media model must already hang under a patient.
            var orderModel = _orderManager.CreateOrderForImport(mediaBaseModel.RootNode.Patient, mediaBaseModel.MediaDescriptor, currentOrder.IsPatientPregnant);

            // The indicating doctor is optional; when absent the order keeps whatever value
            // CreateOrderForImport gave it.
            if (currentOrder.IndicatingDoctor.HasValue)
            {
                orderModel.IndicatingDoctor = GetOrCreateDoctor(currentOrder.IndicatingDoctor.Value);
            }

            orderModel.Reason = currentOrder.Reason;

            // Doctor and reason are set before ImportOrder so the manager receives the complete
            // model.
            _orderManager.ImportOrder(orderModel);

            return orderModel;
        }

        public IFindingModel CreateFindingModel(FindingImportInfo findingImportInfo, IMediaBaseModel associatedMediaBaseModel)
        {
            IFindingModel findingModel = _findingFactory();
            findingModel.AssociatedMediaBaseModel = associatedMediaBaseModel;

            // The title is the description cut to at most 250 characters: a 300-character
            // description gives a 250-character title, a 40-character one is copied whole.
            // Description must not be null, since its Length is read.
            int descriptionLength = Math.Min(250, findingImportInfo.Description.Length);
            string titleCutoff = findingImportInfo.Description.Substring(0, descriptionLength);
            findingModel.Title = titleCutoff;
            findingModel.Description = findingImportInfo.Description;
            findingModel.CreationTimeStamp = findingImportInfo.CreationTimeStamp;
            findingModel.SetAnatomicRegion(findingImportInfo.AnatomicRegions);

            // Unlike the order's doctor, this one is required and is looked up or created for
            // every finding.
            findingModel.ResponsibleDoctor = GetOrCreateDoctor(findingImportInfo.ResponsibleDoctor);

            return findingModel;
        }

        public IUserModel GetOrCreateDoctor(UserImportInfo userImportInfo)
        {
            return GetDoctor(userImportInfo) ?? CreateDoctor(userImportInfo);
        }

        private IUserModel GetDoctor(UserImportInfo userImportInfo)
        {
            // SingleOrDefault returns null when no user has this first and last name, which makes
            // GetOrCreateDoctor create one, and throws when two or more users share it.
            return _userManager.GetUserModelsByName(userImportInfo.FirstName, userImportInfo.LastName).SingleOrDefault();
        }

        private IUserModel CreateDoctor(UserImportInfo userImportInfo)
        {
            return _userManager.CreateOrUpdate(_userManager.GetOrCreateFromImportInfo(userImportInfo));
        }

        public IMediaBaseDescriptorModel GetOrCreateDesciptor(MediaDescriptorImportInfo newDescriptor)
        {
            // An existing descriptor is returned as it is; its localizations and icon are not
            // updated from the import.
            IMediaBaseDescriptorModel existingModel = _mediaBaseDescriptorManager.TryGetByLogicalName(newDescriptor.LogicalName);

            if (existingModel != null)
            {
                return existingModel;
            }

            var localizations = newDescriptor.DescriptorLocalizations.Select(ToMediaDescriptorLocalization).ToList();

            IMediaBaseDescriptorModel newModel = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(
                newDescriptor.LogicalName, newDescriptor.Category, newDescriptor.Classification, newDescriptor.IsXRay,
                newDescriptor.IsDisplayable, localizations, newDescriptor.ClassicTakeType,
                newDescriptor.DefaultAnatomicRegions);

            _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(newModel);

            // The icon is set through the manager by logical name once the new model is saved,
            // rather than passed to the create call.
            _mediaBaseDescriptorManager.UpdateIcon(newDescriptor.LogicalName, newDescriptor.Icon);

            return newModel;
        }

        private static MediaDescriptorLocalization ToMediaDescriptorLocalization(
            MediaDescriptorLocalizationImportInfo importInfo)
        {
            // An unknown or null culture code makes the CultureInfo constructor throw; because the
            // localizations are built before the create call, no descriptor is created then.
            return new MediaDescriptorLocalization(new CultureInfo(importInfo.CultureCode), importInfo.ShortName,
                importInfo.VerboseName);
        }
    }
}
