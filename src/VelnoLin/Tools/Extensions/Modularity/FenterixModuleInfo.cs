/*
 * Describes a Prism module with extra loading metadata: the roles it is included in, an optional
 * load order and a legacy flag. Both constructors leave the module on demand with no roles, and
 * ToString renders everything as one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Modularity;

namespace VelnoLin.Tools.Extensions.Modularity
{
    [Serializable]
    public class FenterixModuleInfo : ModuleInfo
    {
        public FenterixModuleInfo()
        {
            // The parameterless form marks the module as legacy with no load order, while the
            // other constructor takes both values from its caller.
            this.InitializationMode = InitializationMode.OnDemand;
            IncludeInRoles = Enumerable.Empty<ModuleExecutionContext>();
            LoadOrder = null;
            IsLegacy = true;
        }

        public FenterixModuleInfo(string name, string type, string[] dependsOn, int? loadOrder, bool isLegacy)
            : base(name, type, dependsOn)
        {
            IncludeInRoles = Enumerable.Empty<ModuleExecutionContext>();
            LoadOrder = loadOrder;
            IsLegacy = isLegacy;
            // Assigned after the base constructor has run, so on demand replaces whatever mode the
            // base left.
            this.InitializationMode = InitializationMode.OnDemand;
        }

        private IEnumerable<ModuleExecutionContext> includeInRoles;
        
        public IEnumerable<ModuleExecutionContext> IncludeInRoles
        {
            get { return includeInRoles; }
            set { includeInRoles = value; }
        }

        private int? loadOrder;
        
        public int? LoadOrder
        {
            get { return loadOrder; }
            set { loadOrder = value; }
        }

        private bool isLegacy;
        
        public bool IsLegacy
        {
            get { return isLegacy; }
            set { isLegacy = value; }
        }

        public override string ToString()
        {
            // A null LoadOrder prints as empty text after "Load order:".
            return $"Name: {ModuleName} Load order: {LoadOrder} IsLegacy: {IsLegacy}, " +
                   $"InitializationMode: {InitializationMode}, " +
                   $"Roles: {GetRoles()} " +
                   $"Ref: {Ref} " +
                   $"Type: {ModuleType}";
        }

        private string GetRoles()
        {
            // With the empty default from either constructor this yields an empty string, and two
            // roles give "A,B" from each role's ToString.
            return string.Join(",", IncludeInRoles.Select(r => r.ToString()));
        }
    }
}
