using System;
using System.Linq;
using Privobex.Otter.Comparison;
using Xunit;

namespace Privobex.Tests.OtterRafts
{
    public class TextDifferenceTests
    {
        [Fact]
        public void FindDifferences_SplitsTwoTextsIntoKeptDeletedAndInsertedRuns()
        {
            const string before = "The quick brown fox jumps over the lazy dog.";
            const string after = "The quick red fox jumps over the sleeping dog!";

            var diff = TextDifference.FindDifferences(before, after);

            // Equal and Delete runs rebuild the old text, and Equal and Insert runs rebuild the
            // new one. Any change to the algorithm must keep both.
            Assert.Equal(before, string.Concat(diff.Where(d => d.DifferenceType != TextDifferenceType.Insert).Select(d => d.Text)));
            Assert.Equal(after, string.Concat(diff.Where(d => d.DifferenceType != TextDifferenceType.Delete).Select(d => d.Text)));
            Assert.Contains(diff, d => d.DifferenceType == TextDifferenceType.Delete && d.Text == "brown");
            Assert.Contains(diff, d => d.DifferenceType == TextDifferenceType.Insert && d.Text == "red");
            // An Equal run prints its bare text, while a Delete run gets a "Deleted: " prefix.
            Assert.Equal("The quick ", diff[0].ToString());
            Assert.Equal("Deleted: brown", diff[1].ToString());

            // Identical inputs give exactly one Equal run.
            Assert.Equal(TextDifferenceType.Equal, Assert.Single(TextDifference.FindDifferences("same", "same")).DifferenceType);
            Assert.Throws<ArgumentNullException>(() => TextDifference.FindDifferences(null, "x"));
        }
    }
}
