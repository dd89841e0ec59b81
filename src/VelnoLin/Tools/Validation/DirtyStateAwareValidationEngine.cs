/*
 * Caches validation results per property and reruns the base validator only for properties flagged
 * dirty. Callers mark a property with the public SetIsDirty after it changes. The next
 * ValidateAndGetErrors call for it runs base validation, stores the list and clears the flag,
 * while clean properties return the stored list. Revalidate flags and validates every property in
 * PropertyNames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VelnoLin.Tools.Validation;
public class DirtyStateAwareValidationEngine<T>(IEnumerable<string> multipleFilterProps) : StatelessValidationEngine<T>(multipleFilterProps) where T : INotifyPropertyChanged
{
    /// <summary>
    /// A missing key counts as clean, so a property never marked dirty returns its cached errors,
    /// or an empty list if it was never validated.
    /// </summary>
    private readonly Dictionary<string, bool> _dirtyStates = [];
    private readonly Dictionary<string, List<string>> _validationErrors = [];

    public bool GetIsDirty(string propertyName)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            return false;
        }

        if (_dirtyStates.ContainsKey(propertyName))
        {
            return _dirtyStates[propertyName];
        }

        return false;
    }

    private void SetIsDirty(string propertyName, bool value)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            return;
        }

        _dirtyStates[propertyName] = value;
    }

    public void SetIsDirty(string propertyName)
    {
        SetIsDirty(propertyName, true);
    }

    private IEnumerable<string> GetValidationErrors(string propertyName)
    {
        if (string.IsNullOrWhiteSpace(propertyName) || !_validationErrors.ContainsKey(propertyName))
        {
            return new List<string>();
        }

        return _validationErrors[propertyName];
    }

    private void SetValidationError(string propertyName, List<string> value)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            return;
        }

        _validationErrors[propertyName] = value;
    }

    public override string ValidateAndGetError(T instance, string propertyName)
    {
        return string.Join(Environment.NewLine, ValidateAndGetErrors(instance, propertyName));
    }

    public override IEnumerable<string> ValidateAndGetErrors(T instance, string propertyName)
    {
        var isDirty = GetIsDirty(propertyName);
        if (!isDirty)
        {
            // A clean property returns cached errors without looking at the instance, even if a
            // different instance is passed than the one last validated.
            return GetValidationErrors(propertyName);
        }

        var errors = base.ValidateAndGetErrors(instance, propertyName)
                         .ToList();

        SetValidationError(propertyName, errors);
        // The flag is cleared after the list is stored, so repeated calls reuse that list until
        // SetIsDirty is called again.
        SetIsDirty(propertyName, false);

        return errors;
    }

    public override bool HasValidationErrors(T instance, string propertyName)
    {
        return ValidateAndGetErrors(instance, propertyName).Any();
    }

    public override bool HasValidationErrors(T instance)
    {
        // Any stops at the first property with errors, so later dirty properties stay dirty and
        // unvalidated.
        return PropertyNames.Any(prop => {
            var hasErrors = ValidateAndGetErrors(instance, prop)
                           .Any();
            return hasErrors;
        });
    }

    public override void Revalidate(T instance)
    {
        foreach (var prop in PropertyNames)
        {
            SetIsDirty(prop);

            ValidateAndGetErrors(instance, prop);
        }
    }
}
