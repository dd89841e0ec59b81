/*
 * Supplies Unity with Func delegates built on request: when a System Func with at least one
 * argument is requested, a delegate is compiled and set as the build result. Calling it resolves
 * the concrete type mapped for the Func's result type, passing each argument as a
 * ParameterOverride for the constructor parameter it was matched to by type, with same-typed
 * arguments bound in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace VelnoLin.Tools.Extensions.Container.DelegateFactories
{
    internal class DelegateFactory : BuilderStrategy
    {
        /// <summary>
        /// Supplies the container that every generated delegate captures and resolves from.
        /// </summary>
        private readonly ExtensionContext _extensionContext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="extensionContext"></param>
        public DelegateFactory(ExtensionContext extensionContext)
        {
            _extensionContext = extensionContext;
        }

        /// <inheritdoc />
        public override void PreBuildUp(IBuilderContext context)
        {
            var key = (NamedTypeBuildKey)context.BuildKey;
            var delegateType = key.Type;
            // Only core-library Func types pass these checks; fewer than two generic arguments
            // means a Func with no parameters, which this strategy skips.
            if (delegateType.Assembly != typeof(object).Assembly)
            {
                return;
            }

            if (delegateType.Name.StartsWith("Func`") == false)
            {
                return;
            }

            if (delegateType.Namespace != "System")
            {
                return;
            }

            if (delegateType.GetGenericArguments().Count() < 2)
            {
                return;
            }

            context.Existing = GetDelegate(delegateType);
        }

        private Delegate GetDelegate(Type delegateType)
        {
            var container = _extensionContext.Container;
            var method = delegateType.GetMethod("Invoke");
            var funcParameters = method.GetParameters();
            var funcReturnType = method.ReturnType;

            var registrations = container.Registrations;
            #pragma warning disable 618
            // The first registration whose registered or mapped type equals the Func's result type
            // decides the concrete type, so an interface result resolves to its mapped class.
            var returnType = registrations.FirstOrDefault(registrations => registrations.RegisteredType == funcReturnType || registrations.MappedToType == funcReturnType)?.MappedToType;
            #pragma warning restore 618

            if (returnType == null)
            {
                throw new Exception($"The Func type {funcReturnType} cannot be found in the container.");
            }

            // The argument types are followed by the result type, keeping repeated types.
            var funcType = Expression.GetFuncType(funcParameters.Select(parameterInfo => parameterInfo.ParameterType).Concat(new[] { returnType }).ToArray());
            var parameterExpressions = funcParameters.Select(parameterInfo => Expression.Parameter(parameterInfo.ParameterType, parameterInfo.Name)).ToList();

            var parameterOverrideCtor = typeof(ParameterOverride).GetConstructor(new[] { typeof(string), typeof(object) });
            if (parameterOverrideCtor == null)
            {
                throw new InvalidOperationException("Constructor ParameterOverride(string,object) not found on Type Microsoft.Practices.Unity.ParameterOverride");
            }

            // A constructor parameter is kept only while its type has appeared fewer times than
            // the Func has arguments of that type; a constructor qualifies when exactly as many
            // remain as the Func has arguments. Example: Func<string,int,Foo> with Foo(string a,
            // ILogger l, int b) keeps a and b, two in all, so it matches.
            var ctors = returnType.GetConstructors().Select(constructorInfo => constructorInfo.GetParameters().Where((parameterInfo, index) => constructorInfo.GetParameters().Take(index).Count(p => p.ParameterType == parameterInfo.ParameterType) < funcParameters.Count(p => p.ParameterType == parameterInfo.ParameterType)).ToList());
            var ctor = ctors.FirstOrDefault(parameterInfos => parameterInfos.Count() == funcParameters.Count());
            if (ctor == null)
            {
                throw new Exception("No constructor found that matches the func parameter.");
            }

            var parameterOverrides = ctor.Select((param, index) =>
            {
                // Same-typed arguments bind in order: for Func<string,string,Foo> and Foo(string
                // name, string title), name gets the first argument and title the second, because
                // the index counts earlier kept parameters of that type.
                var argument = parameterExpressions.Where(p => p.Type == param.ParameterType).ElementAt(ctor.Take(index).Count(p => p.ParameterType == param.ParameterType));
                return Expression.Convert(
                    Expression.New(parameterOverrideCtor,
                        Expression.Constant(param.Name, typeof(string)), Expression.Convert(argument, typeof(object))),
                    typeof(ResolverOverride));
            }).Cast<Expression>().ToList();

            var resolveMethod = typeof(IUnityContainer).GetMethod("Resolve", new[] { typeof(Type), typeof(string), typeof(ResolverOverride[]) });
            var containerConst = Expression.Constant(container);
            // A null name resolves the default registration, with overrides naming constructor
            // parameters.
            var call = Expression.Call(containerConst, resolveMethod, new Expression[] { Expression.Constant(returnType, typeof(Type)), Expression.Constant(null, typeof(string)), Expression.NewArrayInit(typeof(ResolverOverride), parameterOverrides) });
            var convert = Expression.Convert(call, returnType);

            var @delegate = Expression.Lambda(funcType, convert, parameterExpressions).Compile();
            // The compiled lambda returns the concrete type, so its Invoke is bound as the
            // requested Func type.
            return Delegate.CreateDelegate(delegateType, @delegate, "Invoke");

        }
    }
}
