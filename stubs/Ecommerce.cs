// A stand-in for the host platform's shop: its feeds, a feed provider, and in-memory stores of
// feeds, languages, currencies and shops, filled through each store's Save.
namespace Dynamicweb.Ecommerce.Feeds
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    public class Feed
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>The full type name of the feed's provider.</summary>
        public string Provider { get; set; }
        public int UserId { get; set; }
        public DateTime? Time { get; set; }
        public List<string> LanguageIds { get; set; } = new List<string>();
        public List<string> CurrencyCodes { get; set; } = new List<string>();
    }

    public class FeedContextConfiguration
    {
        public string UserId { get; set; }
        public DateTime? Time { get; set; }
        public string LanguageId { get; set; }
        public string CurrencyId { get; set; }
        public string ShopId { get; set; }
    }

    public abstract class FeedProvider
    {
        public abstract string GetOutput(Feed feed, FeedContextConfiguration configuration);
    }

    /// <summary>Stands in for the host's feed providers: one element showing what it was given.</summary>
    public class XmlFeedProvider : FeedProvider
    {
        public override string GetOutput(Feed feed, FeedContextConfiguration configuration)
        {
            return new XElement("feed",
                new XElement("id", feed.Id),
                new XElement("name", feed.Name),
                new XElement("language", configuration.LanguageId),
                new XElement("currency", configuration.CurrencyId),
                new XElement("shop", configuration.ShopId),
                new XElement("user", configuration.UserId),
                new XElement("time", configuration.Time)).ToString();
        }
    }
}

namespace Dynamicweb.Ecommerce.International
{
    using System.Collections.Generic;

    public class Language
    {
        public string LanguageId { get; set; }
        public string Name { get; set; }
    }

    public class Currency
    {
        public string Code { get; set; }
        /// <summary>The currency's name by language id.</summary>
        public Dictionary<string, string> Names { get; } = new Dictionary<string, string>();

        public string GetName(string languageId)
        {
            return Names.GetValueOrDefault(languageId, Code);
        }
    }
}

namespace Dynamicweb.Ecommerce.Shops
{
    public class Shop
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}

namespace Dynamicweb.Ecommerce.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Dynamicweb.Ecommerce.Feeds;
    using Dynamicweb.Ecommerce.International;
    using Dynamicweb.Ecommerce.Shops;

    public static class Feeds
    {
        private static readonly Dictionary<int, Feed> items = new Dictionary<int, Feed>();

        public static Feed GetFeed(int id) => items.GetValueOrDefault(id);
        public static IEnumerable<Feed> GetFeeds() => items.Values;
        public static void Save(Feed feed) => items[feed.Id] = feed;
    }

    public static class Languages
    {
        private static readonly Dictionary<string, Language> items = new Dictionary<string, Language>();

        public static IEnumerable<Language> GetLanguages() => items.Values;
        public static string GetDefaultLanguageId() => items.Keys.FirstOrDefault();
        public static void Save(Language language) => items[language.LanguageId] = language;
    }

    public static class Currencies
    {
        private static readonly Dictionary<string, Currency> items = new Dictionary<string, Currency>();

        public static IEnumerable<Currency> GetAllCurrencies() => items.Values;
        public static void Save(Currency currency) => items[currency.Code] = currency;
    }

    public static class Shops
    {
        private static readonly Dictionary<string, Shop> items = new Dictionary<string, Shop>();

        public static IEnumerable<Shop> GetShops() => items.Values;
        public static void Save(Shop shop) => items[shop.Id] = shop;
    }
}
