/*
 * Two scheduled-task add-ins write a feed's rendered output to files under the Files folder. The
 * single task builds a context from its chosen language, currency and shop. The multi task loops
 * over every language and currency pair listed on the feed and makes one file per pair. Both call
 * FeedExportHelper.GenerateFile, which loads the feed, copies its user and time into the context,
 * renders through the feed's provider add-in and writes UTF-8 text. Each task class locks on its
 * own static object, so runs of one class never overlap, and any exception becomes a false result.
 */
namespace Dynamicweb.Scheduling.Providers.FeedFileExportTaskAddIn
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Dynamicweb.Ecommerce.Feeds;
    using Dynamicweb.Ecommerce.Services;
    using Dynamicweb.Extensibility.AddIns;
    using Dynamicweb.Ecommerce.International;
    using Dynamicweb.Ecommerce.Shops;
    using Dynamicweb.Extensibility.Editors;
    using Dynamicweb.Security.SystemTools;

    internal static class FeedExportHelper
    {
        /// <summary>
        /// Returns false only when no feed has this id; other failures surface as exceptions, which
        /// both callers catch. It changes the context object passed in, so callers build a fresh
        /// one per file.
        /// </summary>
        internal static bool GenerateFile(int feedId, string fileDestination, string filename, FeedContextConfiguration feedContextConfiguration)
        {
            Feed feed = Feeds.GetFeed(feedId);
            if (feed == null)
            {
                return false;
            }

            // The user id is set only when it is positive, and it is stored encrypted rather than
            // as the raw number.
            if (feed.UserId > 0)
                feedContextConfiguration.UserId = Crypto.Encrypt(feed.UserId.ToString());

            // The feed's time replaces the context's value only when the feed has one.
            if (feed.Time != null)
                feedContextConfiguration.Time = feed.Time;

            // The provider is created from the type name stored on the feed, and it returns the
            // whole output as one string.
            FeedProvider provider = AddInManager.CreateAddInInstance(feed.Provider) as FeedProvider;
            string feedOutput = provider.GetOutput(feed, feedContextConfiguration);

            // The destination is appended to "/Files" before mapping, so a destination "/Export"
            // and name "feed.xml" write feed.xml inside the mapped Files/Export folder;
            // FileMode.Create overwrites any existing file.
            using (FileStream stream = new FileStream(Path.Combine(Core.SystemInformation.MapPath("/Files" + fileDestination), filename), FileMode.Create))
            {
                // Encoding.UTF8 writes a byte order mark at the start of the file; the writer uses
                // a 64 KB buffer.
                using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8, 65536))
                {
                    writer.Write(feedOutput);
                    writer.Close();
                }
                stream.Close();
            }
            return true;
        }
    }

    [AddInName("Dynamicweb.Scheduling.Providers.FeedFileExportTaskAddIn")]
    [AddInLabel("Feed File Export Task")]
    [AddInDescription("The scheduled task used for exporting the output from a feed to a file")]
    [AddInIgnore(false)]
    public class FeedFileExportTaskAddIn : BaseScheduledTaskAddIn, IDropDownOptions
    {
        /// <summary>
        /// One lock shared by every instance of this class; the multi-export class has its own, so
        /// the two tasks can still run at the same time.
        /// </summary>
        private static readonly object objMutex = new object();

        [AddInParameter("Feed"), AddInParameterEditor(typeof(DropDownParameterEditor), "inputClass=inputControl")]
        public int FeedId { get; set; }

        [AddInParameter("File Name"), AddInParameterEditor(typeof(TextParameterEditor), "inputClass=inputControl")]
        public string FileName { get; set; }

        [AddInParameter("File destination"), AddInParameterEditor(typeof(FolderSelectEditor), "inputClass=inputControl")]
        public string FileDestination { get; set; }

        [AddInParameter("Language"), AddInParameterEditor(typeof(DropDownParameterEditor), "inputClass=inputControl")]
        public string Language { get; set; }

        [AddInParameter("Currency"), AddInParameterEditor(typeof(DropDownParameterEditor), "inputClass=inputControl")]
        public string Currency { get; set; }

        [AddInParameter("Shop"), AddInParameterEditor(typeof(DropDownParameterEditor), "inputClass=inputControl")]
        public string Shop { get; set; }

        public override bool Run()
        {
            lock (objMutex)
            {
                try
                {
                    FeedContextConfiguration feedContextConfiguration = new FeedContextConfiguration
                    {
                        CurrencyId = Currency,
                        LanguageId = Language,
                        ShopId = Shop
                    };
                    // Returns false when the feed is missing; an exception from rendering or
                    // writing also ends as false.
                    return FeedExportHelper.GenerateFile(FeedId, FileDestination, FileName, feedContextConfiguration);
                }
                catch (Exception)
                {
                    return false;
                }


            }
        }
        /// <summary>
        /// The switch keys on the parameter names given in the AddInParameter attributes, and an
        /// unknown name yields an empty table. Hashtable.Add throws on a duplicate key.
        /// </summary>
        public Hashtable GetOptions(string dropdownName)
        {
            Hashtable items = new Hashtable();
            switch (dropdownName)
            {
                case "Feed":
                    foreach (Feed feed in Feeds.GetFeeds())
                    {
                        items.Add(feed.Id, feed.Name);
                    }
                    break;
                case "Language":
                    foreach (Language language in Languages.GetLanguages())
                    {
                        items.Add(language.LanguageId, language.Name);
                    }
                    break;
                case "Currency":
                    // Currency names are shown in the default language, whatever language is
                    // selected.
                    string languageId = Languages.GetDefaultLanguageId();
                    foreach (Currency currency in Currencies.GetAllCurrencies())
                    {
                        items.Add(currency.Code, currency.GetName(languageId));
                    }
                    break;
                case "Shop":
                    foreach (Shop shop in Shops.GetShops())
                    {
                        items.Add(shop.Id, shop.Name);
                    }
                    break;
            }
            return items;
        }
    }

    [AddInName("Dynamicweb.Scheduling.Providers.FeedFileMultiExportTaskAddIn")]
    [AddInLabel("Feed File Multi Export Task")]
    [AddInDescription("The scheduled task used for exporting the output from a feed to a file")]
    [AddInIgnore(true)]
    public class FeedFileMultiExportTaskAddIn : BaseScheduledTaskAddIn, IDropDownOptions
    {
        private static readonly object objMutex = new object();

        [AddInParameter("Feed"), AddInParameterEditor(typeof(DropDownParameterEditor), "inputClass=inputControl")]
        public int FeedId { get; set; }

        [AddInParameter("File Name"), AddInParameterEditor(typeof(TextParameterEditor), "inputClass=inputControl;infoText=This should contain the name of the generated file. It's possible to use the placeholders {LanguageId} and {CurrencyCode}")]
        public string FileName { get; set; }

        [AddInParameter("File destination"), AddInParameterEditor(typeof(FolderSelectEditor), "inputClass=inputControl")]
        public string FileDestination { get; set; }

        /// <summary>
        /// The result starts true and is ANDed per file, so one missing-feed result makes the run
        /// false while later files are still written. An exception stops the remaining pairs.
        /// </summary>
        public override bool Run()
        {
            lock (objMutex)
            {
                bool success = true;
                try
                {
                    // A missing feed makes the next line throw, which the catch turns into false.
                    Feed feed = Feeds.GetFeed(FeedId);
                    List<string> currencyCodes = feed.CurrencyCodes;
                    foreach (string languageId in feed.LanguageIds)
                    {
                        foreach (string currencyCode in currencyCodes)
                        {
                            // Placeholders are replaced only in the name stem, keeping the
                            // extension. For example, "feed_{LanguageId}_{CurrencyCode}.xml" with
                            // "LANG1" and "EUR" gives "feed_LANG1_EUR.xml". Without placeholders,
                            // every pair writes the same name and each file overwrites the
                            // previous one.
                            string extension = Path.GetExtension(FileName);
                            string fileNameToSave = Path.GetFileNameWithoutExtension(FileName)
                                .Replace("{LanguageId}", languageId)
                                .Replace("{CurrencyCode}", currencyCode) + extension;
                            // No shop is set here, unlike the single-export task.
                            FeedContextConfiguration feedContextConfiguration = new FeedContextConfiguration { CurrencyId = currencyCode, LanguageId = languageId };
                            success &= FeedExportHelper.GenerateFile(FeedId, FileDestination, fileNameToSave, feedContextConfiguration);
                        }
                    }
                }
                catch (Exception)
                {

                    success = false;
                }
                return success;
            }
        }

        /// <summary>
        /// Only the Feed dropdown gets options; any other name gets an empty table.
        /// </summary>
        public Hashtable GetOptions(string dropdownName)
        {
            Hashtable items = new Hashtable();
            if (dropdownName == "Feed")
            {
                foreach (Feed feed in Feeds.GetFeeds())
                {
                    items.Add(feed.Id, feed.Name);
                }
            }
            return items;
        }
    }
}
