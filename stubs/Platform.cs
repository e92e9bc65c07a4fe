// A stand-in for the host platform's add-in, editor, security, path and scheduling types: just
// what the add-in and its start call.
namespace Dynamicweb.Extensibility.AddIns
{
    using System;
    using System.Reflection;

    /// <summary>
    /// These attributes drop their arguments in this stub, while the platform's attributes keep the
    /// name, label, description and ignore flag for the add-in system to read.
    /// </summary>
    public class AddInNameAttribute : Attribute
    {
        public AddInNameAttribute(string name) { }
    }

    public class AddInLabelAttribute : Attribute
    {
        public AddInLabelAttribute(string label) { }
    }

    public class AddInDescriptionAttribute : Attribute
    {
        public AddInDescriptionAttribute(string description) { }
    }

    public class AddInIgnoreAttribute : Attribute
    {
        public AddInIgnoreAttribute(bool ignore) { }
    }

    public class AddInParameterAttribute : Attribute
    {
        public AddInParameterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class AddInParameterEditorAttribute : Attribute
    {
        public AddInParameterEditorAttribute(Type editor, string parameters) { }
    }

    public static class AddInManager
    {
        /// <summary>A new instance of the type with that full name, or null where none is loaded.</summary>
        public static object CreateAddInInstance(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                    return Activator.CreateInstance(type);
            }
            return null;
        }
    }
}

namespace Dynamicweb.Extensibility.Editors
{
    using System.Collections;

    public class DropDownParameterEditor { }

    public class TextParameterEditor { }

    public class FolderSelectEditor { }

    public interface IDropDownOptions
    {
        Hashtable GetOptions(string dropdownName);
    }
}

namespace Dynamicweb.Security.SystemTools
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public static class Crypto
    {
        private static readonly Aes aes = Aes.Create();

        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
        }
    }
}

namespace Dynamicweb.Core
{
    using System.IO;

    public static class SystemInformation
    {
        /// <summary>
        /// Maps a path under the application's root, here the current directory.
        /// </summary>
        public static string MapPath(string path)
        {
            string root = Directory.GetCurrentDirectory();
            return Path.Combine(root, path.TrimStart('/'));
        }
    }
}

namespace Dynamicweb.Scheduling
{
    public abstract class BaseScheduledTaskAddIn
    {
        public abstract bool Run();
    }
}
