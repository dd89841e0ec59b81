/*
 * Registers media and volume loaders and savers in an IFenterixContainer. Each is registered under
 * its contract interface and keyed by the concrete type's short class name, so several
 * implementations of one interface can be registered side by side.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
	public static class FenterixContainerExtensions
	{
		public static void RegisterMediaSaver<TSaver>(this IFenterixContainer container) where TSaver : IMediaBaseModelSaver
		{
			// Type.Name leaves out the namespace, so two implementations with the same short name
			// in different namespaces get the same key.
			string className = typeof(TSaver).Name;
			container.Register<IMediaBaseModelSaver, TSaver>(className);
		}

		public static void RegisterMediaLoader<TLoader>(this IFenterixContainer container) where TLoader : IMediaBaseModelLoader
		{
			string className = typeof(TLoader).Name;
			container.Register<IMediaBaseModelLoader, TLoader>(className);
		}

		public static void RegisterVolumeLoader<TLoader>(this IFenterixContainer container) where TLoader : IVolumeLoader
		{
			string className = typeof(TLoader).Name;
			container.Register<IVolumeLoader, TLoader>(className);
		}

		public static void RegisterVolumeSaver<TSaver>(this IFenterixContainer container) where TSaver : IVolumeSaver
		{
			string className = typeof(TSaver).Name;
			container.Register<IVolumeSaver, TSaver>(className);
		}
	}
}
