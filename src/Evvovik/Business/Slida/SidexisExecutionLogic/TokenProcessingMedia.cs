using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// The media of the SLIDA tokens: a token's image number is the number (key) of the stored medium.
    /// </summary>
    public class TokenProcessingMedia : ITokenProcessingMedia
    {
        private readonly IMediaQueryDataService _mediaQueryDataService;
        private readonly IMediaManager _mediaManager;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IFindingManager _findingManager;
        private readonly Func<IFindingModel> _findingFactory;
        private readonly IUserManager _userManager;

        public TokenProcessingMedia(IMediaQueryDataService mediaQueryDataService, IMediaManager mediaManager, IMediaSessionManager mediaSessionManager,
            IFindingManager findingManager, Func<IFindingModel> findingFactory, IUserManager userManager)
        {
            _mediaQueryDataService = mediaQueryDataService;
            _mediaManager = mediaManager;
            _mediaSessionManager = mediaSessionManager;
            _findingManager = findingManager;
            _findingFactory = findingFactory;
            _userManager = userManager;
        }

        public Guid TryGetMediaGuid(string imageNumber)
        {
            return GetMediaGuidList(new List<string> { imageNumber }).FirstOrDefault();
        }

        public List<Guid> GetMediaGuidList(List<string> mediaNumberList)
        {
            var keys = mediaNumberList.Select(number => int.TryParse(number, out var key) ? key : 0).Where(key => key > 0).ToList();
            if (!keys.Any())
            {
                return new List<Guid>();
            }

            var query = new OrQueryList();
            keys.ForEach(key => query.AddQueryEntry("Key", key));
            return _mediaQueryDataService.SearchMedia(query, 0, 0).Select(medium => medium.Guid).ToList();
        }

        /// <summary>
        /// Stores each diagnosis that the medium has no finding of yet as a finding of the given doctor, who is found
        /// among the users by last name or else created.
        /// </summary>
        public bool FindOrCreateDoctorAndPersistFindingForMedia(string doctor, IList<string> diagnosisList, string imageNumber)
        {
            var mediaGuid = TryGetMediaGuid(imageNumber);
            if (mediaGuid == Guid.Empty)
            {
                return false;
            }

            var medium = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaGuid);
            var known = _findingManager.GetFindingsOfMedia(medium).Select(finding => finding.Description).ToList();
            var responsibleDoctor = FindOrCreateDoctor(doctor);
            var findings = diagnosisList.Where(diagnosis => !string.IsNullOrWhiteSpace(diagnosis) && !known.Contains(diagnosis)).Select(diagnosis =>
            {
                var finding = _findingFactory();
                finding.AssociatedMediaBaseModel = medium;
                finding.ResponsibleDoctor = responsibleDoctor;
                finding.Title = diagnosis;
                finding.Description = diagnosis;
                finding.CreationTimeStamp = DateTime.Now;
                return finding;
            }).ToList();
            if (findings.Any())
            {
                _findingManager.SaveFindings(findings);
            }

            return true;
        }

        public bool IsAnyWorkspaceActive()
        {
            return _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace != null;
        }

        private IUserModel FindOrCreateDoctor(string doctor)
        {
            if (string.IsNullOrWhiteSpace(doctor))
            {
                return null;
            }

            var user = _userManager.GetAllUsers().FirstOrDefault(it => string.Equals(it.LastName, doctor.Trim(), StringComparison.CurrentCultureIgnoreCase));
            if (user != null)
            {
                return user;
            }

            user = _userManager.CreateUserModel();
            user.LastName = doctor.Trim();
            user.IsActive = true;
            _userManager.Save(user);
            return user;
        }
    }
}
