/*
 * Checks ConfigSystem's text helpers: paragraph HTML in and out, replacement, word counting,
 * word-count labels and the parsers that read them back, and "[vN]" version tags in story names.
 */
using System.Globalization;
using SearchEngine;
using Xunit;

namespace SearchEngine.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ChapterTextRoundTripsThroughParagraphHtml()
        {
            // Each line becomes its own paragraph; reading back puts a newline after every
            // paragraph, so the result gains a trailing one.
            string html = ConfigSystem.SaveHTML("first line\nsecond line");
            Assert.Equal("<p class='cls_content'>first line</p><p class='cls_content'>second line</p>", html);
            Assert.Equal("first line\nsecond line\n", ConfigSystem.getTextFromPreview(html));

            Assert.Equal("a dog", ConfigSystem.ReplaceText("a cat", "cat", "dog"));
            // An empty search text leaves the input as it was.
            Assert.Equal("a cat", ConfigSystem.ReplaceText("a cat", "", "dog"));
        }

        [Fact]
        public void WordCountsAndLabelsReadBack()
        {
            // A space, a CRLF and a double space all separate words without adding empty ones,
            // giving 4.
            Assert.Equal(4, ConfigSystem.WordsCount("one two\r\nthree  four"));

            var culture = CultureInfo.CurrentCulture;
            // The invariant culture makes the group separator a comma, so the label is exactly
            // "12,345 words"; finally restores the previous culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("0 words", ConfigSystem.formatNumber(0));
                string label = ConfigSystem.formatNumber(12345);
                Assert.Equal("12,345 words", label);
                // TryINT and TryINT3 both recover the number from the label, ignoring the
                // separator and the word.
                Assert.Equal(12345, ConfigSystem.TryINT(label));
                Assert.Equal(12345, ConfigSystem.TryINT3(label));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Equal(12, ConfigSystem.TryINT2("Chapter 12"));
            // "12a" does not parse, so the given default 7 is returned.
            Assert.Equal(7, ConfigSystem.ConvertStringToInt("12a", 7));
        }

        [Fact]
        public void StoryVersionTagsAreReadAndRemoved()
        {
            // A "[v3]" tag gives 3 and a name with no tag gives 1.
            Assert.Equal(3, ConfigSystem.getVersionName("Story [v3]"));
            Assert.Equal(1, ConfigSystem.getVersionName("Story"));
            // The tag is matched in upper case too and is removed with one of its spaces.
            Assert.Equal("Story extra", ConfigSystem.getNewStoryName("Story [V2] extra"));
        }
    }
}
