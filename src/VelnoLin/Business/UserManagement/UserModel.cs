/*
 * Wraps a user data object so business code reads and writes its fields through properties.
 * UserDto must be assigned before any other member is used, since every property reads it
 * directly. The user manager passed to the constructor converts roles between data and enum form.
 * Equality compares the wrapped data objects with one comparer that is built once for the class.
 */
using JetBrains.Annotations;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Dependency.Attributes;
using System;
using System.Collections.Generic;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using System.Linq;

namespace VelnoLin.Business.UserManagement;

/// <summary>
/// IUserModel represents the business logic contract.
/// </summary>
[UsedImplicitly]
public sealed class UserModel : IUserModel
{
    /// <summary>
    /// Used only for role conversions. The constructor casts the injected manager, so a manager
    /// that does not also implement the internal contract throws InvalidCastException at
    /// construction.
    /// </summary>
    private readonly IUserManagerInternal _userManagerInternal;
    private static readonly ComparerFactory.ComparerDelegate<UserDto> _dtoComparer;
    private UserDto _userDto;

    /// <summary>
    /// The container builds the model with the registered user manager, which is the internal one.
    /// </summary>
    public UserModel(IUserManager userManager)
    {
        _userManagerInternal = (IUserManagerInternal)userManager;
    }

    public UserDto UserDto
    {
        get => _userDto;
        set => _userDto = value;
    }
    /// <summary>
    /// for internal use only
    /// </summary>
    public bool IsTransient => UserDto.Key == 0;
    public string FullName => DtoExtensions.FullName(UserDto);
    public string Degree
    {
        get => UserDto.Degree;
        set => UserDto.Degree = value;
    }
    public string FirstName
    {
        get => UserDto.FirstName;
        set => UserDto.FirstName = value;
    }
    public Guid Guid
    {
        get => UserDto.Guid;
        set => UserDto.Guid = value;
    }
    public bool IsActive
    {
        get => UserDto.IsActive;
        set => UserDto.IsActive = value;
    }
    public string LastName
    {
        get => UserDto.LastName;
        set => UserDto.LastName = value;
    }
    /// <summary>
    /// Roles for user.
    /// </summary>
    public IEnumerable<RoleNames> Roles
    {
        // Each read builds a new list, so changes to the returned sequence do not reach the data
        // object.
        get => UserDto.Roles.Select(_userManagerInternal.DtoToEnum).ToList();
        set => UserDto.Roles = value.Select(_userManagerInternal.EnumToDto).ToList();
    }
    public int Key => UserDto.Key;
    public string Password
    {
        get => UserDto.Password;
        // Empty string and null both store null, so assigning "" clears the password.
        set => UserDto.Password = !string.IsNullOrEmpty(value) ? value : null;
    }
    public bool IsVisible
    {
        get => UserDto.IsVisible;
        set => UserDto.IsVisible = value;
    }
    /// <summary>
    /// Overriden method from base class.
    /// </summary>
    public override bool Equals(object other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return other is UserModel model && Equals(model);
    }
    private bool Equals(UserModel other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        // When both models hold the same data object they count as equal without calling the
        // comparer; otherwise the comparer built in the static constructor decides.
        return ReferenceEquals(UserDto, other.UserDto) || _dtoComparer(UserDto, other.UserDto);
    }
    /// <summary>
    /// The hash uses only the Guid, so models whose data objects share a Guid hash alike.
    /// </summary>
    public override int GetHashCode() => Guid.GetHashCode();
    public override string ToString() => FullName;
    static UserModel() => _dtoComparer = ComparerFactory.BuildComparer<UserDto>();
}
