/*
 * Builds delegates that call the generic IAsyncCommandService.ExecuteAsync for a command type
 * known only at run time, so a caller holding a plain ICommand can reach the typed method. Both
 * methods check the type, close ExecuteAsync over it by reflection, build an expression tree that
 * casts the command and passes the token through, then compile it. One delegate takes the service
 * on each call, while the other holds a given service instance.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

namespace VelnoLin.Business.Provisioning.Extensions
{
    public static class AsyncCommandServiceExtensions
    {
        /// <summary>
        /// Example: for a command type T the result acts like (svc, cmd, ct) =&gt;
        /// svc.ExecuteAsync&lt;T&gt;((T)cmd, ct), and a command that is not a T throws
        /// InvalidCastException when the delegate runs. Each call compiles a new delegate.
        /// </summary>
        public static Func<IAsyncCommandService, ICommand, CancellationToken, Task> MakeCompiledExecuteAsyncMethodCall(this Type commandType)
        {
            if (!typeof(ICommand).IsAssignableFrom(commandType))
                throw new ArgumentException("The passed command type '" + commandType.Name + "' must implement ICommand");


            // GetMethod by name alone returns null when no public method matches and throws
            // AmbiguousMatchException when several do, so ExecuteAsync must stay a single method
            // on the interface.
            var executeWithCommand = typeof(IAsyncCommandService).GetMethod("ExecuteAsync")
                                     ?? throw new MissingMethodException("The interface IAsyncCommandService has not method called 'ExecuteAsync'");
            var genericMethod = executeWithCommand.MakeGenericMethod(commandType);

            if (genericMethod.GetParameters().Count() != 2)
                throw new InvalidOperationException("The method '" + genericMethod.Name + "' must have 2 parameters");

            // The service is the delegate's first parameter, typed as the interface because the
            // method was looked up there.
            var asyncCommandService = Expression.Variable(genericMethod.DeclaringType
                                                          ?? throw new NullReferenceException("The generic method '" + executeWithCommand.Name + "' has no DeclaringType"),
                                                          "asyncCommandService");

            var command = Expression.Parameter(typeof(ICommand), "command");
            var cancellationTokenParameter = Expression.Parameter(typeof(CancellationToken), "cancellationToken");

            var expressParameterExpressions = new[] { asyncCommandService, command, cancellationTokenParameter };
            
            var commandParameterConversion = Expression.Convert(command, commandType); // cast ICommand to commandType

            var methodCallExpression = Expression.Call(asyncCommandService, genericMethod, commandParameterConversion, cancellationTokenParameter);

            // Lambda infers a Func type from the parameters and the call's return type, and the
            // cast below only succeeds when that type is exactly the Func named in the signature.
            var lambdaExpression = Expression.Lambda(methodCallExpression, false,  expressParameterExpressions);

            return (Func<IAsyncCommandService, ICommand, CancellationToken, Task>)lambdaExpression.Compile();
        }


        public static Func<ICommand, CancellationToken, Task> MakeCompiledExecuteAsyncMethodCall(this Type commandType, IAsyncCommandService asyncCommandService)
        {
            if (!typeof(ICommand).IsAssignableFrom(commandType))
                throw new ArgumentException("The passed command type '" + commandType.Name + "' must implement ICommand");


            var executeWithCommand = typeof(IAsyncCommandService).GetMethod("ExecuteAsync")
                                     ?? throw new MissingMethodException("The interface IAsyncCommandService has not method called 'ExecuteAsync'");
            var genericMethod = executeWithCommand.MakeGenericMethod(commandType);

            if (genericMethod.GetParameters().Count() != 2)
                throw new InvalidOperationException("The method '" + genericMethod.Name + "' must have 2 parameters");

            var command = Expression.Parameter(typeof(ICommand), "command");
            var cancellationTokenParameter = Expression.Parameter(typeof(CancellationToken), "cancellationToken");

            var expressParameterExpressions = new[] { command, cancellationTokenParameter };

            var commandParameterConversion = Expression.Convert(command, commandType); // cast ICommand to commandType
            // The service is stored as a constant, so the compiled delegate keeps a reference to
            // that instance for as long as the delegate lives.
            var asyncCommandServiceExpression = Expression.Constant(asyncCommandService, typeof(IAsyncCommandService));

            var methodCallExpression = Expression.Call(asyncCommandServiceExpression, genericMethod, commandParameterConversion, cancellationTokenParameter);

            var lambdaExpression = Expression.Lambda(methodCallExpression, false, expressParameterExpressions);

            return (Func<ICommand, CancellationToken, Task>)lambdaExpression.Compile();
        }
    }

}
