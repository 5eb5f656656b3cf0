// Host stand-in: the host's small shared types that the plug-in imports (enum markup, string and
// password helpers, file filters, binder parts, action attributes, the common resources).
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace AutoMate.Utilities.UI.Attributes
{
    /// <summary>How an enum member is shown (its label resource) and written in a step (its parameter text).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMarkupAttribute : Attribute
    {
        public Type ResourceClass { get; set; }
        public string LabelResource { get; set; }
        public string Parameter { get; set; }
        public bool HideFromLists { get; set; }
    }
}

namespace AutoMate.Core.Utilities
{
    using AutoMate.Utilities.UI.Attributes;

    /// <summary>Enum values as steps write them: the EnumMarkup parameter text, else the member name.</summary>
    public static class EnumParameters
    {
        public static string ToParameter(Enum value)
        {
            var fields = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => Equals(f.GetValue(null), value)).ToList();
            var field = fields.FirstOrDefault(f => f.GetCustomAttribute<EnumMarkupAttribute>()?.HideFromLists != true) ?? fields.FirstOrDefault();
            if (field == null) return value.ToString();
            return field.GetCustomAttribute<EnumMarkupAttribute>()?.Parameter ?? field.Name;
        }

        public static bool TryParse(Type enumType, string text, out object value)
        {
            text = text.Trim();
            foreach (var field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var parameter = field.GetCustomAttribute<EnumMarkupAttribute>()?.Parameter;
                if (string.Equals(parameter, text, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(field.Name, text, StringComparison.OrdinalIgnoreCase))
                {
                    value = field.GetValue(null);
                    return true;
                }
            }
            value = null;
            return false;
        }
    }

    /// <summary>Reads a named text from a resource class.</summary>
    public static class ResourceText
    {
        public static string Get(Type resourceClass, string name)
        {
            if (resourceClass == null || string.IsNullOrEmpty(name)) return name;
            var property = resourceClass.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return property?.GetValue(null) as string ?? name;
        }
    }
}

namespace AutoMate.Utilities.v11
{
    public static class StringUtilities
    {
        public const StringComparison OrdinalIgnoreCase = StringComparison.OrdinalIgnoreCase;

        /// <summary>Parses a member name (any case); a blank or unknown text gives the default.</summary>
        public static T StringToEnum<T>(this string value, T defaultValue) where T : struct
        {
            if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out T result)) return result;
            return defaultValue;
        }
    }
}

namespace AutoMate.Utilities.v11.Filter
{
    /// <summary>Which files a file step takes: a mask, an exclude mask, sub-folders and dates.</summary>
    public class FilterConstruct
    {
        public string Source { get; set; }
        public string ExcludeMask { get; set; }
        public bool SubFolder { get; set; }
        public bool IsNewer { get; set; }
        public DateTime NewerDateTime { get; set; }
        public bool IsOlder { get; set; }
        public DateTime OlderDateTime { get; set; }
    }

    /// <summary>Whether a listed entry is a file or a folder.</summary>
    public enum ItemType
    {
        File = 0,
        Folder = 1,
    }
}

namespace AutoMate.Plugins.Utilities
{
    /// <summary>Encrypts a value with a passphrase (AES, key and IV derived from the passphrase), as base64.</summary>
    public static class PasswordCrypt
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("step-parameter");

        private static Aes Create(string passphrase)
        {
            var aes = Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(passphrase ?? string.Empty, Salt, 1000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }
            return aes;
        }

        public static string Encrypt(string value, string passphrase)
        {
            if (value == null) return null;
            using (var aes = Create(passphrase))
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(value);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string Decrypt(string value, string passphrase)
        {
            if (value == null) return null;
            using (var aes = Create(passphrase))
            using (var decryptor = aes.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static bool TryDecrypt(string value, string passphrase, out string plain)
        {
            try
            {
                plain = Decrypt(value, passphrase);
                return true;
            }
            catch (FormatException) { }
            catch (ArgumentException) { }
            catch (CryptographicException) { }
            plain = null;
            return false;
        }
    }
}

namespace AutoMate.UI
{
    /// <summary>Base of the binders: tells bound views which property changed.</summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace AutoMate.Core.Models
{
    /// <summary>A date and time as a step gives it, such as "2026-01-31 08:00".</summary>
    public class DateTimeBinder
    {
        public string DateTimeExpression { get; set; }

        public DateTime Value => DateTime.Parse(DateTimeExpression, CultureInfo.InvariantCulture);
    }
}

namespace AutoMate.Core.Attributes
{
    /// <summary>
    /// A file attribute filter: letters R (read-only), A (archive), S (system), H (hidden),
    /// C (compressed) and E (encrypted), each after + (must be set) or - (must not be set).
    /// </summary>
    public class FileAttributesBinder
    {
        public string AttributeFilter { get; set; }

        public bool Matches(FileAttributes attributes)
        {
            if (string.IsNullOrWhiteSpace(AttributeFilter)) return true;
            bool wanted = true;
            foreach (char c in AttributeFilter.ToUpperInvariant())
            {
                if (c == '+' || c == '-') { wanted = c == '+'; continue; }
                FileAttributes flag;
                switch (c)
                {
                    case 'R': flag = FileAttributes.ReadOnly; break;
                    case 'A': flag = FileAttributes.Archive; break;
                    case 'S': flag = FileAttributes.System; break;
                    case 'H': flag = FileAttributes.Hidden; break;
                    case 'C': flag = FileAttributes.Compressed; break;
                    case 'E': flag = FileAttributes.Encrypted; break;
                    default: continue;
                }
                if (((attributes & flag) != 0) != wanted) return false;
            }
            return true;
        }
    }
}

namespace AutoMate.Core.Actions.Enums
{
    public enum LicenseType
    {
        Standard,
        Professional,
        Enterprise,
    }

    public enum ActionCategory
    {
        Miscellaneous,
    }
}

namespace AutoMate.Core.Actions.Activities
{
    using AutoMate.Core.Actions.Enums;

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionMetadataAttribute : Attribute
    {
        public string LicenseId { get; set; }
        public ActionCategory Category { get; set; }
        public LicenseType LicenseNeeded { get; set; }
        public Type ResourceClass { get; set; }
        public string TitleResource { get; set; }
        public string DescriptionResource { get; set; }
        public string KeywordsResource { get; set; }
        public int HelpId { get; set; }
    }
}

namespace AutoMate.Core.Dependency
{
    /// <summary>An action's tag in task files and the activity a new step takes.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionAttribute : Attribute
    {
        public string Tag { get; set; }
        public Type DefaultActivity { get; set; }
    }
}

namespace AutoMate.Resources.Plugins.Common
{
    /// <summary>Texts the host shares with every plug-in.</summary>
    public static class R
    {
        public static string EnumLabelProxyDefault => "Default";
        public static string EnumLabelProxyNone => "None";
        public static string EnumLabelProxyHttp => "HTTP";
    }
}
