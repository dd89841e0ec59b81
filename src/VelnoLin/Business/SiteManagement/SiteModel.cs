/*
 * Exposes the fields of a SiteConfigurationModel as properties that read and write straight
 * through to it, so edits land in that configuration object. The constructor checks its
 * dependencies, keeps the directory of the global configuration file, and fills in two defaults: a
 * default user taken from an active administrator when none is set, and one of the IsFdi and IsAda
 * flags when both are equal. The logo is loaded through the chunk service from that directory and
 * cached as a bitmap. Formatted site info comes from a SiteFormatter that is created on first use
 * and given this model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.SiteManagement
{
    public class SiteModel : ISiteModel
    {
        
        /// <summary>
        /// Used only to check for and load the logo file named by LogoFilename.
        /// </summary>
        private readonly IChunkService _chunkService;
        
        /// <summary>
        /// Holds a directory, not a file path; LogoFilename is combined with it to find the logo.
        /// </summary>
        private readonly string _globalConfigurationPath;
        
        /// <summary>
        /// Cached result of Logo. LogoStream is read only while this is null, so changing
        /// LogoFilename later has no effect until Logo is set to null.
        /// </summary>
        private BitmapSource _logo;
        
        /// <summary>
        /// Created on the first read of FormattedSiteInfo and reused after that.
        /// </summary>
        private SiteFormatter _siteFormatter;
        
        private readonly SiteConfigurationModel _configuration;

        public SiteModel(SiteConfigurationModel siteConfigurationModel, IUserManager userManager, IChunkService chunkService, PathGenerator pathGenerator)
        {
            if (userManager == null)
            {
                throw new ArgumentNullException(@"userManager");
            }

            if (pathGenerator == null)
            {
                throw new ArgumentNullException(@"pathGenerator");
            }

            if (chunkService != null)
            {
                _chunkService = chunkService;
            }
            else
            {
                throw new ArgumentNullException(@"chunkService");
            }

            _configuration = siteConfigurationModel ?? throw new ArgumentNullException(@"siteConfigurationModel");

            string globalConfigurationFile = pathGenerator.GetGlobalPath<SiteConfigurationModel>();

            // Only the directory part is kept: for a file path such as C:\Config\site.xml this
            // stores C:\Config.
            _globalConfigurationPath = Path.GetDirectoryName(globalConfigurationFile);

            Guid? defaultUserGuid = this.Configuration.DefaultUserGuid;

            // A null or empty guid counts as unset. Users are scanned in the order GetAllUsers
            // returns them, and the first one that is both active and an Administrator wins. If
            // none matches, the value stays unset.
            if (defaultUserGuid == null || defaultUserGuid == Guid.Empty)
            {
                foreach (IUserModel user in userManager.GetAllUsers())
                {
                    if (user.Roles.Contains(RoleNames.Administrator) && user.IsActive)
                    {
                        this.Configuration.DefaultUserGuid = user.Guid;
                        break;
                    }
                }
            }

            // The flags are meant to be exclusive, so equal values (both true or both false) are
            // resolved by culture. The name must match exactly: en-US sets IsAda, while any other
            // name, including en-GB, sets IsFdi.
            if (this.Configuration.IsFdi == this.Configuration.IsAda)
            {
                if (CultureInfo.CurrentCulture.Name.Equals(@"en-US"))
                {
                    Configuration.IsAda = true;
                }
                else
                {
                    this.Configuration.IsFdi = true;
                }
            }
        }

        public string Name
        {
            get => Configuration?.Name;
            set => Configuration.Name = value;
        }

        public string AdditionalInfo
        {
            get => Configuration?.AdditionalInfo;
            set => Configuration.AdditionalInfo = value;
        }

        public string Street
        {
            get => Configuration?.Street;
            set => Configuration.Street = value;
        }

        public string Zip
        {
            get => Configuration?.Zip;
            set => Configuration.Zip = value;
        }

        public string City
        {
            get => Configuration?.City;
            set => Configuration.City = value;
        }

        public string Country
        {
            get => Configuration?.Country;
            set => Configuration.Country = value;
        }

        public string Phone
        {
            get => Configuration?.Phone;
            set => Configuration.Phone = value;
        }

        public string Fax
        {
            get => Configuration?.Fax;
            set => Configuration.Fax = value;
        }

        public string EMail
        {
            get => Configuration?.EMail;
            set => Configuration.EMail = value;
        }

        public string WebAddress
        {
            get => Configuration?.WebAddress;
            set => Configuration.WebAddress = value;
        }

        public string Format
        {
            get => Configuration.Format;
            set => Configuration.Format = value;
        }

        public BitmapSource Logo
        {
            get
            {
                if (_logo == null)
                {
                    _logo = LogoStream?.ToBitmapImage();
                }

                return _logo;
            }

            set => _logo = value;
        }

        public MemoryStream LogoStream
        {
            get
            {
                // Returns null when no filename is set or the chunk service has no file at the
                // combined path. Each read loads a new stream.
                if (string.IsNullOrEmpty(LogoFilename))
                {
                    return null;
                }
                
                string logoPath = Path.Combine(_globalConfigurationPath, LogoFilename);

                if (_chunkService.Exists(logoPath) == false)
                {
                    return null;
                }

                return _chunkService.Load(logoPath).ToMemoryStream();
            }
        }

        public string LogoFilename
        {
            get => Configuration?.LogoFilename;
            set => Configuration.LogoFilename = value;
        }

        public bool IsFdi
        {
            get => Configuration?.IsFdi ?? false;

            set
            {
                // Setting true clears IsAda to keep the flags exclusive. Setting false leaves
                // IsAda untouched, so both flags can end up false.
                Configuration.IsFdi = value;

                if (value == false)
                {
                    return;
                }

                Configuration.IsAda = false;
            }
        }

        public bool IsAda
        {
            get => Configuration?.IsAda ?? false;

            set
            {
                // Mirrors IsFdi: true clears IsFdi, and false changes only this flag.
                Configuration.IsAda = value;
                
                if (value == false)
                {
                    return;
                }

                Configuration.IsFdi = false;
            }
        }

        public Guid? DefaultUserGuid
        {
            get => Configuration?.DefaultUserGuid;
            set => Configuration.DefaultUserGuid = value;
        }

        public SiteConfigurationModel Configuration => _configuration;

        public string SerialNumber
        {
            get => Configuration?.SerialNumber;
            set => Configuration.SerialNumber = value;
        }

        public IEnumerable<string> FormattedSiteInfo
        {
            get
            {
                if(_siteFormatter == null)
                {
                    _siteFormatter = new SiteFormatter(this);
                }
                // ParseFormat is called on every read, so the formatter object is reused but its
                // output is not cached.
                return _siteFormatter.ParseFormat();
            }
        }

        public double FontSizeHeaderRow0
        {
            // Returns 0 when there is no configuration. The other header row sizes follow the same
            // rule.
            get => Configuration?.FontSizeHeaderRow0 ?? 0;
            set => Configuration.FontSizeHeaderRow0 = value;
        }

        public double FontSizeHeaderRow1
        {
            get => Configuration?.FontSizeHeaderRow1 ?? 0;
            set => Configuration.FontSizeHeaderRow1 = value;
        }

        public double FontSizeHeaderRow2
        {
            get => Configuration?.FontSizeHeaderRow2 ?? 0;
            set => Configuration.FontSizeHeaderRow2 = value;
        }

        public double FontSizeHeaderRow3
        {
            get => Configuration?.FontSizeHeaderRow3 ?? 0;
            set => Configuration.FontSizeHeaderRow3 = value;
        }
    }
}
