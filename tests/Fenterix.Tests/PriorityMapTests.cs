using System;
using QuikGraph;
using VelnoLin.Presentation.Model.PrioritizedItems;
using Xunit;

namespace Fenterix.Tests
{
    public class PriorityMapTests
    {
        private class Business { }
        private class Diagnostic { }
        private class Roi { }

        [Fact]
        public void ATypeInsertedBetweenTwoOthersGetsThePriorityBetweenThem()
        {
            var map = new PriorityMap();
            map.InsertNew(typeof(Business), typeof(Roi));
            map.InsertBetween(typeof(Business), typeof(Roi), typeof(Diagnostic));

            map.GenerateDictionary();

            Assert.Equal(0, map[typeof(Business)].Value);
            Assert.Equal(1, map[typeof(Diagnostic)].Value);
            Assert.Equal(2, map[typeof(Roi)].Value);
        }

        [Fact]
        public void AnInsertThatClosesALoopFailsWhenThePrioritiesAreGenerated()
        {
            var map = new PriorityMap();
            map.InsertNew(typeof(Business), typeof(Roi));
            map.InsertBefore(typeof(Roi), typeof(Business));

            Assert.Throws<NonAcyclicGraphException>(() => map.GenerateDictionary());
        }
    }
}
