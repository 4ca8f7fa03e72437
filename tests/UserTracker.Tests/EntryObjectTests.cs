/*
 * Tests for reading profile replies and for entry identity: a reply's URL is turned into a profile
 * link, that link yields a base-62 id, entries compare by that id, and new names go to the front
 * of the name list.
 */
using MyUtilities;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace UserTracker.Tests
{
    public class EntryObjectTests
    {
        private static ProfilePHPResponse ReadReply(string url)
        {
            // Builds a reply with only the URL varied; JsonUtils returns null and logs instead of
            // throwing when the text can't be read.
            return JsonUtils.GenerateObjectFromJsonString<ProfilePHPResponse>(
                "{\"result\":\"OK\",\"url\":\"" + url + "\",\"status\":\"\"}");
        }

        [Fact]
        public void AddReplyGivesProfileLinkAndBase62Id()
        {
            ProfilePHPResponse reply = ReadReply("https://int1.darkorbit.com/p/aB3-xyz/");
            Assert.True(reply.IsSuccessful());
            Assert.True(reply.UserExists());
            string profileUrl = reply.GetUrlFormatted();
            Assert.Equal("https://int1.darkorbit.com/index.es?profile=aB3&profileCheck=xyz", profileUrl);
            // a = 10, B = 37, 3 = 3
            Assert.Equal(10 * 62 * 62 + 37 * 62 + 3, new EntryObject { ProfileUrl = profileUrl }.GetUID());
        }

        [Fact]
        public void AddReplyWithFalseUrlMeansNoSuchUser()
        {
            Assert.False(ReadReply("false").UserExists());
        }

        [Fact]
        public void AddReplyUrlWithoutTrailingSlashGivesNullAndLogs()
        {
            // Takes the log's earlier text so that only the lines added by this call are searched,
            // since the file keeps growing across runs.
            string before = File.Exists("error.log") ? File.ReadAllText("error.log") : "";
            Assert.Null(ReadReply("https://int1.darkorbit.com/p/aB3-xyz").GetUrlFormatted());
            string after = File.ReadAllText("error.log");
            Assert.Contains("Could not convert profile url", after.Substring(before.Length));
        }

        [Fact]
        public void SameIdWithOtherNameIsDuplicate()
        {
            const string profileUrl = "https://int1.darkorbit.com/index.es?profile=aB3&profileCheck=xyz";
            EntryObject first = new EntryObject { ProfileUrl = profileUrl, Names = new[] { "one" } };
            EntryObject second = new EntryObject { ProfileUrl = profileUrl, Names = new[] { "two" } };
            // Equal despite different names, so the set below refuses the second entry.
            Assert.Equal(first, second);
            HashSet<EntryObject> entries = new HashSet<EntryObject> { first };
            Assert.False(entries.Add(second));
        }

        [Fact]
        public void EntriesWithoutAnIdOrWithIdsBeyondIntAreAllKept()
        {
            const string link = "https://int1.darkorbit.com/index.es?profile={0}&profileCheck=xyz";
            EntryObject largeId = new EntryObject { ProfileUrl = string.Format(link, "4GFfc5") };
            HashSet<EntryObject> entries = new HashSet<EntryObject>
            {
                new EntryObject(),
                new EntryObject { ProfileUrl = "https://int1.darkorbit.com/p/aB3-xyz/" },
                new EntryObject { ProfileUrl = string.Format(link, "1") },
                largeId
            };
            // All four are kept: the one without a URL, the short-form link, id 1 and the large id
            // do not collapse into one another.
            Assert.Equal(4, entries.Count);
            // The value is 4294967297 (2^32 + 1), above int's range, so the id must be read as a
            // long.
            Assert.Equal(4294967297L, largeId.GetUID());
        }

        [Fact]
        public void AddNewNamePutsNewestFirst()
        {
            // Names start newest first; AddNewName must shift the old ones back rather than
            // append.
            EntryObject entry = new EntryObject { Names = new[] { "old", "older" } };
            entry.AddNewName("new");
            Assert.Equal(new[] { "new", "old", "older" }, entry.Names);
        }
    }
}
