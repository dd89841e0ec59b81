/*
 * Backs the user settings category by keeping an editable list of user items built from
 * IUserManager and tracking removals separately until save. LoadConfiguration rebuilds that list
 * and marks as default the item whose user GUID matches the site's default user GUID.
 * SaveConfiguration writes the default user's GUID into the site configuration, saves each
 * remaining user with trimmed names, deletes the removed users and then publishes
 * UserListChangedEvent. Removals reach the user manager only on save, so a reload before that
 * discards them. The constructor loads at once, so the list exists before Add or Remove can be
 * called.
 */
using System;
using System.Collections.Generic;

using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;

using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.SiteManagement.Resources.Properties;

namespace Evvovik.Business.SiteManagement
{
    public class UserSettingsConfigModel : IUserSettingsConfigModel
    {
        private readonly IUserManager _userManager;
        private readonly ISiteManager _siteManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IFenterixEventAggregator _eventAggregator;

        private LayoutableView _userConfigView;
        private UserConfigurationItem _selectedUser;
        private ISiteModel _siteModel;

        /// <summary>
        /// Pending deletions; both save and load clear them.
        /// </summary>
        private IList<UserConfigurationItem> _deletedUsers;

        public UserSettingsConfigModel(
            ISection generalSection, 
            ILayoutManager layoutManager, 
            ISiteManager siteManager, 
            IUserManager userManager,
            IFenterixEventAggregator eventAggregator)
        {
            _layoutManager = layoutManager;
            _userManager = userManager;
            _siteManager = siteManager;
            _deletedUsers = new List<UserConfigurationItem>();
            _eventAggregator = eventAggregator;

            Content = new Content(
                this.CreateLayoutableView,
                (_) => { this.SaveConfiguration(); },
                (_) => { this.LoadConfiguration(); });

            generalSection.AddCategory(
                "UserCategory",
                Resources.User,
                30,
                null,
                Content);

            // Without this call, UserConfigurationOptions would be null when Add, Remove or Save
            // is called.
            this.LoadConfiguration();
        }

        public UserConfiguration UserConfigurationOptions { get; private set; }
        
        public UserConfigurationItem SelectedUser
        {
            // Never returns null: if nothing is selected, a new empty item is created and kept as
            // the selection.
            get { return _selectedUser ?? (_selectedUser = new UserConfigurationItem()); }
            set { _selectedUser = value; }
        }

        public IContent Content { get; set; }

        public LayoutableView UserConfigView
        {
            get
            {
                // Built once and cached, unlike CreateLayoutableView, which builds a new view on
                // every call.
                if (_userConfigView == null)
                {
                    _userConfigView =
                        _layoutManager.CreateLayoutableView<IUserSettingsConfigView, IUserSettingsConfigViewModel,
                            IUserSettingsConfigModel>(ContextCategory.UserSettingsConfig, this);
                    _userConfigView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, string.Empty);
                }

                return _userConfigView;
            }
        }

        public void AddUserConfigurationItem(UserConfigurationItem item)
        {
            this.UserConfigurationOptions.UserConfigurationItems.Add(item);
        }

        public void RemoveUserConfigurationItem(UserConfigurationItem item)
        {
            // The item is queued for deletion even if it was not in the list.
            this.UserConfigurationOptions.UserConfigurationItems.Remove(item);
            this._deletedUsers.Add(item);
        }

        public void SaveConfiguration()
        {
            foreach (var userConfigurationItem in this.UserConfigurationOptions.UserConfigurationItems)
            {
                // If several items are flagged as default, each one saves the site configuration
                // in turn, so the last one flagged wins.
                if (userConfigurationItem.IsDefault)
                {
                    // Starts from the stored configuration rather than the copy taken at load
                    // time.
                    _siteModel = this._siteManager.LoadConfiguration();
                    _siteModel.DefaultUserGuid = userConfigurationItem.FenterixUser.Guid;
                    // A failed site save is reported, and the loop still goes on to save the user.
                    try
                    {
                        _siteManager.SaveConfiguration(_siteModel, null);
                    }
                    catch (Exception e)
                    {
                        var confirmMessage = new ConfirmMessage(
                            string.Format(VelnoLin.Resources.Properties.BasicResources.SaveErrorMessage,
                                e.InnerException != null ? e.InnerException.Message : e.Message), null);
                        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(confirmMessage);
                    }
                }
                // Degree and names are trimmed first, so a degree typed as " Dr. " is saved as
                // "Dr.".
                TrimPartsOfName(userConfigurationItem.FenterixUser);
                _userManager.Save(userConfigurationItem.FenterixUser);
            }

            // Deletions run after all saves, and the queue is then emptied so a second save does
            // not delete the same users again.
            foreach (var deletedUser in this._deletedUsers)
            {
                _userManager.Delete(deletedUser.FenterixUser);
            }

            this._deletedUsers.Clear();

            // Published even when a site configuration save failed.
            _eventAggregator.GetEvent<UserListChangedEvent>().Publish(new UserListChangedEventArgs());
        }

        public void LoadConfiguration()
        { 
            // A fresh container replaces the old one, so unsaved additions are lost as well.
            this.UserConfigurationOptions = new UserConfiguration();
            this._deletedUsers.Clear();

            this._siteModel = this._siteManager.LoadConfiguration();

            foreach (var user in this._userManager.GetAllUsers())
            {
                var userConfigurationItem = new UserConfigurationItem();
                userConfigurationItem.AttachUserModel(user);
                
                // A missing or empty default GUID marks no item; for example, Guid.Empty in the
                // site configuration leaves every IsDefault false.
                if (_siteModel.DefaultUserGuid != null &&
                     _siteModel.DefaultUserGuid != Guid.Empty &&
                     _siteModel.DefaultUserGuid == user.Guid)
                {
                    userConfigurationItem.IsDefault = true;
                }

                this.UserConfigurationOptions.UserConfigurationItems.Add(userConfigurationItem);
            }
        }

        private object CreateLayoutableView()
        {
            var view =
                _layoutManager.CreateLayoutableView<IUserSettingsConfigView, IUserSettingsConfigViewModel, IUserSettingsConfigModel>(
                    ContextCategory.UserSettingsConfig, this);
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, string.Empty);

            return view.View;
        }

        private void TrimPartsOfName(IUserModel userModel)
        {
            // Trimming needs all three parts to be non-null.
            userModel.Degree = userModel.Degree.Trim();
            userModel.FirstName = userModel.FirstName.Trim();
            userModel.LastName = userModel.LastName.Trim();
        }
    }
}
