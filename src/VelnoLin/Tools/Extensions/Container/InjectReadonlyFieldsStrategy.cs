using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// Build strategy that initializes <see cref="InAttribute"/>-decorated fields.
    /// </summary>
    public class InjectReadonlyFieldsStrategy : IBuilderStrategy
    {
        private readonly IUnityContainer _container;
        /// <summary>
        /// Keyed by concrete runtime type; all reads and writes of the dictionary are done
        /// under a lock on it.
        /// </summary>
        private readonly Dictionary<Type, List<FieldInfo>> _fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>
        /// Create a new <see cref="InjectReadonlyFieldsStrategy"/>.
        /// </summary>
        /// <param name="container">Container used to resolve the field values.</param>
        public InjectReadonlyFieldsStrategy(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Method called before the build starts.
        /// </summary>
        /// <param name="context">Current build context.</param>
        public void PreBuildUp(IBuilderContext context)
        {
            // Existing must already hold the created object when this runs; a null value would
            // throw here.
            var type = context.Existing.GetType();
            List<FieldInfo> fields;
            bool cached;
            lock (_fieldCache) cached = _fieldCache.TryGetValue(type, out fields);
            if (!cached)
            {
                fields = new List<FieldInfo>();

                var currentType = type;

                // GetFields does not return private fields declared on base types, so each class
                // up the hierarchy is scanned on its own.
                while (currentType != null)
                {
                    fields.AddRange(currentType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                                               .Where(fieldInfo => fieldInfo.GetCustomAttributes(false).OfType<InAttribute>().Any()));

                    currentType = currentType.BaseType;
                }

                lock (_fieldCache) _fieldCache[type] = fields.ToList();
            }

            // Each marked field is set through reflection, which also works for readonly fields;
            // every field is resolved again on each build, so non-singleton services give new
            // instances each time.
            fields.ForEach(fieldInfo => fieldInfo.SetValue(context.Existing, _container.Resolve(fieldInfo.FieldType)));
        }

        /// <summary>
        /// Method called after the build is complete.
        /// </summary>
        /// <param name="context">Current build context.</param>
        public void PostBuildUp(IBuilderContext context)
        {
        }

        /// <summary>
        /// Method called before tear down.
        /// </summary>
        /// <param name="context">Current tear down context.</param>
        public void PreTearDown(IBuilderContext context)
        {
        }

        /// <summary>
        /// Method called after tear down.
        /// </summary>
        /// <param name="context">Current tear down context.</param>
        public void PostTearDown(IBuilderContext context)
        {
        }
    }
}
