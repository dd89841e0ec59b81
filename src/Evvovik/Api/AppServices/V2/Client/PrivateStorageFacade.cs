/*
 * Wraps private-storage web calls: each method turns a namespace and relative path into one URL
 * and passes it to WebApiHelper with the matching HTTP verb. Get and List read, Save and
 * CreateDirectory both send PUT, and Delete sends DELETE.
 */
using System.IO;
using Evvovik.Api.Common.Client;
using Evvovik.Api.AppServices.V2.Types.PrivateStorage;

namespace Evvovik.Api.AppServices.V2.Client
{
    public class PrivateStorageFacade
    {
        /// <summary>
        /// The namespace fills the first slot and the relative path the second, so "ns" and "a/b"
        /// give "v2/privateStorage/ns/a/b".
        /// </summary>
        private const string UrlTemplate = "v2/privateStorage/{0}/{1}";
        private readonly AddressHelper _addressHelper;

        internal PrivateStorageFacade(AddressHelper addressHelper)
        {
            _addressHelper = addressHelper;
        }

        public Stream Get(string @namespace, string relativePath)
        {
            return WebApiHelper.TryDownloadStream(GetUrl(@namespace, relativePath));
        }

        public DirectoryList List(string @namespace, string relativePath)
        {
            return WebApiHelper.WebInvoke<DirectoryList>(GetUrl(@namespace, relativePath));
        }

        public void Save(string @namespace, string relativePath, Stream inputStream)
        {
            WebApiHelper.UploadStream(GetUrl(@namespace, relativePath), inputStream, "PUT");
        }

        /// <summary>
        /// Sends PUT to the same URL form as Save, but without an upload stream.
        /// </summary>
        public void CreateDirectory(string @namespace, string relativePath)
        {
            WebApiHelper.WebInvoke(GetUrl(@namespace, relativePath), "PUT");
        }

        public void Delete(string @namespace, string relativePath)
        {
            WebApiHelper.WebInvoke(GetUrl(@namespace, relativePath), "DELETE");
        }

        private string GetUrl(string @namespace, string relativePath)
        {
            // Both values are inserted as given, without escaping, before the base address is
            // prefixed.
            return _addressHelper.GetCompleteUrl(string.Format(UrlTemplate, @namespace, relativePath));
        }
    }
}
