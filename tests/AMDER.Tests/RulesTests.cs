/*
 * Checks the app's pure text rules: pulling an episode number out of a file name, reading a
 * timecode of one to five numbers, and the yes/no/unset tristate with its Wingdings 2 glyphs. Only
 * the episode test touches the shared static settings, and it puts back a fresh instance when it
 * ends.
 */
using AMDER;
using AMDER.Classes;
using Xunit;

namespace AMDER.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ParseEpisodeNrTakesFirstOrLastRunOfDigits()
        {
            try
            {
                // With default settings the first run of digits wins, so "Show_S01E23 final" gives
                // "01", and text with no digits gives an empty string.
                Assert.Equal("01", AmderMain.ParseEpisodeNr("Show_S01E23 final"));
                Assert.Equal("", AmderMain.ParseEpisodeNr("missing dialogue"));
                AmderMain.settings.LastNumericEpisode = true;
                Assert.Equal("23", AmderMain.ParseEpisodeNr("Show_S01E23 final"));
            }
            finally
            {
                // settings is static and shared by every test, so resetting it in finally stops
                // LastNumericEpisode leaking out even when an assertion fails.
                AmderMain.settings = new AmderSettings();
            }
        }

        [Theory]
        [InlineData("7", "00 , 00 , 07")]
        [InlineData("5 , 7", "00 , 05 , 07")]
        [InlineData("01:02:03", "01 , 02 , 03")]
        [InlineData("1 2 3 4 ", "01 , 02 , 03 , 04")]
        [InlineData("1 . 2 . 3 . 4 . 5", "01 , 02 , 03 , 04 , 05")]
        public void TimecodeReadsOneToFiveNumbers(string text, string shown)
        {
            // Colons become commas before parsing. Each number is padded to two digits and joined
            // with " , ". One or two numbers are left-padded with "00" groups up to three, so "5 ,
            // 7" shows "00 , 05 , 07".
            Assert.Equal(shown, AmderTimecode.Parse(text.Replace(":", ",")).ToString());
        }

        [Fact]
        public void TristateRules()
        {
            // Input is trimmed and case is ignored, "nope" still reads as No, and empty or unknown
            // text falls back to "-".
            Assert.Equal("Yes", new AmderTristate(" YES ").ToString());
            Assert.Equal("No", AmderTristate.Parse("nope").ToString());
            Assert.Equal("-", new AmderTristate("").ToString());
            Assert.Equal("-", new AmderTristate("maybe").ToString());
            // Yes maps to glyph P, No to O, unset to empty. ParseBack turns the glyphs back,
            // trimming and ignoring case.
            Assert.Equal("P", new AmderTristate("y").ToWingDings2());
            Assert.Equal("O", new AmderTristate("n").ToWingDings2());
            Assert.Equal("", new AmderTristate("-").ToWingDings2());
            Assert.Equal("Yes", AmderTristate.ParseBack(" p "));
            Assert.Equal("No", AmderTristate.ParseBack("O"));
            Assert.Equal("-", AmderTristate.ParseBack(""));
        }
    }
}
