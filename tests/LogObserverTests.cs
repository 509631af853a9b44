/*
 * This test checks that one line logged through CNdoLogger reaches the in-memory parser as exactly
 * one new entry, and that a second Update finds nothing new.
 */
using System;
using System.Linq;
using nDo.Data;
using Xunit;

namespace Tests
{
    public class LogObserverTests
    {
        [Fact]
        public void LoggedLineReachesTheParserOnce()
        {
            var Parser = new CEHInMemoryObserverParser(CNDOApp.GetInMemoryObserver());
            // This first Update takes in any entries already pending, so Before is a stable
            // baseline.
            Parser.Update();
            int Before = Parser.Entries.Count;
            string Line = "previewer line " + Guid.NewGuid();

            CNdoLogger.Info(Line);
            Assert.True(Parser.Update());
            // The line has already been consumed, so the next Update reports no change.
            Assert.False(Parser.Update());
            Assert.Equal(Before + 1, Parser.Entries.Count);
            Assert.EndsWith(Line, Parser.Entries.Last().Text);
        }
    }
}
