/*
 * Checks the single and multi feed export tasks against the stub stores, which the constructor
 * reseeds before each test while emptying Files. Each test sets up a task and calls Run or
 * GetOptions, judging a run by its bool result and by the files under Files/Feeds. A written file
 * must equal, string for string, what XmlFeedProvider gives for the expected context. That context
 * carries the feed's UserId passed through Crypto.Encrypt and the feed's Time, or leaves both null
 * when the feed has none.
 */
namespace Dynamicweb.Scheduling.Providers.FeedFileExportTaskAddIn.Tests
{
    using System;
    using System.Collections;
    using System.IO;
    using Dynamicweb.Ecommerce.Feeds;
    using Dynamicweb.Ecommerce.International;
    using Dynamicweb.Ecommerce.Services;
    using Dynamicweb.Ecommerce.Shops;
    using Dynamicweb.Security.SystemTools;
    using Xunit;

    /// <summary>
    /// Its GetOutput always throws, so a run's handling of a failing provider can be checked; feed
    /// 3 names it by its full type name.
    /// </summary>
    public class ThrowingFeedProvider : FeedProvider
    {
        public override string GetOutput(Feed feed, FeedContextConfiguration configuration) => throw new InvalidOperationException();
    }

    /// <summary>
    /// One class, so the tests never run at once against the host's static stores.
    /// </summary>
    public class FeedFileExportTaskAddInTests
    {
        private static readonly DateTime Time = new DateTime(2026, 12, 1);

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs every time; Save replaces by
        /// key, so reseeding adds no duplicates, and deleting Files drops earlier exports so file
        /// counts start from zero.
        /// </summary>
        public FeedFileExportTaskAddInTests()
        {
            Languages.Save(new Language { LanguageId = "LANG1", Name = "Danish" });
            Languages.Save(new Language { LanguageId = "LANG2", Name = "English" });
            Currencies.Save(new Currency { Code = "DKK", Names = { ["LANG1"] = "Danske kroner", ["LANG2"] = "Danish krone" } });
            Shops.Save(new Shop { Id = "SHOP1", Name = "Web shop" });
            Feeds.Save(new Feed { Id = 1, Name = "Products", Provider = typeof(XmlFeedProvider).FullName, UserId = 7, Time = Time,
                LanguageIds = { "LANG1", "LANG2" }, CurrencyCodes = { "DKK", "EUR" } });
            // Feed 2 leaves UserId at 0 and Time null, which the last test relies on.
            Feeds.Save(new Feed { Id = 2, Name = "Plain", Provider = typeof(XmlFeedProvider).FullName });
            Feeds.Save(new Feed { Id = 3, Name = "Broken", Provider = typeof(ThrowingFeedProvider).FullName });
            if (Directory.Exists("Files"))
                Directory.Delete("Files", true);
            Directory.CreateDirectory("Files/Feeds");
        }

        /// <summary>
        /// Only the feed and file name vary; the language, currency and shop are fixed at LANG2,
        /// EUR and SHOP1.
        /// </summary>
        private static FeedFileExportTaskAddIn SingleTask(int feedId, string fileName)
        {
            return new FeedFileExportTaskAddIn { FeedId = feedId, FileName = fileName, FileDestination = "/Feeds", Language = "LANG2", Currency = "EUR", Shop = "SHOP1" };
        }

        private static void AssertOutput(string fileName, int feedId, FeedContextConfiguration expected)
        {
            // The expected text comes from the stub provider itself, so the file must match its
            // output for that context exactly.
            Assert.Equal(new XmlFeedProvider().GetOutput(Feeds.GetFeed(feedId), expected), File.ReadAllText("Files/Feeds/" + fileName));
        }

        [Fact]
        public void SingleRunWritesTheFeedForTheChosenLanguageCurrencyAndShop()
        {
            Assert.True(SingleTask(1, "single.xml").Run());
            // The int UserId 7 is expected as Crypto.Encrypt("7"), with the feed's Time copied
            // unchanged.
            AssertOutput("single.xml", 1, new FeedContextConfiguration { LanguageId = "LANG2", CurrencyId = "EUR", ShopId = "SHOP1", UserId = Crypto.Encrypt("7"), Time = Time });
        }

        [Fact]
        public void MultiRunWritesOneFilePerLanguageAndCurrencyPair()
        {
            // Feed 1 has two languages and two currencies, giving 2 × 2 = 4 files such as
            // multi_LANG1_DKK.xml; no shop is set, so the expected contexts have a null ShopId.
            Assert.True(new FeedFileMultiExportTaskAddIn { FeedId = 1, FileName = "multi_{LanguageId}_{CurrencyCode}.xml", FileDestination = "/Feeds" }.Run());
            Assert.Equal(4, Directory.GetFiles("Files/Feeds", "multi_*").Length);
            foreach (string language in new[] { "LANG1", "LANG2" })
            {
                foreach (string currency in new[] { "DKK", "EUR" })
                    AssertOutput($"multi_{language}_{currency}.xml", 1, new FeedContextConfiguration { LanguageId = language, CurrencyId = currency, UserId = Crypto.Encrypt("7"), Time = Time });
            }
        }

        [Fact]
        public void SingleGetOptionsListsFeedsLanguagesCurrenciesAndShops()
        {
            FeedFileExportTaskAddIn task = new FeedFileExportTaskAddIn();
            // The feed options are keyed by feed id, and all three saved feeds are listed.
            Assert.Equal(3, task.GetOptions("Feed").Count);
            Assert.Equal("Products", task.GetOptions("Feed")[1]);
            Assert.Equal("English", task.GetOptions("Language")["LANG2"]);
            // The currency label is its LANG1 name even though no Language was chosen.
            Assert.Equal("Danske kroner", task.GetOptions("Currency")["DKK"]);
            Assert.Equal("Web shop", task.GetOptions("Shop")["SHOP1"]);
        }

        [Fact]
        public void MultiGetOptionsListsOnlyFeeds()
        {
            FeedFileMultiExportTaskAddIn task = new FeedFileMultiExportTaskAddIn();
            Hashtable feeds = task.GetOptions("Feed");
            Assert.Equal(3, feeds.Count);
            Assert.Equal("Products", feeds[1]);
            // The multi task gives an empty table for Language.
            Assert.Empty(task.GetOptions("Language"));
        }

        [Fact]
        public void RunFailsAndWritesNothingForAnUnknownFeed()
        {
            // Feed 99 was never saved, so both tasks return false and write no file.
            Assert.False(SingleTask(99, "unknown.xml").Run());
            Assert.False(new FeedFileMultiExportTaskAddIn { FeedId = 99, FileName = "unknown.xml", FileDestination = "/Feeds" }.Run());
            Assert.False(File.Exists("Files/Feeds/unknown.xml"));
        }

        [Fact]
        public void FailingProviderFailsTheRunAndLeavesTheEarlierFile()
        {
            // The earlier text shows that a throwing provider leaves the old file untouched rather
            // than empty.
            File.WriteAllText("Files/Feeds/broken.xml", "earlier export");
            Assert.False(SingleTask(3, "broken.xml").Run());
            Assert.Equal("earlier export", File.ReadAllText("Files/Feeds/broken.xml"));
        }

        [Fact]
        public void FeedWithoutUserIdOrTimeLeavesTheContextsOwn()
        {
            Assert.True(SingleTask(2, "plain.xml").Run());
            // Feed 2 has a UserId of 0 and no Time, so the expected context leaves both null
            // instead of encrypting "0".
            AssertOutput("plain.xml", 2, new FeedContextConfiguration { LanguageId = "LANG2", CurrencyId = "EUR", ShopId = "SHOP1" });
        }
    }
}
