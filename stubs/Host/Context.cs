// Host stand-in: what a step sees of the running task (its action, sessions, datasets and
// variables), and the host's part of running a task file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AutoMate.Core.Actions;
using AutoMate.Core.Exceptions;
using AutoMate.Core.Interfaces;
using AutoMate.Plugins;
using AutoMate.Plugins.Types;
using AutoMate.Plugins.Utilities;

namespace AutoMate.Core.Interfaces
{
    public interface IStepInfo
    {
        ActionInfo Action { get; }
    }
}

namespace AutoMate.Plugins
{
    public interface IContext
    {
        IStepInfo Info { get; }

        string Encrypt(string value);

        string Decrypt(string value);

        object GetSession(string name);

        void SetSession(string name, object session);

        void RemoveSession(string name);

        void SetDataset(string name, DataSet dataSet);

        void SetVariable(string name, object value);
    }
}

namespace AutoMate.Core.Actions
{
    /// <summary>The actions a plug-in assembly holds, found by their tag.</summary>
    public static class ActionCatalog
    {
        public static IList<ActionInfo> Load(Assembly assembly)
        {
            return assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(ActionInfo).IsAssignableFrom(t) && t.IsDefined(typeof(Dependency.ActionAttribute)))
                .Select(t => (ActionInfo)Activator.CreateInstance(t)).ToList();
        }
    }
}

namespace AutoMate.Core
{
    public class TaskContext : IContext, IStepInfo
    {
        public TaskContext(ActionInfo action)
        {
            Action = action;
        }

        public ActionInfo Action { get; }

        public IStepInfo Info => this;

        public Dictionary<string, object> Sessions { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, DataSet> Datasets { get; } = new Dictionary<string, DataSet>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string Encrypt(string value) => PasswordCrypt.Encrypt(value, Action.CryptPassphrase);

        public string Decrypt(string value) => PasswordCrypt.Decrypt(value, Action.CryptPassphrase);

        public object GetSession(string name) => name != null && Sessions.TryGetValue(name, out var session) ? session : null;

        public void SetSession(string name, object session) => Sessions[name] = session;

        public void RemoveSession(string name)
        {
            if (Sessions.TryGetValue(name, out var session)) (session as IDisposable)?.Dispose();
            Sessions.Remove(name);
        }

        public void SetDataset(string name, DataSet dataSet)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new DatasetPopulationException();
            Datasets[name] = dataSet;
        }

        public void SetVariable(string name, object value)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new VariableUpdateException();
            Variables[name] = value;
        }
    }

    /// <summary>What one step gave: its description, the datasets and variables it set, or its error.</summary>
    public class StepResult
    {
        public AmlParam Step { get; set; }
        public string Description { get; set; }
        public Exception Error { get; set; }
        public Dictionary<string, DataSet> Datasets { get; } = new Dictionary<string, DataSet>();
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The host's part of a task: for each step it finds the activity, creates its binder, loads the
    /// step into it, describes the step, saves the binder back into the step and runs the step.
    /// </summary>
    public class TaskRunner
    {
        public TaskRunner(ActionInfo action)
        {
            Action = action;
            Context = new TaskContext(action);
        }

        public ActionInfo Action { get; }

        public TaskContext Context { get; }

        /// <summary>The steps of a task file: each element tagged with the action's tag, at the top or inside a root element.</summary>
        public IEnumerable<AmlParam> ReadSteps(string taskFile)
        {
            var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, IgnoreComments = true };
            using (var reader = XmlReader.Create(taskFile, settings))
            {
                var elements = new List<XElement>();
                reader.MoveToContent();
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element) elements.Add((XElement)XNode.ReadFrom(reader));
                    else reader.Read();
                }
                return elements.SelectMany(e => IsStep(e) ? new[] { e } : e.Descendants().Where(IsStep)).Select(e => new AmlParam(e)).ToList();
            }
        }

        private bool IsStep(XElement e) => string.Equals(e.Name.LocalName, Action.Tag, StringComparison.OrdinalIgnoreCase);

        public ActivityInfo FindActivity(AmlParam step)
        {
            var id = step.GetString("ACTIVITY") ?? Action.GetType().GetCustomAttribute<Dependency.ActionAttribute>()?.DefaultActivity?
                .GetCustomAttribute<ActivityAttribute>()?.Id;
            return Action.FindActivity(id) ?? throw new UnknownActivityException(id);
        }

        /// <summary>Loads the step into its activity's binder, describes it and saves the binder back into the step.</summary>
        public StepResult Describe(AmlParam step)
        {
            var activity = FindActivity(step);
            var binder = activity.CreateBinder();
            binder.Load(step, Context);
            var args = new DescribeStepArgs(binder, step);
            activity.DescribeStep(args);
            var saved = new AmlParam(step.Element.Name.LocalName);
            saved.Set("ACTIVITY", activity.Attribute.Id);
            binder.Save(saved, Context);
            return new StepResult { Step = saved, Description = args.Builder.ToString() };
        }

        /// <summary>Describes the step, then runs it with a binder loaded from the step; an error is kept in the result.</summary>
        public StepResult Run(AmlParam step)
        {
            StepResult result = null;
            var datasets = new Dictionary<string, DataSet>(Context.Datasets);
            var variables = new Dictionary<string, object>(Context.Variables);
            try
            {
                result = Describe(step);
                var activity = FindActivity(step);
                var binder = activity.CreateBinder();
                binder.Load(Expand(step), Context);
                activity.Run(binder, Context);
            }
            catch (Exception e)
            {
                result = result ?? new StepResult { Step = step };
                result.Error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            }
            foreach (var pair in Context.Datasets.Where(d => !datasets.TryGetValue(d.Key, out var old) || old != d.Value))
                result.Datasets[pair.Key] = pair.Value;
            foreach (var pair in Context.Variables.Where(v => !variables.TryGetValue(v.Key, out var old) || !Equals(old, v.Value)))
                result.Variables[pair.Key] = pair.Value;
            return result;
        }

        public IEnumerable<StepResult> RunTask(string taskFile) => ReadSteps(taskFile).Select(Run);

        /// <summary>The step as it runs: each %name% of a variable the task has set is replaced by its value,
        /// each %dataset.column% by that column's value in the dataset's first row.</summary>
        private AmlParam Expand(AmlParam step)
        {
            var element = new XElement(step.Element);
            foreach (var attribute in element.DescendantsAndSelf().SelectMany(e => e.Attributes()))
                attribute.Value = System.Text.RegularExpressions.Regex.Replace(attribute.Value, "%([^%]+)%",
                    m => Context.Variables.TryGetValue(m.Groups[1].Value, out var value) || Cell(m.Groups[1].Value, out value) ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : m.Value);
            return new AmlParam(element);
        }

        private bool Cell(string name, out object value)
        {
            var parts = name.Split('.');
            value = parts.Length == 2 && Context.Datasets.TryGetValue(parts[0], out var dataSet) && dataSet.Rows.Count > 0 && dataSet.Columns.Contains(parts[1])
                ? dataSet.Rows[0][parts[1]] : null;
            return value != null;
        }
    }
}
