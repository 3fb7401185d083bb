/*
 * Tests of DialogMarkup parsing on dialog nodes built by SampleProject.Node. Steps flattens a
 * parse into one string, joining segments with " | " and steps with ", ", and writing each step as
 * type:tag:data, so one comparison checks a whole parse.
 */
using System.Linq;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Interfaces;
using VellaVio.ChatMapper.Util;
using Xunit;

namespace ChatMapper.Tests
{
    public class DialogMarkupTests
    {
        private static string Steps(string text)
        {
            var segments = DialogMarkup.ParseDialogText(SampleProject.Node(1, text));
            return string.Join(" | ", segments.Select(s => string.Join(", ", s.Steps.Select(st => st.StepType + ":" + st.DialogMarkupTag + ":" + st.Data))));
        }

        [Fact]
        public void SegmentsSplitAtBreaksIntoSteps()
        {
            // Each "|" starts a new segment and tags match in any case (PICC), while the text
            // between tags keeps its spaces, as in " Bye ".
            Assert.Equal("Text:Break:Hi | Picture:Pic:2, Text:Break: Bye , Text:Var:Gold, Picture:Picc:1 | Input:Var:Name",
                Steps("Hi|[pic=2] Bye [var=Gold][PICC=1]|[var=?Name]"));
        }

        [Fact]
        public void TextWithNoTagsIsOneTextStep()
        {
            // Brackets without a known tag stay plain text, and empty text gives no segments.
            Assert.Equal("Text:Break:Just words [not a tag]", Steps("Just words [not a tag]"));
            Assert.Equal("", Steps(""));
        }

        [Theory]
        [InlineData(DialogMarkupTags.Pic, "ab[pic=1]", 2)]
        [InlineData(DialogMarkupTags.Pica, "[pic=1][pica=2]", 7)]
        [InlineData(DialogMarkupTags.Var, "x [VAR=?a]", 2)]
        [InlineData(DialogMarkupTags.Break, "one|two", 3)]
        [InlineData(DialogMarkupTags.Picc, "[pic=1]", -1)]
        public void TagIndexIsTheFirstSuchTag(DialogMarkupTags tag, string text, int index)
        {
            Assert.Equal(index, DialogMarkup.GetTagIndex(tag, text));
        }
    }
}
