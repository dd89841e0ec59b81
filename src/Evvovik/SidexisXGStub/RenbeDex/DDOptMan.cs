/*
 * Hands out a cached SIDEXISNG options manager COM object and checks before each reuse that it
 * still answers. GetOptMan probes the cached instance with a dummy option read. A failed probe
 * drops the instance, and CreateOptMan then builds a new one from the ProgID. Creation failures
 * come back as null and are turned into an exception, so callers get either a responding instance
 * or an exception.
 */
using NetNGOptMan;
using System;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public class DDOptMan
    {
        private IOptionsManager _optman;
        private readonly ILogger _logger;

        public DDOptMan(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public IOptionsManager GetOptMan()
        {
            if (_optman != null)
            {
                try
                {
                    // The returned value is ignored; only whether the call throws matters.
                    _optman.GetOption("OptManProbing", "");
                    _logger.Info("[DDOptMan] Probing OptionsManager.. succeeded");
                }
                catch
                {
                    _logger.Warn("[DDOptMan] Probing OptionsManager.. failed");
                    // Clearing the field lets the block below create a replacement in the same
                    // call.
                    _optman = null;
                }
            }

            if (_optman == null)
            {
                _optman = CreateOptMan();
                if (_optman == null)
                {
                    _logger.Error("[DDOptMan] OptionsManager could not be created.");
                    throw new FenterixCreateException("OptionsManager could not be created.");
                }
            }

            return _optman;
        }

		/// <summary>
		/// Returns null when the ProgID is not registered or creation fails. GetOptMan turns that
		/// null into an FenterixCreateException.
		/// </summary>
		private IOptionsManager CreateOptMan()
		{
			var t = Type.GetTypeFromProgID("SIDEXISNG.OptionsManager");
			if (t == null)
			{
				return null;
			}

			IOptionsManager optman;
			try
			{
				optman = (IOptionsManager)Activator.CreateInstance(t);
			}
			catch (Exception e)
			{
				_logger.Error($"DDOptMan: {e.Message}");
				return null; 
			}

			return optman;
		}
	}
}
