/*
 * Mutable result implementing IPasswordChangeResult: callers set Canceled, Password and Exception,
 * and PasswordChangedSuccessfully is computed from the first and third.
 */
using System;
using Evvovik.Galdedor.PasswordTool.Models;

namespace Evvovik.Sidexis.PasswordTool.Models
{
    public class PasswordChangeResult : IPasswordChangeResult
    {
        private bool _canceled;
        private string _password;
        private Exception _exception;

        public bool Canceled
        {
            get => _canceled;
            set => _canceled = value;
        }

        public string Password
        {
            get => _password;
            set => _password = value;
        }

        public Exception Exception
        {
            get => _exception;
            set => _exception = value;
        }

        /// <summary>
        /// Success means neither canceled nor failed; Password is never checked, so a fresh
        /// instance reports true, while Canceled true with a null Exception reports false.
        /// </summary>
        public bool PasswordChangedSuccessfully
        {
            get
            {
                if (Canceled)
                {
                    return false;
                }

                if (Exception != null)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
