/*
 * Wraps a SIDEXISNG TattleTale COM server that returns localized texts by resource and category
 * ID. The server object and a cookie-keyed table of per-application TattleTale objects are static
 * and shared by every instance. The first instance for an application ID logs in, initializes its
 * object and may set a data path. Later instances for the same ID only look up the existing
 * cookie. Say asks for the current UI culture's text and falls back to en-US. Disposing the owning
 * instance logs out and releases its object, and the server is released once the table is empty.
 */
using NetNGTattleTale;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public class NGTattleTale : IDisposable
    {
        private const string ProgId = "SIDEXISNG.TattleTaleServer";
        /// <summary>
        /// Null means the next constructor creates the server and starts a fresh table.
        /// </summary>
        private static ITattleTaleServer _tattleTaleServer;
        private static Dictionary<int, ITattleTale> _tattleTaleList;
        private int _cookie;
        private bool _disposed;
        /// <summary>
        /// True only for the instance that performed the login; only that instance removes the
        /// table entry, and only on explicit disposal does it log out and uninitialize.
        /// </summary>
        private bool _ownsLogin;

        public NGTattleTale(string applicationID, string dataPath, ILogger logger)
        {
            if (_tattleTaleServer == null)
            {
                _tattleTaleList = new Dictionary<int, ITattleTale>();
                try
                {
                    // An unregistered ProgID yields a null type, which makes CreateInstance throw;
                    // either way the failure is wrapped.
                    _tattleTaleServer = (ITattleTaleServer)Activator.CreateInstance(Type.GetTypeFromProgID(ProgId));
                }
                catch (Exception e)
                {
                    throw new FenterixCreateException("NGTattleTale server could not be created.", e);
                }
            }

            // There is one login per application ID: if any stored object already reports this ID,
            // the else branch reuses its cookie.
            if (_tattleTaleList.Values.All(tattletale => tattletale.ApplicationID != applicationID))
            {
                object nativeTattleTale = null;

                int hresult = _tattleTaleServer.Login(applicationID, ref nativeTattleTale, ref _cookie);
                if (hresult != 0)
                    throw new FenterixCreateException($"Login on NGTattleTale server failed with error: 0x{hresult:X08}");
                _ownsLogin = true;

                var tattleTale = (ITattleTale)nativeTattleTale;
                _tattleTaleList.Add(_cookie, tattleTale);
                hresult = tattleTale.Initialize();
                if (hresult != 0)
                    throw new FenterixCreateException($"NGTattleTale: Initialization failed with error: 0x{hresult:X08}");

                // datapath maybe includes tattletale relative path
                // so we need cut it off
                if (dataPath.IsNullOrEmpty())
                    return;

                // Cuts everything after the first "!langDB", matched case-insensitively, so
                // C:\Data\!langDB\de becomes C:\Data\!langDB.
                if (!dataPath.EndsWith("!langDB"))
                {
                    var langDbIndex = dataPath.IndexOf("!langDB", StringComparison.InvariantCultureIgnoreCase);
                    if (langDbIndex >= 0)
                        dataPath = dataPath.Substring(0, langDbIndex + "!langDB".Length);
                }

                // A missing directory is only logged and the server keeps its default path;
                // hresult then still holds the 0 from Initialize, so the check below passes.
                if (Directory.Exists(dataPath))
                {
                    // Only this path gets a trailing backslash added; the public SetDatapath
                    // passes its argument on unchanged.
                    dataPath = dataPath.EndsWith("\\") ? dataPath : dataPath + "\\";
                    hresult = tattleTale.SetDatapath(dataPath);
                }
                else
                {
                    logger.Error($"NGTattleTale: Datapath {dataPath} does not exist. Using default");
                }

                if (hresult != 0)
                    throw new FenterixCreateException($"NGTattleTale: Set datapath {dataPath} failed with error: 0x{hresult:X08}");
            }
            else
            {
                // This instance does not own the login and depends on the owning instance keeping
                // the entry in the table.
                _cookie = _tattleTaleList.First(pair => pair.Value.ApplicationID == applicationID).Key;
            }
        }

        ~NGTattleTale()
        {
            Dispose(false);
        }

        public void SetDatapath(string strDatapath)
        {
            Assertion.NotNullOrEmpty(strDatapath, () => strDatapath);

            // Requires the table entry for _cookie to still exist; once the owner has been
            // disposed, the dictionary lookup throws KeyNotFoundException.
            int hresult = _tattleTaleList[_cookie].SetDatapath(strDatapath);
            if (hresult != 0)
                throw new FenterixWriteException($"NGTattleTale: Setting data path to {strDatapath} failed with error: 0x{hresult:X08}");
        }

        public string GetDatapath()
        {
            return _tattleTaleList[_cookie].GetDatapath();
        }

        public string Say(int resourceId, int categoryId)
        {
            // der TattleTale-Server liefert nur korrekte Ergebnisse, wenn die aktuelle Cultur mittels der XG-CommObjects-DLL für die NG geliefert wird ...

            var result = SayInternal(resourceId, categoryId, CultureInfo.CurrentUICulture.Name);

            if (WinError.Succeeded(result.Item1))
                return result.Item2;

            // ... im Fehlerfall (z. B. weil es kein e die Sprache zur Region x gibt) erneut versuchen mit en-US
            result = SayInternal(resourceId, categoryId, CultureInfo.GetCultureInfo(1033).Name);

            if (WinError.Succeeded(result.Item1))
                return result.Item2;

            // The message shows the current UI culture but the error code from the en-US retry.
            throw new FenterixReadException($"NGTattleTale: Say applicationID: {_tattleTaleList[_cookie].ApplicationID}, resourceID = {resourceId}, " +
                $"categoryID = {categoryId}, cultureName = {CultureInfo.CurrentUICulture.Name} failed with error: 0x{result.Item1:X08}");
        }

        /// <summary>
        /// Converts the culture name with SidexisLocalization.CreateSpecificCultureForXG. It
        /// returns the server's result code together with the text the server filled in.
        /// </summary>
        private Tuple<int, string> SayInternal(int resourceId, int categoryId, string cultureName)
        {
            int cultureId = SidexisLocalization.CreateSpecificCultureForXG(cultureName);

            var text = string.Empty;

            return new Tuple<int, string>(
                _tattleTaleList[_cookie].Say(
                    resourceId,
                    categoryId,
                    cultureId,
                    ref text),
                text);
        }

        /// <summary>
        /// The finalizer passes false, which skips Logout and Uninitialize, but an owned entry is
        /// still removed and its COM reference released.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                ITattleTale tattleTale = null;
                if (_ownsLogin)
                    _tattleTaleList.TryGetValue(_cookie, out tattleTale);

                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    try
                    {
                        // NGTattleTale-Objekt für ComObject-Cleanup verfügbar machen
                        if (_tattleTaleServer != null && _ownsLogin)
                        {
                            // Exceptions from Logout and Uninitialize are only written to the
                            // console, so the releases below still run.
                            _tattleTaleServer.Logout(_cookie);                            
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }

                    try
                    {
                        tattleTale?.Uninitialize();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }
                }

                if (tattleTale != null)
                {
                    _tattleTaleList.Remove(_cookie);                    
                    Marshal.ReleaseComObject(tattleTale);
                    tattleTale = null;
                }

                // Whichever instance leaves the table empty releases the shared server, and the
                // next constructor then creates a new one.
                if (_tattleTaleServer != null && !_tattleTaleList.Any())
                {
                    Marshal.ReleaseComObject(_tattleTaleServer);
                    _tattleTaleServer = null;
                    _cookie = 0;
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            // Call the Dispose(bool) helper and indicate 
            // that we are explicitly disposing.
            Dispose(true);
        }
    }
}
