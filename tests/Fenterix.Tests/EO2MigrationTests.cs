using System;
using System.Collections.Generic;
using Evvovik.Acquisition.Common.Exceptions;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.EO2RawDataMigration;
using Evvovik.EO2RawDataMigration.Dto;
using Xunit;
using Old = Evvovik.Acquisition.Common.Defines;
using Current = Evvovik.Acquisition.Common.DefinesCurrent;

namespace Fenterix.Tests
{
    /// <summary>
    /// The report step of the EO2 raw-data migration: a quality check's report of the first defines version
    /// becomes a report of the current version, chosen by the check's type.
    /// </summary>
    public class EO2MigrationTests
    {
        [Fact]
        public void TwoDConstancyReportTurnsTypedInTextIntoNumbersAndKeepsEachSensorsResult()
        {
            var old = new Old.ReportDataResultTwoDConstancyTest { Name = "Weekly", Operator = "A. Tester" };
            old.Serials.SerialDevice = "4711";
            old.Measurements.ExposureKVPan = "1,5";
            old.Measurements.ExposureKVCeph = " 73.0 ";
            old.Measurements.ExposureMATsa = "";
            old.Measurements.ExposureMACeph = "-3";
            old.Measurements.LowContrastCephResult = Old.TestResult.Passed;
            old.Measurements.LowContrastTsaResult = Old.TestResult.Failed;
            var logger = new ListLogger();

            var result = (Current.ReportDataResultTwoDConstancyTest)MigrateReports.MigrateReport(old, Type(Old.QualityCheckType.MainTypeEnum.ConstancyTest, Old.HARDWARE_SET_TYPE.PAN), logger);

            Assert.Equal(1.5, result.Measurements.ExposureKVPan);
            Assert.Equal(73.0, result.Measurements.ExposureKVCeph);
            Assert.Equal(0, result.Measurements.ExposureMATsa);
            Assert.Equal(0, result.Measurements.ExposureMACeph);
            Assert.Equal(Current.TestResult.Passed, result.Measurements.LowContrastCephResult);
            Assert.Equal(Current.TestResult.Failed, result.Measurements.LowContrastTsaResult);
            Assert.Equal("4711", result.Serials.SerialDevice);
            Assert.Equal(old.Id, result.Id);
            Assert.Equal(2d, result.Version);
            Assert.Contains(logger.Errors, e => e.Contains("\"-3\"") && e.Contains("Weekly"));
            Assert.Single(logger.Errors);
        }

        [Fact]
        public void DinAcceptanceReportParsesTheFooterDateAndReadsAnUnansweredEdgeAsNotVisible()
        {
            var old = new Old.ReportDataResultThreeDDin6868AcceptanceTest { TotalFiltration = "2.5" };
            old.Footer.DateOfQualityCheck = "2019-03-04";
            old.Footer.NameOfTester = "B";
            old.Measurements.DiaphragmEdgeVisibleResult = null;
            var din = Type(Old.QualityCheckType.MainTypeEnum.AcceptanceTest, Old.HARDWARE_SET_TYPE.THREEDEE);
            din.CheckType = Old.QualityCheckType.CheckTypeEnum.DIN161_6868;

            var result = (Current.ReportDataResultThreeDDin6868AcceptanceTest)MigrateReports.MigrateReport(old, din, new ListLogger());

            Assert.Equal(new DateTime(2019, 3, 4), result.Footer.DateOfQualityCheck);
            Assert.Equal("B", result.Footer.NameOfTester);
            Assert.False(result.Measurements.DiaphragmEdgeVisibleResult);
            Assert.Equal(2.5, result.TotalFiltration);
            Assert.Equal(1.0, result.Version);

            old.Footer.DateOfQualityCheck = "last tuesday";
            Assert.Null(((Current.ReportDataResultThreeDDin6868AcceptanceTest)MigrateReports.MigrateReport(old, din, new ListLogger())).Footer.DateOfQualityCheck);
        }

        [Fact]
        public void ACheckTypeWithoutConverterIsLoggedAndRefused()
        {
            var logger = new ListLogger();
            var ex = Assert.Throws<ArgumentException>(() => MigrateReports.MigrateReport(new Old.ReportDataResultTwoDConstancyTest(), Type(Old.QualityCheckType.MainTypeEnum.AcceptanceTest, Old.HARDWARE_SET_TYPE.SndHvLv_NewCU), logger));
            Assert.Contains("AcceptanceTest/SndHvLv_NewCU", ex.Message);
            Assert.Single(logger.Errors);
        }

        /// <summary>
        /// An order's quality check info that names no check type keeps its data result in the current format.
        /// </summary>
        [Fact]
        public void AQualityCheckInfoWithoutACheckTypeKeepsItsDataResult()
        {
            var old = new Evvovik.Acquisition.Common.Order.R1.QualityCheckInfo { DataResult = new byte[] { 1, 2, 3 } };

            Assert.Equal(new byte[] { 1, 2, 3 }, Migrate.MigrateObject(old, new ListLogger()).DataResult);
        }

        /// <summary>
        /// A migrated device gets back the identifier its driver plug-in derives: serial number and plug-in guid.
        /// </summary>
        [Fact]
        public void DeviceUidJoinsSerialAndPluginGuidAndRefusesUnknownDeviceTypes()
        {
            var device = new Current.Device { SerialNumber = "1234", DeviceType = Old.DEVICE_TYPE.DEVICE_TYPE_OP_XG };
            Assert.Equal("1234_D00A07DC-7AED-11D7-BB6F-00E0292C9AA8", Utils.ExtractDeviceUid(device));

            device.DeviceType = (Old.DEVICE_TYPE)42;
            Assert.Throws<ItemNotFoundException>(() => Utils.ExtractDeviceUid(device));
        }

        /// <summary>
        /// A sync pass that stopped after it stored SyncStarted leaves the async pass nothing to do: the state stays for the
        /// next sync pass.
        /// </summary>
        [Fact]
        public void TheAsyncPassLeavesASyncPassThatNeverEndedAlone()
        {
            var settings = new Settings { State = new EO2RawDataMigrationStateDto { State = MigrationStateEnum.SyncStarted } };

            new ServerMigrationStub().MigrateMetadataAsync(new ListLogger(), null, null, TiltHeadTests.StandIn<INamespaceLocator>(call => null), settings, "http://localhost/");

            Assert.Equal(MigrationStateEnum.SyncStarted, settings.State.State);
        }

        private static Old.QualityCheckType Type(Old.QualityCheckType.MainTypeEnum main, Old.HARDWARE_SET_TYPE sub)
            => new Old.QualityCheckType(main, sub);

        private sealed class Settings : ISettingsGateway
        {
            public EO2RawDataMigrationStateDto State { get; set; }

            public T TryLoad<T>(string key, SettingsScope scope = SettingsScope.Global) => (T)(object)State;

            public void Save<T>(string key, T value, SettingsScope scope = SettingsScope.Global) => State = (EO2RawDataMigrationStateDto)(object)value;
        }

        private sealed class ListLogger : ILogger
        {
            public List<string> Errors { get; } = new List<string>();

            public void Debug(string message, params object[] args) { }
            public void Debug(string message, Exception exception) { }
            public void Info(string message, Exception exception) { }
            public void Info(string message, params object[] args) { }
            public void Warn(string message, Exception exception) { }
            public void Warn(string message, params object[] args) { }
            public void Error(string message, Exception exception) => Errors.Add(message + ": " + exception.Message);
            public void Error(string message, params object[] args) => Errors.Add(string.Format(message, args));
        }
    }
}
