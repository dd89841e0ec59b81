namespace VelnoLin.Business.Provisioning.Model
{
    using System;
    using System.Globalization;
    using System.IO;

    using VelnoLin.Business.Provisioning.TransitionSteps;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Infrastructure.Core.IO;
    using VelnoLin.Services.Core;

    /// <summary>
    /// Describes a media share location as a path mapping with local path and UNC path.
    /// </summary>
    public class MediaShare
    {
        /// <summary>
        /// The error type used for all error descriptors of a media share.
        /// </summary>
        private const int MediaShareErrorType = FenterixBusinessProvisioningComponentCode.MediaShare;

        /// <summary>
        /// Backing field.
        /// </summary>
        private static readonly MediaShare _empty = new MediaShare();

        /// <summary>
        /// Backing field.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Backing field.
        /// </summary>
        private bool _isValid;

        /// <summary>
        /// Backing field.
        /// </summary>
        private UncName _uncPath;

        /// <summary>
        /// Gets an empty media share.
        /// </summary>
        public static MediaShare Empty
        {
            get
            {
                return MediaShare._empty;
            }
        }

        /// <summary>
        /// Gets the error descriptor.
        /// </summary>
        /// <value>
        /// An <see cref="ErrorDescriptor"/> describing the error that occured on parsing both the local path and the UNC path, or if the object is valid, an error descriptor with error code zero ("no error") is returned.
        /// </value>
        public ErrorDescriptor ErrorDescriptor { get; private set; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The descriptive content of the invalid state, or empty of the object is valid.
        /// </value>
        public string ErrorMessage
        {
            get
            {
                // Null or empty parts join as extra spaces, and Trim removes those at the ends. A
                // valid share gives an empty string.
                return string.Join(" ", new[] { this._errorMessage, this.UncPath == null ? null : this.UncPath.ErrorMessage, this.LocalPath == null ? null : this.LocalPath.ErrorMessage }).Trim();
            }
        }

        /// <summary>
        /// Gets the local path if the share is located on the local host and the UNC path otherwise.
        /// </summary>
        /// <exception cref="ProvisioningException">The media share is invalid.</exception>
        public string FastPath
        {
            get
            {
                // A share on this host is accessed through its local folder. Any other share goes
                // through the network path.
                if (this.IsValid)
                {
                    if (this.UncPath.IsOnLocalHost)
                    {
                        return this.LocalPath.ToString();
                    }
                    else
                    {
                        return this.UncPath.ToString();
                    }
                }
                else
                {
                    // Callers must check IsValid first, because an invalid share throws instead of
                    // returning a path.
                    throw new ProvisioningException("Media share IsInvalid. '" + this.ToLogMessageInternal() + "'");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if the current instance is valid and physical paths exist.
        /// </summary>
        /// <value>
        /// The Boolean status.
        /// </value>
        public bool IsValid
        {
            get
            {
                // The share is valid only if the last parse succeeded and both the UNC and the
                // local path report valid.
                if (this._isValid)
                {
                    if (this.UncPath.IsValid)
                    {
                        return this.LocalPath.IsValid;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the local path object.
        /// </summary>
        /// <value>
        /// The local path object if the object is valid. For invalid UNC path instances returns an invalid local path object.
        /// </value>
        public LocalPathName LocalPath { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="UncName"/> object.
        /// </summary>
        /// <returns>
        /// The UNC path if objects is valid or for invalid local path instances returns an invalid UNC path.
        /// </returns>
        /// <remarks>
        /// Setting null is ignored.
        /// </remarks>
        public UncName UncPath
        {
            get
            {
                return this._uncPath;
            }

            set
            {
                // Assigning null keeps the previous UNC path.
                if (value == null)
                {
                    return;
                }

                this._uncPath = value;
            }
        }

        /// <summary>
        /// Creates a media share from a media share option flag that determines the type of the provided path.
        /// </summary>
        /// <param name="mediaShareOption">The media share option flag that indicates if the path is a UNC path or a local path.</param>
        /// <param name="accordingPath">The path that accords to the provided media share option flag.</param>
        /// <param name="shareNameIfLocal">The share name if the media share option flag indicates a local path.</param>
        /// <returns>
        /// The media share with given parameters.
        /// </returns>
        public static MediaShare FromAny(MediaShareOption mediaShareOption, string accordingPath, string shareNameIfLocal)
        {
            switch (mediaShareOption)
            {
                case MediaShareOption.Local:
                    return FromLocalPath(accordingPath, shareNameIfLocal);
                case MediaShareOption.Remote:
                    return FromUncPath(accordingPath);
            }

            // Any option other than Local or Remote is parsed as a UNC path.
            return FromUncPath(accordingPath);
        }

        /// <summary>
        /// Creates a media share from the given input. This method
        /// decides if the input is a local path or a UNC path based on
        /// path characteristics.
        /// An input without a directory separator is treated as a host name
        /// and combined with the share name to a UNC path.
        /// </summary>
        /// <param name="anyPath">Any path name.</param>
        /// <param name="shareName">The name of the share if the path should be resolved to a UNC path.</param>
        /// <returns>
        /// The media share with given parameters.
        /// </returns>
        public static MediaShare FromAny(string anyPath, string shareName)
        {
            var mediaShare = new MediaShare();

            if (!string.IsNullOrWhiteSpace(anyPath) && !anyPath.Contains(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture)))
            {
                // An input with no directory separator is taken as a host name and becomes a UNC
                // path to that host's share. For example, "srv01" with share "media" becomes
                // \\srv01\media.
                anyPath = string.Format("{0}{1}{2}{3}", new string(Path.DirectorySeparatorChar, 2), anyPath, Path.DirectorySeparatorChar, shareName);
            }

            string errorMessage;
            ILocationName result = LocationNameFactory.CreateValidLocationNameOrDefault(anyPath, true, out errorMessage);

            // If the factory reports an error or gives an invalid name, the input is still parsed
            // as UNC. That way the error message and descriptor come from the UNC parse and are
            // never left unset.
            if (!string.IsNullOrWhiteSpace(errorMessage) || !result.IsValid)
            {
                mediaShare.ParseUnc(anyPath);
                return mediaShare;
            }

            // The factory's result type decides the parse. The string passed on is the possibly
            // rebuilt anyPath, not the caller's original.
            if (result is UncName)
            {
                return FromUncPath(anyPath);
            }

            if (result is LocalPathName)
            {
                return FromLocalPath(anyPath, shareName);
            }

            // This is reached only for a valid result that is neither a UNC nor a local name. The
            // share is returned as constructed, without any parse.
            return mediaShare;
        }

        /// <summary>
        /// Creates a media share from a path to an UNC share.
        /// </summary>
        /// <param name="hostName">The host name where the share is located.</param>
        /// <param name="shareName">The name of the share.</param>
        /// <returns>
        /// The created <see cref="MediaShare"/> instance.
        /// </returns>
        public static MediaShare FromHostAndShareName(string hostName, string shareName)
        {
            // No validation happens here. ParseUnc reports an empty or malformed host or share
            // name through the share's error state.
            return FromUncPath(@"\\" + hostName + @"\" + shareName);
        }

        /// <summary>
        /// Creates a media share from a local path to a media service.
        /// </summary>
        /// <param name="localPath">The local path to the media service.</param>
        /// <param name="shareName">The name under which the local path is shared.</param>
        /// <returns>
        /// The <see cref="MediaShare"/> object.
        /// </returns>
        public static MediaShare FromLocalPath(string localPath, string shareName)
        {
            var share = new MediaShare();
            // The result is always a share object. A failure is reported through IsValid,
            // ErrorMessage and ErrorDescriptor rather than as an exception.
            share.ParseLocal(localPath, shareName);
            return share;
        }

        /// <summary>
        /// Creates a media share from a path to an UNC share.
        /// </summary>
        /// <param name="uncPath">The path to an UNC share.</param>
        /// <returns>
        /// The created <see cref="MediaShare"/> instance.
        /// </returns>
        public static MediaShare FromUncPath(string uncPath)
        {
            var share = new MediaShare();
            // As with FromLocalPath, parse errors are caught and stored on the returned share
            // instead of being thrown.
            share.ParseUnc(uncPath);
            return share;
        }

        /// <summary>
        /// Gets the summarized result container string with error messages and paths.
        /// </summary>
        /// <returns>
        ///   A string containing the state summary of this instance.
        /// </returns>
        public string ToLogMessageInternal()
        {
            // This is reference equality with the shared Empty instance. A separately created but
            // unparsed share does not match it.
            if (this == Empty)
            {
                return "Media share is empty.";
            }

            if (this.IsValid)
            {
                return "Media share: " + this.UncPath.ToLogMessageInternal() + " " + this.LocalPath.ToLogMessageInternal();
            }

            return string.Concat("Media share is invalid. ", this._errorMessage, " ", this.UncPath.ToLogMessageInternal(), " ", this.LocalPath.ToLogMessageInternal());
        }

        /// <summary>
        /// Tries to resolve the local path for a given UNC path if the UNC path is located on the local computer.
        /// </summary>
        /// <param name="uncPath">The UNC path to get the physical path from.</param>
        /// <returns>
        /// The resolved local path or an empty local path if UNC name is not valid or not located on this computer or the physical path could not be retrieved.
        /// </returns>
        private static LocalPathName ResolveLocalPathFromUncPath(UncName uncPath)
        {
            try
            {
                if (uncPath.IsOnLocalHost)
                {
                    return ShareHandler.GetLocalPath(uncPath);
                }
                else
                {
                    return LocalPathName.Empty;
                }
            }
            catch (Exception ex)
            {
                // An exception while resolving the share becomes an invalid local path instead of
                // propagating. ParseUnc then reports error code 2 with this message rather than
                // the exception descriptor.
                return LocalPathName.CreateInvalidName(ex.ToLogMessage("Error on resolving local path from UNC path '{0}'.", uncPath));
            }
        }

        /// <summary>
        /// Translates the error code for a local path to an equivalent UNC path error code if applicable.
        /// </summary>
        /// <param name="localPathErrorCode">The local path error code to translate.</param>
        /// <returns>
        /// The UNC path error code.
        /// </returns>
        private static int TranslateLocalPathErrorCode(int localPathErrorCode)
        {
            // Local path codes are mapped onto the shared code space of the media share
            // descriptor. Several local causes collapse to 7 and to 6. Any code not listed throws
            // InvalidOperationException, which the Parse methods catch and report as the exception
            // descriptor.
            switch (localPathErrorCode)
            {
                case 0:
                    return 0; // no error
                case 1:
                    return 1; // invalid argument
                case 2:
                    return 8; // drive not available
                case 3:
                    return 7; // not on allowed drive
                case 4:
                    return 7; // not below root
                case 5:
                    return 7; // ambiguous path var
                case 6:
                    return 6; // drive type
                case 7:
                    return 6; // drive type
                case 100:
                    return 100;
            }

            throw new InvalidOperationException(string.Format("There is no translation for local path error code '{0}'.", localPathErrorCode));
        }

        /// <summary>
        /// Translates the error code for a UNC path to an equivalent local path error code if applicable.
        /// </summary>
        /// <param name="uncPathErrorCode">The UNC path error code to translate.</param>
        /// <returns>
        /// The local path error code.
        /// </returns>
        private static int TranslateUncPathErrorCode(int uncPathErrorCode)
        {
            // UNC codes 2 and 3 map to 4 and 3. Any code not listed throws
            // InvalidOperationException.
            switch (uncPathErrorCode)
            {
                case 0:
                    return 0; // no error
                case 1:
                    return 1; // invalid argument
                case 2:
                    return 4; // not below root
                case 3:
                    return 3; // not on allowed disk
                case 100:
                    return 100;
            }

            throw new InvalidOperationException(string.Format("There is no translation for UNC path error code '{0}'.", uncPathErrorCode));
        }

        /// <summary>
        /// Clears and resets all backing fields.
        /// </summary>
        private void Clear()
        {
            this.LocalPath = LocalPathName.Empty;
            this._uncPath = UncName.Empty;
        }

        /// <summary>
        /// Initializes instance with local path and share name.
        /// </summary>
        /// <param name="localPath">The local path.</param>
        /// <param name="shareName">The share name.</param>
        private void ParseLocal(string localPath, string shareName)
        {
            // Clear resets both paths first, so a reparse never keeps values from an earlier
            // parse.
            this.Clear();

            // A failing state with code 1 is set before any step runs. Each early return then
            // overwrites it with its own message and code.
            this._isValid = false;
            this._errorMessage = "Parsing media share has not yet been completed.";
            this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType, 1);

            try
            {
                var localPathName = new LocalPathName(localPath, true);

                if (!localPathName.IsValid)
                {
                    this._errorMessage = "Could not initialize media share. '" + localPath + "' is not a valid local path. " + localPathName.ErrorMessage;
                    this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType, TranslateLocalPathErrorCode(localPathName.ErrorCode));
                    this._isValid = false;
                    return;
                }

                // A local path needs a share name to build the UNC path. Both null and empty are
                // rejected with code 5.
                if (string.IsNullOrEmpty(shareName))
                {
                    this._errorMessage = "Could not initialize media share. Share name is empty. Local path: '" + localPath + "'.";
                    this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType, 5);
                    this._isValid = false;
                    return;
                }

                // The UNC path is always built on this machine's name. For example, machine
                // "HOST1" and share "media" give \\HOST1\media. The share itself is not checked to
                // exist here.
                var uncPathName = new UncName(@"\\" + Environment.MachineName + @"\" + shareName, true);

                if (!uncPathName.IsValid)
                {
                    this._errorMessage = "Could not initialize media share from local path '" + localPath + "' and share name '" + shareName + "'. UNC name is not valid. " + uncPathName.ErrorMessage;
                    this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType, TranslateUncPathErrorCode(uncPathName.ErrorCode));
                    this._isValid = false;
                    return;
                }

                // Both paths are stored only after both have been validated. Every failure path
                // leaves the paths that Clear set.
                this.LocalPath = localPathName;
                this._uncPath = uncPathName;

                this._isValid = true;
                this._errorMessage = string.Empty;
                // A descriptor with only the type means no error, which is code zero.
                this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType);
            }
            catch (Exception ex)
            {
                // Clear runs again because an exception may come after some fields were already
                // assigned.
                this.Clear();

                this._isValid = false;
                this._errorMessage = ex.ToLogMessage("Error on parsing media share with local path '{0}' and share name '{1}'.", localPath, shareName);
                this.ErrorDescriptor = ErrorDescriptor.ExceptionDescriptor(MediaShareErrorType);
            }
        }

        /// <summary>
        /// Initializes an instance with a UNC path.
        /// </summary>
        /// <param name="path">A UNC path to a storaged file.</param>
        private void ParseUnc(string path)
        {
            this.Clear();

            this._isValid = false;
            this._errorMessage = "Parsing media share has not yet been completed.";
            this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType, 1);

            try
            {
                // The UNC name is validated before any attempt to resolve it to a local folder.
                var uncName = new UncName(path, true);

                if (!uncName.IsValid)
                {
                    this._errorMessage = "Could not initialize media share. '" + path + "' is not a valid UNC path. " + uncName.ErrorMessage;
                    this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType, TranslateUncPathErrorCode(uncName.ErrorCode));
                    this._isValid = false;
                    return;
                }

                // For a share on another host this returns LocalPathName.Empty. Only a share on
                // this host is looked up through ShareHandler.
                var localPathName = ResolveLocalPathFromUncPath(uncName);

                // The share is accepted only if the resolved local path is valid.
                if (!localPathName.IsValid)
                {
                    this._errorMessage = "Could not resolve local path from UNC path. " + localPathName.ErrorMessage;
                    // Code 2 marks a valid UNC path whose local folder could not be resolved.
                    this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType, 2);
                    this._isValid = false;
                    return;
                }

                this.LocalPath = localPathName;
                this._uncPath = uncName;
                this._isValid = true;
                this._errorMessage = string.Empty;
                this.ErrorDescriptor = new ErrorDescriptor(MediaShareErrorType);
            }
            catch (Exception ex)
            {
                // Clear resets both paths, so a failed parse keeps no partial result.
                this.Clear();
                this._isValid = false;
                this._errorMessage = ex.ToLogMessage("Error on parsing media share '{0}'.", path);
                this.ErrorDescriptor = ErrorDescriptor.ExceptionDescriptor(MediaShareErrorType);
            }
        }
    }
}
