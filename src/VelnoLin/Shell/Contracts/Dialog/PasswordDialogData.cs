/*
 * Carries everything IDialogService.ShowPasswordDialog needs: texts, the apply and abort options,
 * an expected password and an optional validity check. All values are fixed by the constructor,
 * and no member of this class changes them afterwards. Only EnteredPassword is written later.
 */
using System;

// ReSharper disable CheckNamespace

namespace VelnoLin.Shell.Contracts.Dialog
{
    public class PasswordDialogData
    {
        readonly string _caption;
        readonly string _remarks;
        readonly string _question;
        readonly string _pwdDesc;
        readonly string _showPasswordHint;
        Option _applyOption;
        Option _abortOption;
        string _adminPwd;

        /// <summary>
        /// isPasswordValid may be left out, and IsPasswordValid is then null. adminPwd is exposed
        /// as Password, and showPasswordHint as PasswordDiplayHint.
        /// </summary>
        public PasswordDialogData(string caption, string remarks, string question, string pwdDesc, Option applyOption, Option abortOption, string adminPwd, string showPasswordHint, Func<string, bool> isPasswordValid = null)
        {
            _question = question;
            _caption = caption;
            _remarks = remarks;
            _pwdDesc = pwdDesc;
            _applyOption = applyOption;
            _abortOption = abortOption;
            _adminPwd = adminPwd;
            _showPasswordHint = showPasswordHint;
            IsPasswordValid = isPasswordValid;
        }

        public string Caption
        {
            get { return _caption; }
        }

        public string Remarks
        {
            get { return _remarks; }
        }


        public string Question
        {
            get { return _question; }
        }

        public string PasswordDescription
        {
            get { return _pwdDesc; }
        }

        public string Password
        {
            get { return _adminPwd; }
        }

        public string PasswordDiplayHint
        {
            get { return _showPasswordHint; }
        }


        public Option AbortOption
        {
            get { return _abortOption; }
        }

        public Option ApplyOption
        {
            get { return _applyOption; }
        }
        
        /// <summary>
        /// Null when the constructor got no predicate, so check it before invoking it.
        /// </summary>
        public Func<string, bool> IsPasswordValid { get; }
        
        /// <summary>
        /// The internal setter lets code outside this assembly read it but not set it. It stays
        /// null until it is set.
        /// </summary>
        public string EnteredPassword { get; internal set; }

    }
}
