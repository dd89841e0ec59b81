/*
 * Writes info-level log lines marking the stages of a provisioning run: the job, job steps,
 * transition steps and wizard steps. Prefixes of repeated characters tell the levels apart: ten
 * asterisks around the job start, fifteen equals signs for displaying a wizard step, and five for
 * transition and job steps. Starting and done messages form pairs that bracket a stage when called
 * in that order. Methods that take a response pass it to logger.Log next to the message.
 */
namespace VelnoLin.Business.Provisioning.Extensions;

using VelnoLin.Tools.Extensions.Logging.Contracts;

using VelnoLin.Services.Core;

[JetBrains.Annotations.PublicAPI]
public static class LoggerExtensions
{
    public static void LogRegisteredPrototypeNotFound(this ILogger logger, string stepName) =>
        logger.InfoFormat("Unable to find registered wizard step prototype '{0}'.", stepName);

    /// <summary>
    /// The prefix is fifteen equals signs and an arrow; for stepName "Login" this writes
    /// "===============&gt; Displaying wizard step 'Login'."
    /// </summary>
    public static void LogDisplayingWizardStep(this ILogger logger, string stepName) =>
        logger.InfoFormat("{0}> Displaying wizard step '{1}'.", new string('=', 15),
                          stepName);

    public static void LogEnteringWizardStepIsStarting(this ILogger logger,
                                                       string       stepName) =>
        logger.InfoFormat("Entering wizard step '{0}' is starting.", stepName);

    /// <summary>
    /// The message comes first and the response second, so the result details follow the line that
    /// names the step.
    /// </summary>
    public static void LogEnteringWizardStepYieldedResult(this ILogger        logger,
                                                          string              stepName,
                                                          IBaseResponse response)
    {
        logger.InfoFormat("Entering wizard step '{0}' yielded result.", stepName);
        logger.Log(response);
    }

    public static void LogEnteringWizardStepIsDone(this ILogger logger,
                                                   string       stepName,
                                                   IUserResponse response)
    {
        logger.InfoFormat("Wizard step '{0}' entered.", stepName);
        logger.Log(response);
    }

    public static void LogLeavingWizardStep(this ILogger logger, string stepName) =>
        logger.InfoFormat("Leaving wizard step '{0}'.", stepName);

    public static void LogLeavingWizardStepRedirected(this ILogger logger,
                                                      string       stepName) =>
        logger.InfoFormat("Leaving wizard step '{0}' has redirected execution.",
                          stepName);

    public static void LogWizardStepIsDone(this ILogger logger,
                                           string       stepName) =>
        logger.InfoFormat("Wizard step '{0}' is done.", stepName);

    /// <summary>
    /// For stepName "Copy" this writes "=====&gt; Transition step 'Copy' is starting."; job steps
    /// use the same five-sign prefix.
    /// </summary>
    public static void LogTransitionStepIsStarting(this ILogger logger,
                                                   string       stepName) =>
        logger.InfoFormat("{0}> Transition step '{1}' is starting.", new string('=', 5),
                          stepName);

    public static void LogTransitionStepYieldedResult(this ILogger        logger,
                                                      string              stepName,
                                                      IBaseResponse response)
    {
        logger.InfoFormat("Transition step '{0}' yielded result.", stepName);
        logger.Log(response);
    }

    public static void LogTransitionStepIsDone(this ILogger logger,
                                               string       stepName,
                                               IUserResponse response)
    {
        // The response is logged before the closing "<=====" marker so that the marker ends the
        // step's output; the job step and job done methods keep the same order.
        logger.Log(response);
        logger.InfoFormat("<{0} Transition step '{1}' is done.", new string('=', 5),
                          stepName);
    }

    /// <summary>
    /// The whole message is built by concatenation and no format arguments are passed; it contains
    /// no braces, so it has no format items.
    /// </summary>
    public static void LogJobIsStarting(this ILogger logger) =>
        logger.InfoFormat(new string('*', 10) + "> Job is starting. <" + new string('*', 10));

    public static void LogJobIsDone(this ILogger     logger,
                                    IBaseResponse response)
    {
        logger.Log(response);
        // Closes with "<" and ten equals signs rather than the asterisks used at the job start.
        logger.InfoFormat("<" + new string('=', 10) + " Job is done.");
    }

    public static void LogJobStepIsStarting(this ILogger logger,
                                            string       stepName) =>
        logger.InfoFormat("{0}> Job step '{1}' is starting.", new string('=', 5),
                          stepName);

    public static void LogJobStepIsDone(this ILogger        logger,
                                        string              stepName,
                                        IBaseResponse response)
    {
        logger.Log(response);
        logger.InfoFormat("<{0} Job step '{1}' is done.", new string('=', 5), stepName);
    }
}
