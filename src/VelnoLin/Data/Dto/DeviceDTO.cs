/*
 * Carries one device's identifier, type, name, location and hardware sets as a data contract, so
 * each DataMember property is read or written by the serializer. The rest of the object's state
 * comes from ActiveDtoStandardBase. The constructor runs the PostConstructor hook and then gives
 * HardwareSets an empty list.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{	
	///<summary>
	/// Object of type 'Device'.
	///</summary>
	[DataContractAttribute]
	public partial class DeviceDto : ActiveDtoStandardBase
	{
		#region Public Properties
	
		string _DeviceUid;
		[DataMemberAttribute()]
		public virtual string DeviceUid
		{
			get
			{
				return this._DeviceUid;
			}
			set
			{
				// The equality check only skips storing an equal string; the setter does nothing
				// else, so null or a repeated value is simply stored.
				if(_DeviceUid != value)
				{
					_DeviceUid = value;
				}
			}
		}
		
		string _DeviceType;
		[DataMemberAttribute()]
		public virtual string DeviceType
		{
			get
			{
				return this._DeviceType;
			}
			set
			{
				if(_DeviceType != value)
				{
					_DeviceType = value;
				}
			}
		}
		
		
		private IList<HardwareSetDto> _HardwareSets;
		[DataMemberAttribute()]
		public virtual IList<HardwareSetDto> HardwareSets
		{
			get
			{
				return this._HardwareSets;
			}
			set
			{
				this._HardwareSets = value;
			}
		}		
	
		string _Name;
		[DataMemberAttribute()]
		public virtual string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if(_Name != value)
				{
					_Name = value;
				}
			}
		}
		
		string _Location;
		[DataMemberAttribute()]
		public virtual string Location
		{
			get
			{
				return this._Location;
			}
			set
			{
				if(_Location != value)
				{
					_Location = value;
				}
			}
		}
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// A hook the constructor calls before it sets its own defaults; without an implementation
		/// the call is left out.
		/// </summary>
		partial void PostConstructor();
		
		public DeviceDto() : base()
		{
			PostConstructor();
			// This runs after the hook, so it replaces any list the hook put here. New instances
			// can be added to without a null check.
			this.HardwareSets = new List<HardwareSetDto>();
		}
		
		#endregion
	}
}
