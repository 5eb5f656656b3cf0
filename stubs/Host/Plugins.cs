// Host stand-in: the plug-in model of the task-automation host (plug-in, action, activity, binder),
// with the members the plug-in calls. The real host program is not part of this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using AutoMate.Core.Actions.Activities;
using AutoMate.Core.Dependency;
using AutoMate.Core.Interfaces;
using AutoMate.Core.Utilities;
using AutoMate.Plugins.Utilities;
using AutoMate.UI;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins
{
    /// <summary>A plug-in assembly's entry point.</summary>
    public abstract class PluginInfo
    {
        public virtual string Group => GetType().Name;
    }

    /// <summary>An action: a tag in a task file and the activities that belong to it.</summary>
    public abstract class ActionInfo
    {
        public const string PSession = "SESSION";

        public ActionAttribute Attribute => GetType().GetCustomAttribute<ActionAttribute>();

        public ActionMetadataAttribute Metadata => GetType().GetCustomAttribute<ActionMetadataAttribute>();

        public string Tag => Attribute?.Tag;

        public virtual string CryptPassphrase => string.Empty;

        public virtual string DefaultSessionName => "Session1";

        public virtual void DeclareExceptions(IList<AutoMateException> exceptions)
        {
        }

        protected virtual Type[] GetActivityOrder() => new Type[0];

        /// <summary>The activities in the order the action gives, each bound to this action.</summary>
        public IList<ActivityInfo> GetActivities()
        {
            return GetActivityOrder().Select(t =>
            {
                var activity = (ActivityInfo)Activator.CreateInstance(t);
                activity.Action = this;
                return activity;
            }).ToList();
        }

        public ActivityInfo FindActivity(string id)
        {
            return GetActivities().FirstOrDefault(a => string.Equals(a.Attribute?.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasSession(AmlParam p) => !string.IsNullOrEmpty(p.GetString(PSession));

        public string GetSessionName(AmlParam p) => HasSession(p) ? p.GetString(PSession) : DefaultSessionName;

        public void SetSessionName(AmlParam p, string name) => p.Set(PSession, name);
    }

    /// <summary>One activity of an action: its binder type, its step description and its run.</summary>
    public abstract class ActivityInfo
    {
        public ActionInfo Action { get; internal set; }

        public ActivityAttribute Attribute => GetType().GetCustomAttribute<ActivityAttribute>();

        public ActivityMetadataAttribute Metadata => GetType().GetCustomAttribute<ActivityMetadataAttribute>();

        public GenericBinder CreateBinder() => (GenericBinder)Activator.CreateInstance(Attribute.BinderType);

        /// <summary>Writes the step's description; by default the text of <see cref="GetStepDescription"/>.</summary>
        public virtual void DescribeStep(DescribeStepArgs args)
        {
            args.Builder.Append(GetStepDescription(args.Params));
        }

        public virtual string GetStepDescription(AmlParam p) => string.Empty;

        /// <summary>Runs the step with its loaded binder.</summary>
        public virtual void Run(GenericBinder binder, IContext context)
        {
            throw new ActionNotSupportedException();
        }
    }

    public class DescribeStepArgs
    {
        public DescribeStepArgs(GenericBinder binder, AmlParam p)
        {
            Binder = binder;
            Params = p;
        }

        public GenericBinder Binder { get; }

        public AmlParam Params { get; }

        public StringBuilder Builder { get; } = new StringBuilder();
    }

    /// <summary>Base of every binder: the step's settings, loaded from and saved to its parameters.</summary>
    public class GenericBinder : ObservableObject
    {
        private string _SessionName;

        public string SessionName
        {
            get { return _SessionName; }
            set { _SessionName = value; RaisePropertyChanged(nameof(SessionName)); }
        }

        public virtual void Load(AmlParam p, IContext context)
        {
        }

        public virtual void Save(AmlParam p, IContext context)
        {
        }

        /// <summary>A saved password is decrypted; one written by hand in plain text is taken as it is.</summary>
        protected string LoadPasswordField(AmlParam p, string value, IContext context)
        {
            return PasswordCrypt.TryDecrypt(value, context.Info.Action.CryptPassphrase, out var plain) ? plain : value;
        }

        /// <summary>Converts a whole number that a step gives under <paramref name="name"/>.</summary>
        public static int GetInt(string name, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) throw new MissingRequiredParameterException(name);
            if (!int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                throw new AutoMateException(string.Format("The parameter '{0}' must be a whole number, not '{1}'.", name, value));
            return result;
        }

        protected void SetPasswordField(AmlParam p, string value, string name, IContext context)
        {
            p.Set(name, context.Encrypt(value));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Id { get; set; }
        public Type BelongsTo { get; set; }
        public Type BinderType { get; set; }
        public string DefaultAttribute { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityMetadataAttribute : Attribute
    {
        public Type ResourceClass { get; set; }
        public string LabelResource { get; set; }
        public string TitleResource { get; set; }
        public string CategoryResource { get; set; }
        public string KeywordsResource { get; set; }
        public int HelpId { get; set; }
        public bool CreatesSession { get; set; }
    }

    /// <summary>Marks a class whose objects a step keeps as child elements.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializableClassAttribute : Attribute
    {
    }

    /// <summary>Marks a property kept as an attribute of its object's element.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SerializablePropertyAttribute : Attribute
    {
    }

    public static class EnumLabels
    {
        /// <summary>The text an enum member is shown with: its EnumMarkup label resource, else its name.</summary>
        public static string GetLabel(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var markup = field?.GetCustomAttribute<EnumMarkupAttribute>();
            if (markup?.LabelResource == null) return field == null ? null : value.ToString();
            return ResourceText.Get(markup.ResourceClass, markup.LabelResource);
        }
    }
}
