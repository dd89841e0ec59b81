using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Evvovik.Business.Slida.SidexisExecutionLogic;
using Evvovik.Galdedor.SlidaCore.FileHandling;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.SlidaCore.Contracts.Exceptions;
using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Serializer;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenValidation;
using Microsoft.Practices.Unity;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class SlidaTests
    {
        private static readonly Encoding Slida = Encoding.GetEncoding(1252);
        private static readonly string Today = DateTime.Now.ToString("dd.MM.yyyy");
        private static readonly string Now = DateTime.Now.ToString("HH:mm:ss");

        [Fact]
        public void MailboxFileIsParsedValidatedAndProcessedForThisStation()
        {
            var own = Line("S", " Müller\t", "Hans", "24.12.1970", "4711  ", @"\\WS01\slida", Today, Now, "PVS", "SIDEXIS");
            var foreign = Line("A", "Meier", "Eva", "01.02.1980", "", "WS02", Today, Now, "PVS", "SIDEXIS", "17");
            var expired = Line("S", "Alt", "Otto", "01.01.1950", "", "WS01", DateTime.Now.AddDays(-3).ToString("dd.MM.yyyy"), Now, "PVS", "SIDEXIS");
            var cut = Line("S", "Kurz", "Karl", "", "", "WS01", Today, Now, "PVS", "SIDEXIS");
            cut[0]++;
            var badBirthDate = Line("U", "Schulz", "Anna", "31.02.1970", "", "Schulz", "Anna", "31.02.1970", "", "F", "Dr. Who", "PVS", "SIDEXIS");
            var order = Line("X", "123", "Müller", "Hans", "24.12.1970", "4711", "M", "N", "PAN", "Kontrolle", "WS09", Today, Now, "PVS", "SIDEXIS");
            var unknownType = Line("Q", "whatever");
            var mailbox = Path.Combine(NewDirectory(), "slida.dat");
            File.WriteAllBytes(mailbox, new[] { own, foreign, expired, cut, badBirthDate, order, unknownType }.SelectMany(b => b).ToArray());

            BinaryTokenParser parser;
            List<Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers.TokenEntry> entries;
            using (var mailboxFile = new BinaryFileOverwriter(mailbox, Slida, 1))
            {
                var lines = mailboxFile.ReadByteLines();
                Assert.Equal(7, lines.Count);
                parser = new BinaryTokenParser(Slida, true, lines, "ws01");
                entries = parser.Parse();
                mailboxFile.OverWriteByteLines(parser.StationIrrelevantTokenEntries.Select(x => x.Data).ToList());
            }

            Assert.Equal(foreign, File.ReadAllBytes(mailbox));
            Assert.Equal("Alt", parser.ExpiredTokens.Single().IdData.LastName);
            Assert.Equal(2, parser.UnprocessableTokens.Count);
            Assert.Contains("length", ((UnknownToken)parser.UnprocessableTokens[0].Token).ParsingError);
            Assert.Contains("token type: Q", ((UnknownToken)parser.UnprocessableTokens[1].Token).ParsingError);
            Assert.Equal(new[] { typeof(SToken), typeof(UToken), typeof(XToken) }, entries.Select(e => e.Token.GetType()));

            var start = (SToken)entries[0].Token;
            Assert.Equal("Müller", start.IdData.LastName);
            Assert.Equal("4711", start.IdData.ExternalCardId);
            Assert.Equal(@"\\WS01\slida", start.StationName);

            var validity = entries.Select(e => BinaryTokenValidator.IsValid(e.Token)).ToList();
            Assert.True(validity[0].IsValid);
            Assert.False(validity[1].IsValid);
            Assert.Contains("Field 'DateOfBirth' is not a valid date: '31.02.1970'", validity[1].ValidationMessage);
            Assert.True(validity[2].IsValid);

            var practice = new Practice();
            var context = practice.Context(mailbox);
            var started = new STokenProcessor(context).Process(new[] { start }).Single();
            var ordered = new XTokenProcessor(context).Process(new[] { (XToken)entries[2].Token }).Single();

            Assert.True(started.Success && ordered.Success);
            Assert.Equal(new[]
            {
                "UpdatePatient Müller Hans 24.12.1970 4711", "PatientSelection " + Practice.Patient,
                "ShowOrder 123", "UpdateByX Müller", "FindOrCreateOrder " + Practice.Patient + " 123", "ProcessXRayOrder " + Practice.Order
            }, practice.Calls);
        }

        [Fact]
        public void ValidatorReportsTheFirstBrokenRule()
        {
            Assert.Equal("Token is null.", BinaryTokenValidator.IsValid(null).ValidationMessage);

            var longName = new SToken();
            longName.IdData.FirstName = new string('a', 33);
            longName.IdData.DateOfBirth = "1970-12-24";
            Assert.Contains("Field 'IdData.FirstName' is too long: '33'", BinaryTokenValidator.IsValid(longName).ValidationMessage);
            longName.IdData.FirstName = new string('a', 32);
            Assert.Contains("Field 'DateOfBirth' is not a valid date: '1970-12-24'", BinaryTokenValidator.IsValid(longName).ValidationMessage);

            var order = new XToken { OrderNumber = "12a" };
            Assert.Contains("Field 'OrderNumber' is not of type Int64: '12a'", BinaryTokenValidator.IsValid(order).ValidationMessage);

            Assert.False(BirthDateParser.IsValidBirthDate(DateTime.Now.AddDays(1).ToString("dd.MM.yyyy")));
            Assert.Equal(new DateTime(1970, 12, 24), BirthDateParser.Parse("24.12.1970 00.00.00"));

            Assert.True(BinaryTokenValidator.IsValidCardId("  "));
            Assert.True(BinaryTokenValidator.IsValidCardId("AB-12/3 (x)"));
            Assert.False(BinaryTokenValidator.IsValidCardId(new string('1', 21)));
            Assert.False(BinaryTokenValidator.IsValidCardId("12~3"));
        }

        [Fact]
        public void XrayBookTokenLosesItsLessImportantFieldsFirstWhenTooLong()
        {
            var serializer = new SlidaTokenBinarySerializer(Slida);
            var entry = new XrayBookTToken { OrderNumber = "5", Reason = "Caries", Diagnosis = new string('d', 70000) };
            entry.IdData.LastName = "Müller";
            entry.PopulateDoseAreaProductIfTokenAndValueAreValid(1.2345);

            var bytes = serializer.Serialize(entry);
            var read = serializer.Deserialize<XrayBookTToken>(bytes);

            Assert.Equal(ushort.MaxValue, bytes.Length);
            Assert.Equal(ushort.MaxValue, BitConverter.ToUInt16(bytes, 0));
            Assert.Equal("T", serializer.GetTokenType(bytes).ToString());
            Assert.Equal("Müller", read.IdData.LastName);
            Assert.Equal("Caries", read.Reason);
            Assert.Equal("123.45", read.DoseAreaProduct);
            Assert.True(read.Diagnosis.Length < 70000 && read.Diagnosis.Length > 60000);

            var tooLong = new XrayBookTToken();
            tooLong.IdData.LastName = new string('n', 70000);
            Assert.Throws<SlidaInvalidDataException>(() => serializer.Serialize(tooLong));

            Assert.Equal(string.Empty, SlidaBirthdateConverter.ConvertToString(null, true));
            Assert.Equal("01.01.1880", SlidaBirthdateConverter.ConvertToString(null));
        }

        [Fact]
        public void ATokenOpensTheImageOrTheSelectionUnlessAnotherPatientIsBusy()
        {
            var practice = new Practice { LoggedIn = true };
            var context = practice.Context(Path.Combine(NewDirectory(), "slida.dat"));
            var processor = new ATokenProcessor(context);
            var known = new AToken { ImageNumber = "17" };
            var unknown = new AToken { ImageNumber = "18" };

            processor.Process(new[] { known });
            Assert.Equal(new[] { "GetPatientGuid" }, practice.Calls);

            practice.LoggedIn = false;
            practice.Calls.Clear();
            var results = processor.Process(new[] { known, unknown }).ToList();

            Assert.All(results, r => Assert.True(r.Success));
            Assert.Equal(new[]
            {
                "GetPatientGuid", "Persist " + Practice.Patient, "Registration " + Practice.Patient, "DisplayMedia " + Practice.Medium,
                "GetPatientGuid", "Persist " + Practice.Patient, "Registration " + Practice.Patient, "MediaSelection " + Guid.Empty
            }, practice.Calls);

            practice.FailRegistration = true;
            var failed = processor.Process(new[] { known, unknown }).ToList();
            Assert.Equal("registration refused", failed[0].Message);
            Assert.False(failed[1].Success);

            context.Logger = null;
            Assert.Equal("slidaProcessingContext.Logger", Assert.Throws<ArgumentNullException>(() => new ATokenProcessor(context)).ParamName);
            context.Logger = practice;
            practice.Mailbox = "slida.dat";
            Assert.Throws<SlidaMissingDirectoryException>(() => new ATokenProcessor(context));
        }

        [Fact]
        public void XTokenForAnUnknownPatientCreatesNoOrderAndFailuresAreLoggedAndReported()
        {
            var practice = new Practice { PatientForX = Guid.Empty };
            var processor = new XTokenProcessor(practice.Context(Path.Combine(NewDirectory(), "slida.dat")));

            var results = processor.Process(new[] { new XToken { OrderNumber = "x1" } }).ToList();

            Assert.True(results.Single().Success);
            Assert.Equal(new[] { "ShowOrder 0", "UpdateByX " }, practice.Calls);

            practice.PatientForX = Practice.Patient;
            practice.FailOrder = true;
            var failed = processor.Process(new[] { new XToken { OrderNumber = "9" } }).Single();
            Assert.False(failed.Success);
            Assert.Equal("order system down", failed.Message);
            Assert.Equal("Slida XToken Parsing error: order system down", practice.Errors.Single());

            // In the mailbox batch, the failed X that an A of its patient auto-accepts becomes a defect entry.
            var container = new FenterixContainer(new UnityContainer());
            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<IPatientDataService>()).SetRole<IPatientDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<IUserManager>()).SetRole<IUserManager>());
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<INotificationSender>()).SetRole<INotificationSender>());
            var context = practice.Context(practice.Mailbox);
            var batch = new AxTokenBatchProcessor(context, new SlidaTokenProcessor(context, container));
            var defects = new List<TokenEntry>();
            batch.ProcessAandXTokens(new List<TokenEntry> { new TokenEntry(new AToken(), new byte[0], true), new TokenEntry(new XToken { OrderNumber = "9" }, new byte[0], true) },
                new List<TokenEntry>(), defects, false, true);
            Assert.Equal("Exception while trying to perform token action, Message='order system down'", ((DefectToken)defects.Single().Token).ErrorMessage);
        }

        /// <summary>
        /// The station's inbox over its mailbox file: an order (X token) that this station may not take on stays in the
        /// file for another station, and that rewrite of the file is not taken for new input, so the file is processed
        /// once, not again and again; what the practice software writes next is processed.
        /// </summary>
        [Fact]
        public void TheInboxHoldsAnOrderOverOnceAndIsNotStartedAgainByItsOwnRewrite()
        {
            var order = Line("X", "123", "Müller", "Hans", "24.12.1970", "4711", "M", "N", "PAN", "Kontrolle", "WS09", Today, Now, "PVS", "SIDEXIS");
            var mailbox = Path.Combine(NewDirectory(), "slida.dat");
            File.WriteAllBytes(mailbox, order);
            var configuration = new ProgramsTests.StationConfiguration();
            configuration.StoreStationSpecificConfigurationFor(new SlidaConfiguration { MailboxFile = mailbox });
            var container = new FenterixContainer(new UnityContainer());
            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<IPatientDataService>()).SetRole<IPatientDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<IUserManager>()).SetRole<IUserManager>());
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<INotificationSender>()).SetRole<INotificationSender>());
            var practice = new Practice();

            var next = Line("X", "124", "Müller", "Hans", "24.12.1970", "4711", "M", "N", "PAN", "Kontrolle", "WS09", Today, Now, "PVS", "SIDEXIS");

            using (var inbox = new SlidaInbox(configuration, practice, practice, practice, practice, practice, container))
            {
                inbox.Start("WS01");
                Thread.Sleep(2000);
                Assert.Equal(new[] { "ExistingOrders" }, practice.Calls.ToArray());
                Assert.Equal(order, File.ReadAllBytes(mailbox));

                using (var practiceSoftware = new FileStream(mailbox, FileMode.Append))
                {
                    practiceSoftware.Write(next, 0, next.Length);
                }
                for (var waited = 0; waited < 50 && practice.Calls.Count < 2; waited++)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(1000);
            }

            Assert.Equal(new[] { "ExistingOrders", "ExistingOrders" }, practice.Calls.ToArray());
        }

        /// <summary>
        /// One SLIDA token as the practice software writes it: the length of the whole line (two
        /// bytes, little endian), the type, then each field, every one closed by a zero byte, and
        /// a line break.
        /// </summary>
        private static byte[] Line(string type, params string[] fields)
        {
            var body = new List<byte>(Slida.GetBytes(type)) { 0 };
            foreach (var field in fields)
            {
                body.AddRange(Slida.GetBytes(field));
                body.Add(0);
            }
            body.AddRange(Slida.GetBytes(Environment.NewLine));
            body.InsertRange(0, BitConverter.GetBytes((ushort)(body.Count + 2)));
            return body.ToArray();
        }

        private static string NewDirectory()
        {
            var directory = Path.Combine(Path.GetTempPath(), "slida-" + Guid.NewGuid());
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// The practice as the SLIDA host would hand it in: records what the processors ask of it.
        /// </summary>
        private class Practice : ISlidaProcessingConfiguration, ITokenProcessingLogger, ITokenProcessingPatient, ITokenProcessingMedia,
            ITokenProcessingWorkflow, ITokenProcessingOrder
        {
            public static readonly Guid Patient = Guid.NewGuid();
            public static readonly Guid Medium = Guid.NewGuid();
            public static readonly Guid Order = Guid.NewGuid();
            public readonly List<string> Calls = new List<string>();
            public readonly List<string> Errors = new List<string>();
            public string Mailbox;
            public bool LoggedIn;
            public bool FailRegistration;
            public bool FailOrder;
            public Guid PatientForX = Patient;

            public TokenProcessingContext Context(string mailbox)
            {
                Mailbox = mailbox;
                return new TokenProcessingContext
                {
                    Configuration = this, Logger = this, Patient = this, Media = this, Workflow = this, Order = this, SlidaEncoding = Slida
                };
            }

            public string GetMailboxFileName() => Mailbox;
            public bool GetIsSingleOrderAccept() => false;
            public bool GetIsAcceptOrdersAfterPatientLogin() => false;
            public bool GetOrdersCanBeAcceptedHere() => true;

            public void LogError(string message) => Errors.Add(message);
            public void LogWarn(string message) { }
            public void LogInfo(string message) { }

            public bool IsAPatientLoggedIn() => LoggedIn;
            public Guid GetPatientGuid(IPatientIdentification patientIdentification) => Record("GetPatientGuid", Patient);
            public IPatientModel TryGetPatientModel(IPatientIdentification patientIdentification) => null;
            public IPatientLegacyModel GetPatientModel(IPatientIdentification patientIdentification) => null;
            public bool FindOrCreatePatientAndImportImage(IMToken mToken, string slidaMediaFilePath) => true;
            public bool PersistPatientIfChanged(Guid patientGuid, IPatientIdentification patientIdentification) => Record("Persist " + patientGuid, true);
            public bool UpdateExistingPatientByNToken(Guid patientGuid, INToken token) => true;
            public Guid UpdatePatient(IPatientIdentification id) =>
                Record($"UpdatePatient {id.LastName} {id.FirstName} {id.DateOfBirth} {id.ExternalCardId}", Patient);
            public bool UpdateExistingPatientByUToken(IUToken token) => true;
            public Guid UpdateExistingPatientByXtoken(IXToken token) => Record("UpdateByX " + token.IdData.LastName, PatientForX);
            public bool IsCurrentPatientForAx(IPatientIdentification patientIdentification) => false;
            public bool DoesImageNumberBelongToPatient(IPatientModel patientModel, string imageNumber) => true;
            public void UndeletePatientModel(IPatientLegacyModel patientModel) { }

            public Guid TryGetMediaGuid(string imageNumber) => imageNumber == "17" ? Medium : Guid.Empty;
            public List<Guid> GetMediaGuidList(List<string> mediaNumberList) => new List<Guid>();
            public bool FindOrCreateDoctorAndPersistFindingForMedia(string doctor, IList<string> diagnosisList, string imageNumber) => true;
            public bool IsAnyWorkspaceActive() => false;

            public bool PerformWorkflowStepPatientRegistration(Guid patientGuid) =>
                FailRegistration ? throw new InvalidOperationException("registration refused") : Record("Registration " + patientGuid, true);
            public bool PerformWorkflowStepMediaSelection(Guid mediaGuid) => Record("MediaSelection " + mediaGuid, true);
            public bool PerformWorkflowStepDisplayMedia(Guid mediaGuid) => Record("DisplayMedia " + mediaGuid, true);
            public bool PerformWorkflowStepDisplayMediaList(List<Guid> mediaGuidList) => true;
            public bool PerformWorkflowStepPatientSelection(Guid patientGuid) => Record("PatientSelection " + patientGuid, true);
            public bool IsMediaAlreadyOpenedInAnyMediaWorkspace(Guid mediaGuid) => false;

            public bool ShowOrderInHomeScreenIfAlreadyProcessed(long externalOrderNumber) => Record("ShowOrder " + externalOrderNumber, false);
            public Guid FindOrCreateOrderByXtoken(Guid patientGuid, IXToken token) =>
                FailOrder ? throw new InvalidOperationException("order system down") : Record($"FindOrCreateOrder {patientGuid} {token.OrderNumber}", Order);
            public void ProcessXRayOrder(Guid orderGuid, IXToken token) => Calls.Add("ProcessXRayOrder " + orderGuid);
            public IList<long> GetAlreadyExistingExternalOrders() => Record("ExistingOrders", new List<long>());

            private T Record<T>(string call, T result)
            {
                Calls.Add(call);
                return result;
            }
        }
    }
}
