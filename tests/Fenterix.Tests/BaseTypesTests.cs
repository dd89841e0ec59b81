using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;
using Xunit;

namespace Fenterix.Tests
{
    public class BaseTypesTests
    {
        private readonly List<(object Sender, string Name)> _changes = new List<(object, string)>();

        // A method of this test, not a lambda: the base holds its subscribers weakly.
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => _changes.Add((sender, e.PropertyName));

        [Fact]
        public void ASettingRaisesPropertyChangedOnlyWhenItsValueChanges()
        {
            var configuration = new HipaaConfiguration();
            configuration.PropertyChanged += OnPropertyChanged;

            configuration.ShowCardId = true;
            configuration.ShowCardId = true;

            Assert.True(configuration.ShowCardId);
            Assert.Equal(new[] { ((object)configuration, nameof(HipaaConfiguration.ShowCardId)) }, _changes);

            configuration.PropertyChanged -= OnPropertyChanged;
            configuration.ShowCardId = false;
            Assert.Single(_changes);
        }

        [Fact]
        public void ARangeWithDefaultClampsIntoItselfAndRefusesADefaultOutside()
        {
            var range = RangeWithDefault.Of(-90d, 90d, 0d);

            Assert.Equal(-90d, range.ClampValue(-120d));
            Assert.Equal(90d, range.ClampValue(91d));
            Assert.Equal(45d, range.ClampValue(45d));
            Assert.Throws<FenterixInvalidArgumentException>(() => RangeWithDefault.Of(0d, 10d, 11d));
            Assert.Throws<FenterixInvalidArgumentException>(() => RangeWithDefault.Of(10d, 0d, 5d));
        }
    }
}
