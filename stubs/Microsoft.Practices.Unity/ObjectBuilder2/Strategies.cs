// Stand-in for the ObjectBuilder2 strategy types of Unity 2/3 (Microsoft.Practices.ObjectBuilder2) and its
// UnityBuildStage: what the code's container extensions implement and call. The strategies run for real inside the
// served Unity 5 build pipeline (see UnityContainer); policies, build plans and the rest of ObjectBuilder2 are not here.
using System;

namespace Microsoft.Practices.ObjectBuilder2
{
    /// <summary>The key of one build: the type being built and the registration name.</summary>
    public class NamedTypeBuildKey
    {
        public NamedTypeBuildKey(Type type, string name)
        {
            Type = type;
            Name = string.IsNullOrEmpty(name) ? null : name;
        }

        public Type Type { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>What a strategy sees of one build or teardown.</summary>
    public interface IBuilderContext
    {
        object BuildKey { get; }

        object Existing { get; set; }
    }

    /// <summary>One step of the build chain; PreBuildUp runs in stage order, PostBuildUp in reverse.</summary>
    public interface IBuilderStrategy
    {
        void PreBuildUp(IBuilderContext context);

        void PostBuildUp(IBuilderContext context);

        void PreTearDown(IBuilderContext context);

        void PostTearDown(IBuilderContext context);
    }

    /// <summary>A strategy whose steps do nothing until overridden.</summary>
    public abstract class BuilderStrategy : IBuilderStrategy
    {
        public virtual void PreBuildUp(IBuilderContext context)
        {
        }

        public virtual void PostBuildUp(IBuilderContext context)
        {
        }

        public virtual void PreTearDown(IBuilderContext context)
        {
        }

        public virtual void PostTearDown(IBuilderContext context)
        {
        }
    }

    /// <summary>The strategies of a container, each added at a stage.</summary>
    public class StagedStrategyChain<TStageEnum>
    {
        private readonly Action<IBuilderStrategy, TStageEnum> _add;

        internal StagedStrategyChain(Action<IBuilderStrategy, TStageEnum> add)
        {
            _add = add;
        }

        public void Add(IBuilderStrategy strategy, TStageEnum stage)
        {
            _add(strategy, stage);
        }
    }

    internal sealed class BuilderContext : IBuilderContext
    {
        internal BuilderContext(Type type, string name, object existing)
        {
            BuildKey = new NamedTypeBuildKey(type, name);
            Existing = existing;
        }

        public object BuildKey { get; private set; }

        public object Existing { get; set; }
    }
}

namespace Microsoft.Practices.Unity.ObjectBuilder
{
    /// <summary>The stages of a build, in the order they run.</summary>
    public enum UnityBuildStage
    {
        Setup,
        TypeMapping,
        Lifetime,
        PreCreation,
        Creation,
        Initialization,
        PostInitialization
    }
}
