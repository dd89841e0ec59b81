using System;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Logging extensions for <see cref="ILogger"/>.
    /// </summary>
    public static class LoggerExtensions
    {
        #region IBaseResponse

        /// <summary>
        /// Logs the <see cref="IBaseResponse"/>. Included messages and hints will be logged with the appropriate severity. If succeeded is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="response">Base response.</param>
        public static void Log(this ILogger logger, IBaseResponse response)
        {
            // A null response logs nothing at all, not even a placeholder line, unlike a null
            // request, which still yields a log entry.
            if (response == null)
            {
                return;
            }

            if (response.Succeeded)
            {
                logger.InfoFormat("{0} succeeded: True.", ConstructTypeName(response));
            }
            else
            {
                logger.ErrorFormat("{0} succeeded: False.", ConstructTypeName(response));
            }

            // The error descriptor is logged on both branches, so a failed response with error
            // code 0 still produces an information line for the code.
            logger.Log(response.ErrorDescriptor);

            // Hints are written after the success line and the codes, in their stored order, so
            // they read as detail of the result above them.
            foreach (Hint hint in response.Hints)
            {
                HintCategory hintCategory = hint.Category;

                switch (hintCategory)
                {
                    case HintCategory.Info:
                        logger.Info(hint.Message);
                        break;
                    case HintCategory.Warning:
                        logger.Warn(hint.Message);
                        break;
                    case HintCategory.Error:
                        logger.Error(hint.Message);
                        break;
                    // Categories outside the three known values are logged as errors, so an
                    // unmapped category is never dropped or under-reported.
                    default:
                        logger.Error(hint.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Logs the <see cref="IRequest"/>. Included messages and hints will be logged with the appropriate severity. If succeeded is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="request">Request.</param>
        /// <param name="response">Base response.</param>
        public static void Log(this ILogger logger, IRequest request, IBaseResponse response)
        {
            // The request is always logged before the response, even when the response is null and
            // nothing further is written.
            logger.Info(request.ToLogMessage());
            logger.Log(response);
        }

        /// <summary>
        /// Logs the <see cref="IBaseResponse"/>. Included messages, hints and the additionalHint will be logged with the appropriate severity. If succeeded is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="response">Base response.</param>
        /// <param name="additionalHint">Additional hint that should be logged.</param>
        public static void Log(this ILogger logger, IBaseResponse response, Hint additionalHint)
        {
            HintCategory category;

            // The null check comes before the hint is read, so a null response suppresses the
            // additional hint as well.
            if (response == null)
            {
                return;
            }

            // The additional hint is written before the response, so it appears ahead of the
            // success line rather than among the response's own hints.
            category = additionalHint.Category;

            switch (category)
            {
                case HintCategory.Info:
                    logger.Info(additionalHint.Message);
                    break;
                case HintCategory.Warning:
                    logger.Warn(additionalHint.Message);
                    break;
                case HintCategory.Error:
                    logger.Error(additionalHint.Message);
                    break;
                default:
                    logger.Error(additionalHint.Message);
                    break;
            }

            logger.Log(response);
        }

        /// <summary>
        /// Logs the <see cref="IRequest"/>. Included messages, hints and the additionalHint will be logged with the appropriate severity. If succeeded is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="request">Request.</param>
        /// <param name="response">Base response.</param>
        /// <param name="additionalHint">Additional hint that should be logged.</param>
        public static void Log(this ILogger logger, IRequest request, IBaseResponse response, Hint additionalHint)
        {
            logger.Info(request.ToLogMessage());
            logger.Log(response, additionalHint);
        }

        /// <summary>
        /// Logs the <see cref="IBaseResponse"/>. Included messages and hints will be logged with the appropriate severity. If succeeded is false, an additional error message is written. Additional custom message will be written to log.
        /// </summary> 
        /// <param name="logger">Logger.</param>
        /// <param name="response">Base response.</param>
        /// <param name="message">Custom message to be logged.</param>
        public static void Log(this ILogger logger, IBaseResponse response, string message)
        {
            if (response == null)
            {
                return;
            }

            // An empty or whitespace message is skipped, so no blank information line is written.
            if (string.IsNullOrWhiteSpace(message))
            {
                logger.Log(response);
                return;
            }

            // The custom message is always logged as information, whatever the outcome of the
            // response.
            logger.Info(message);
            logger.Log(response);
            return;
        }

        /// <summary>
        /// Logs the <see cref="IRequest"/>. Included messages, hints and the additionalHint will be logged with the appropriate severity. If succeeded is false, an additional error message is written. Additional custom message will be written to log.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="request">Request.</param>
        /// <param name="response">Base response.</param>
        /// <param name="message">Custom message to be logged.</param>
        public static void Log(this ILogger logger, IRequest request, IBaseResponse response, string message)
        {
            logger.Info(request.ToLogMessage());
            logger.Log(response, message);
        }

        #endregion

        #region ErrorDescriptor

        /// <summary>
        /// Logs the <see cref="ErrorDescriptor"/>. Logs as error when ErrorCode is not 0, otherwise as information.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="errorDescriptor">The ErrorDescriptor.</param>
        public static void Log(this ILogger logger, ErrorDescriptor errorDescriptor)
        {
            // Only an error code of exactly 0 counts as success; any other value, negative ones
            // included, is logged as an error.
            if (errorDescriptor.ErrorCode == 0)
            {
                logger.InfoFormat("Component code: '{0}'. Error code: '{1}'.", errorDescriptor.ComponentCode, errorDescriptor.ErrorCode);
                return;
            }

            logger.ErrorFormat("Component code: '{0}'. Error code: '{1}'.", errorDescriptor.ComponentCode, errorDescriptor.ErrorCode);
        }

        /// <summary>
        /// Logs the <see cref="IRequest"/> and <see cref="ErrorDescriptor"/>. The ErrorDescriptor is logged as error when ErrorCode is not 0, otherwise as information.
        /// </summary> 
        /// <param name="logger">Logger.</param>
        /// <param name="request">Request.</param>
        /// <param name="errorDescriptor">The ErrorDescriptor.</param>
        public static void Log(this ILogger logger, IRequest request, ErrorDescriptor errorDescriptor)
        {
            logger.Info(request.ToLogMessage());
            logger.Log(errorDescriptor);
        }

        #endregion

        #region IUserResponse

        /// <summary>
        /// Logs the <see cref="IUserResponse"/>. The message will be logged with the appropriate severity depending if the value is true or false. If response.Result is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="response">User response.</param>
        public static void Log(this ILogger logger, IUserResponse response)
        {
            if (response == null)
            {
                return;
            }

            // The result comes from GetResult rather than a property, and it decides the severity
            // of both the result line and the message.
            if (response.GetResult())
            {
                logger.Info(string.Format("{0} result: True.", ConstructTypeName(response)));

                if (!string.IsNullOrWhiteSpace(response.Message))
                {
                    logger.Info(response.Message);
                }

                return;
            }

            logger.Error(string.Format("{0} result: False.", ConstructTypeName(response)));

            // On failure the message is logged as an error, matching the result line; a blank
            // message adds nothing.
            if (string.IsNullOrWhiteSpace(response.Message)) return;

            logger.Error(response.Message);
        }

        /// <summary>
        /// Logs the <see cref="IRequest"/>. The message will be logged with the appropriate severity depending if the value is true or false. If response.Result is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="request">Request.</param>
        /// <param name="response">User response.</param>
        public static void Log(this ILogger logger, IRequest request, IUserResponse response)
        {
            logger.Info(request.ToLogMessage());
            logger.Log(response);
        }

        /// <summary>
        /// Logs the <see cref="IUserResponse"/>. The message will be logged with the appropriate severity depending if the value is true or false. Included additionalHint will be logged with the appropriate severity. If response.Result is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="response">User response.</param>
        /// <param name="additionalHint">Additional hint that should be logged.</param>
        public static void Log(this ILogger logger, IUserResponse response, Hint additionalHint)
        {
            HintCategory category;

            // As with the base response overload, a null user response also suppresses the
            // additional hint.
            if (response == null)
            {
                return;
            }

            category = additionalHint.Category;

            switch (category)
            {
                case HintCategory.Info:
                    logger.Info(additionalHint.Message);
                    break;
                case HintCategory.Warning:
                    logger.Warn(additionalHint.Message);
                    break;
                case HintCategory.Error:
                    logger.Error(additionalHint.Message);
                    break;
                default:
                    logger.Error(additionalHint.Message);
                    break;
            }

            logger.Log(response);
        }

        /// <summary>
        /// Logs the <see cref="IRequest"/>. The message will be logged with the appropriate severity depending if the value is true or false. Included additionalHint will be logged with the appropriate severity. If response.Result is false, an additional error message is written.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="request">Request.</param>
        /// <param name="response">User response.</param>
        /// <param name="additionalHint">Additional hint that should be logged.</param>
        public static void Log(this ILogger logger, IRequest request, IUserResponse response, Hint additionalHint)
        {
            logger.Info(request.ToLogMessage());
            logger.Log(response, additionalHint);
        }

        /// <summary>
        /// Logs the <see cref="IUserResponse"/>. The message will be logged with the appropriate severity depending if the value is true or false. If response.Result is false, an additional error message is written. Additional custom message will be written to log.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="response">User response.</param>
        /// <param name="message">Custom message to be logged.</param>
        public static void Log(this ILogger logger, IUserResponse response, string message)
        {
            if (response == null)
            {
                return;
            }

            // A blank custom message falls through to the plain overload, so it never produces an
            // empty entry.
            if (string.IsNullOrWhiteSpace(message))
            {
                logger.Log(response);
                return;
            }

            logger.Info(message);
            logger.Log(response);
        }

        /// <summary>
        /// Logs the <see cref="IRequest"/>. The message will be logged with the appropriate severity depending if the value is true or false. If response.Result is false, an additional error message is written. Additional custom message will be written to log.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="request">Request.</param>
        /// <param name="response">User response.</param>
        /// <param name="message">Custom message to be logged.</param>
        public static void Log(this ILogger logger, IRequest request, IUserResponse response, string message)
        {
            logger.Info(request.ToLogMessage());
            logger.Log(response, message);
        }
        #endregion

        /// <summary>
        /// Builds a readable type name of the response, including the first generic argument.
        /// </summary>
        /// <param name="response">Response.</param>
        /// <returns>Type name.</returns>
        private static string ConstructTypeName(object response)
        {
            Type type = response.GetType();
            Type[] genericArguments = type.GetGenericArguments();

            // Non-generic types keep their plain name, for example "UserResponse".
            if (genericArguments.Length == 0)
            {
                return type.Name;
            }

            string typeName = type.Name;

            // Only a single-parameter arity suffix is removed; a type with two generic parameters
            // keeps "`2" and shows only its first argument, for example "Pair`2<String>".
            if (typeName.EndsWith("`1"))
            {
                typeName = typeName.Replace("`1", string.Empty);
            }

            // Only the argument's simple name is used, so a response of type Response`1 over
            // List<int> is rendered as "Response<List`1>".
            return string.Format("{0}<{1}>", typeName, genericArguments[0].Name);
        }
    }
}
