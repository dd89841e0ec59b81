using System.Collections.Generic;
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    [DataContract]
	public class UserDto : DtoStandardBase
	{
		#region Private Variables
		/// <summary>
		/// The Roles setter stores the given sequence as is, without copying it.
		/// </summary>
		private IEnumerable<RoleDto> _roles;
		private string _degree;
        private string _lastName;
        private string _firstName;
		private bool _isActive;
        private bool _isVisible;
		private string _password;
		#endregion Private Variables
		#region Constructors
		/// <summary>
		/// New users start active. DataContractSerializer skips this constructor, so a received
		/// user that lacks IsActive gets false.
		/// </summary>
		public UserDto()
		{
			// --> Initialize sets here

			_roles = new List<RoleDto>();
			IsActive = true;
		}
		#endregion Constructors

		#region Public Properties
		[DataMember]
		public virtual string FirstName
		{
			// The name, degree and role getters replace null with an empty value and store it, so
			// they never return null, even after null was set.
			get { return _firstName ?? (_firstName = string.Empty); }
			set { _firstName = value; }
		}

		/// <summary>
		/// The user's last or family name. 
		/// You can NOT uniquely identify a user by last name.
		/// </summary>
		[DataMember]
		public virtual string LastName
		{
			get { return _lastName ?? (_lastName = string.Empty); }
			set { _lastName = value; }
		}

		/// <summary>
		/// The user's degree. 
		/// If the user has none, this value is empty.
		/// </summary>
		[DataMember]
		public virtual string Degree
		{
			get { return _degree ?? (_degree = string.Empty); }
			set { _degree = value; }
		}
        
		[DataMember]
		public virtual bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		/// <summary>
		/// The List of roles a user is part of. 
		/// If a user is no part of any role, this value is empty.
		/// </summary>
		[DataMember]
		public virtual IEnumerable<RoleDto> Roles
		{
			get { return _roles ?? (_roles = new List<RoleDto>()); }
			set { _roles = value; }
		}

        [DataMember]
        public virtual bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        [DataMember]
        public virtual string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        #endregion Public Properties
    }
}
