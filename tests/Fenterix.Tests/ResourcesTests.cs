using System;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Extensions;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Shell.Resources.Properties;
using Xunit;

namespace Fenterix.Tests
{
    public class ResourcesTests
    {
        // BasicResources.Designer.cs sits at the top of src/VelnoLin/Resources/Properties, not in a folder
        // named after its namespace VelnoLin.Resources.Properties: its .resx is found under the class's name.
        [Fact]
        public void LockFailedMessageIsBuiltFromTheBasicResources()
        {
            var nl = Environment.NewLine;
            var id = Guid.NewGuid();
            var blocking = new List<BlockingLockInfo> { new BlockingLockInfo(id, "WS-2", "Shell", "Locks", LockLevel.Write) };

            Assert.Equal($"The action cannot be done because {id} is in use.{nl}{nl}Station: WS-2{nl}Please try again later.",
                LockerDefinitions.CreateLockFailedMessage(LockerValidationState.NoError, blocking));
            Assert.Equal("The lock is not registered.", LockerDefinitions.CreateLockFailedMessage(LockerValidationState.NotRegistered, blocking));
            Assert.Equal("The action cannot be done because an object is in use.",
                LockerDefinitions.CreateLockFailedMessage(LockerValidationState.NoError, (IReadOnlyList<BlockingLockInfo>)null));
        }

        [Fact]
        public void RelativeAgeLabelsComeFromTheTimePeriodResources()
        {
            var today = new DateTime(2024, 6, 15, 10, 0, 0);

            Assert.Equal("today", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 6, 15), today));
            Assert.Equal("yesterday", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 6, 14), today));
            Assert.Equal("5 days ago", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 6, 10), today));
            Assert.Equal("a month ago", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 5, 15), today));
            Assert.Equal("3 months ago", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 3, 15), today));
            // Months count from the start day itself, so 31 January is not yet two months before 30 March.
            Assert.Equal("a month ago", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 1, 31), new DateTime(2024, 3, 30)));
            // Eleven months round up to a year; whole years count down.
            Assert.Equal("1 year ago", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2023, 7, 15), today));
            Assert.Equal("2 years ago", TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2022, 6, 15), today));
        }

        // The print buttons' tool tips, with which Evvovik.Presentation.Reporting.Module registers the print widgets, and the name of the open-media
        // control's examination category.
        [Fact]
        public void ThePrintButtonsToolTipsAndTheExaminationCategorysNameComeFromTheirResources()
        {
            Assert.Equal(new[] { "Print the image", "No image can be printed", "Print the images of the workspace", "No images can be printed" },
                new[]
                {
                    WidgetResources.ToolTip_EnabledSingleImagePrintCommandWidget, WidgetResources.ToolTip_DisabledSingleImagePrintCommandWidget,
                    WidgetResources.ToolTip_EnabledMultipleImagePrintCommandWidget, WidgetResources.ToolTip_DisabledMultipleImagePrintCommandWidget,
                });
            Assert.Equal("Examination", OpenMediaCategories.Exam.DisplayName);
        }
    }
}
