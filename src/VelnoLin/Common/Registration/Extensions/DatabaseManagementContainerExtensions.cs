namespace VelnoLin.Common.Registration.Extensions
{
    using Data.Management.NHibernate;
    using Data.Management.NHibernate.Contracts;
    using Infrastructure.DatabaseManagement;
    using Infrastructure.DatabaseManagement.Contracts;
    using Tools.Extensions.Container.Contracts;

    /// <summary>
    /// Extensions to the <see cref="IFenterixContainer"/> for facilitating Database Management.
    /// </summary>
    public static class DatabaseManagementContainerExtensions
    {
        /// <summary>
        /// Registers Database Management Types into the container, such as an <see cref="IHibernateConfigurationLocator"/>.
        /// </summary>
        /// <param name="container">The container to register Database Management Types into.</param>
        /// <returns>The same container this extension belongs to.</returns>
        public static IFenterixContainer RegisterDatabaseManagementTypes(this IFenterixContainer container)
        {
            // container registrations that are strictly manual
            container.Fluent(configuration =>
            {
                // Resolves to the locator's existing static instance rather than a container-built
                // one, so the container and static callers share one object.
                configuration.Register<IHibernateConfigurationLocator>(() => HibernateConfigurationLocator.Instance).SetRole<IHibernateConfigurationLocator>().Singleton();
            });

            container.RegisterSingletonInstance<IDatabaseDescriptorProtector, DatabaseDescriptorProtector>();
            container.RegisterSingletonInstance<IDatabaseDescriptorReader, DatabaseDescriptorReaderWriter>();
            // Reader and writer map to the same class; whether they share one instance depends on
            // how the container handles separate singleton registrations.
            container.RegisterSingletonInstance<IDatabaseDescriptorWriter, DatabaseDescriptorReaderWriter>();
            container.RegisterSingletonInstance<IDatabaseDescriptorManager, DatabaseDescriptorManager>();
            container.RegisterSingletonInstance<IConfigurationUnprotector, ConfigurationUnprotector>();

            // The static accessors defer to the container through a delegate, so they must run
            // after the registrations above and only resolve when first used.
            DatabaseDescriptorManager.SetInstance(container.Resolve<IDatabaseDescriptorManager>);
            ConfigurationUnprotector.SetInstance(container.Resolve<IConfigurationUnprotector>);

            // Returns the same container so calls can be chained.
            return container;
        }
    }
}
