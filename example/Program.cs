// The start: plays the host platform's scheduler, which creates a task, sets its stored
// parameters and calls Run, and its task editor, which fills the dropdowns from GetOptions.
// Usage: dotnet run --project example -- TaskClassName "Parameter name=value" ...
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Dynamicweb.Ecommerce.Feeds;
using Dynamicweb.Ecommerce.International;
using Dynamicweb.Ecommerce.Services;
using Dynamicweb.Ecommerce.Shops;
using Dynamicweb.Extensibility.AddIns;
using Dynamicweb.Extensibility.Editors;
using Dynamicweb.Scheduling;
using Dynamicweb.Scheduling.Providers.FeedFileExportTaskAddIn;

// The static stores are filled before the task is created, because its dropdowns and Run look up
// languages, currencies, shops and feeds from them.
Languages.Save(new Language { LanguageId = "LANG1", Name = "Danish" });
Languages.Save(new Language { LanguageId = "LANG2", Name = "English" });
// Names are keyed by language id, and Currency.GetName falls back to the code when a language has
// no entry.
Currencies.Save(new Currency { Code = "DKK", Names = { ["LANG1"] = "Danske kroner", ["LANG2"] = "Danish krone" } });
Currencies.Save(new Currency { Code = "EUR", Names = { ["LANG1"] = "Euro", ["LANG2"] = "Euro" } });
Currencies.Save(new Currency { Code = "USD", Names = { ["LANG1"] = "Amerikanske dollar", ["LANG2"] = "US dollar" } });
Shops.Save(new Shop { Id = "SHOP1", Name = "Web shop" });
Shops.Save(new Shop { Id = "SHOP2", Name = "Outlet" });
string provider = typeof(XmlFeedProvider).FullName;
// Feed 1 has a user, a time and two languages by two currencies, so a multi export makes four
// files. Feed 2 has neither, and only one pair.
Feeds.Save(new Feed { Id = 1, Name = "Products", Provider = provider, UserId = 7, Time = new DateTime(2026, 12, 1),
    LanguageIds = { "LANG1", "LANG2" }, CurrencyCodes = { "DKK", "EUR" } });
Feeds.Save(new Feed { Id = 2, Name = "Outlet products", Provider = provider, LanguageIds = { "LANG2" }, CurrencyCodes = { "USD" } });
// Exports land under Files, so a FileDestination of "/Feeds" writes into Files/Feeds.
Directory.CreateDirectory("Files/Feeds");

// args[0] is the bare class name, prefixed here with the namespace, so
// "FeedFileMultiExportTaskAddIn" becomes its full name; with no arguments, args[0] throws.
BaseScheduledTaskAddIn task = (BaseScheduledTaskAddIn)AddInManager.CreateAddInInstance(typeof(FeedFileExportTaskAddIn).Namespace + "." + args[0]);
// Keys are the attribute's Name, not the property name, and two properties with one Name make
// ToDictionary throw.
var parameters = task.GetType().GetProperties().Where(p => p.IsDefined(typeof(AddInParameterAttribute)))
    .ToDictionary(p => p.GetCustomAttribute<AddInParameterAttribute>().Name);
// Splitting at the first '=' only keeps later ones in the value: "A=b=c" gives "A" and "b=c".
foreach (string[] pair in args.Skip(1).Select(argument => argument.Split('=', 2)))
{
    // A name that no parameter carries throws KeyNotFoundException.
    PropertyInfo property = parameters[pair[0]];
    // The text is converted to the property's type, e.g. "1" to an int feed id.
    property.SetValue(task, Convert.ChangeType(pair[1], property.PropertyType));
}

foreach (string name in parameters.Keys)
{
    // The task is assumed to offer dropdowns; a name with no options prints nothing.
    foreach (DictionaryEntry option in ((IDropDownOptions)task).GetOptions(name))
        Console.WriteLine($"{name} option: {option.Key} = {option.Value}");
}
Console.WriteLine($"Run: {task.Run()}");
// Everything under Files is printed, so a failed run shows only what was there before.
foreach (string file in Directory.GetFiles("Files", "*", SearchOption.AllDirectories))
    Console.WriteLine($"{file}:{Environment.NewLine}{File.ReadAllText(file)}");
