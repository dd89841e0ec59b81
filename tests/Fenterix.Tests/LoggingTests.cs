using System;
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class LoggingTests
    {
        private static Hierarchy DefaultRepository => (Hierarchy)LogManager.GetRepository(typeof(LoggerService).Assembly);

        [Fact]
        public void MessagesReachTheLog4netAppenderWithTheirLevel()
        {
            var logger = LoggerService.GetInstance().GetLogger(typeof(LoggingTests));
            var appender = new MemoryAppender();
            DefaultRepository.Root.AddAppender(appender);
            DefaultRepository.Root.Level = Level.All;
            DefaultRepository.Configured = true;
            try
            {
                var failure = new InvalidOperationException("disk gone");
                logger.Debug("opening");
                logger.InfoFormat("{0} media loaded", 3);
                logger.Warn("slow");
                logger.Log(failure);
                logger.ErrorMultiline(new[] { "Could not load media", "Pano" }, failure);

                var events = appender.GetEvents().Where(e => e.LoggerName == typeof(LoggingTests).FullName).ToArray();
                Assert.Equal(new[] { Level.Debug, Level.Info, Level.Warn, Level.Error, Level.Error }, events.Select(e => e.Level));
                Assert.Equal("3 media loaded", events[1].RenderedMessage);
                Assert.Same(failure, events[3].ExceptionObject);
                Assert.Equal("Could not load media" + Environment.NewLine + "Pano", events[4].RenderedMessage);
            }
            finally
            {
                DefaultRepository.Root.RemoveAppender(appender);
            }
        }

        [Fact]
        public void ConfiguredRepositoryWritesItsOwnFileBesideTheDefaultLogFromItsMinimumLevel()
        {
            var folder = Path.Combine(Path.GetTempPath(), "fenterix-logging-" + Guid.NewGuid().ToString("N"));
            var defaultAppender = new FileAppender
            {
                Name = "FenterixDefaultFileAppender",
                File = Path.Combine(folder, "default.log"),
                Layout = new log4net.Layout.SimpleLayout()
            };
            defaultAppender.ActivateOptions();
            DefaultRepository.Root.AddAppender(defaultAppender);
            ILoggerService service = LoggerService.GetInstance();
            try
            {
                service.ConfigureRepository("ModuleRepository", "module.log", minLevel: LogLevel.Info);
                var logger = service.GetLogger("Module", "ModuleRepository");
                logger.Debug("not written");
                logger.Info("written");
                LogManager.GetRepository("ModuleRepository").Shutdown();

                var text = File.ReadAllText(Path.Combine(folder, "module.log"));
                Assert.Contains("INFO  - written", text);
                Assert.DoesNotContain("not written", text);
            }
            finally
            {
                DefaultRepository.Root.RemoveAppender(defaultAppender);
                defaultAppender.Close();
                Directory.Delete(folder, true);
            }
        }
    }
}
