// Host stand-in: the errors a step can raise, as the host declares and reports them.
using System;

namespace AutoMate.Plugins
{
    public class AutoMateException : Exception
    {
        public AutoMateException(string message) : base(message)
        {
        }

        public AutoMateException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class ActionNotSupportedException : AutoMateException
    {
        public ActionNotSupportedException() : base("The activity is not supported.")
        {
        }
    }

    public class MissingRequiredParameterException : AutoMateException
    {
        public MissingRequiredParameterException() : base("A required parameter is missing.")
        {
        }

        public MissingRequiredParameterException(string parameterName)
            : base(string.Format("The required parameter '{0}' is missing.", parameterName))
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }

    public class VariableNotFoundException : AutoMateException
    {
        public VariableNotFoundException() : base("The variable was not found.")
        {
        }

        public VariableNotFoundException(string name) : base(string.Format("The variable '{0}' was not found.", name))
        {
        }
    }

    public class VariableUpdateException : AutoMateException
    {
        public VariableUpdateException() : base("The variable could not be updated.")
        {
        }
    }

    public class DatasetPopulationException : AutoMateException
    {
        public DatasetPopulationException() : base("The dataset could not be populated.")
        {
        }
    }

    /// <summary>An error of the action's own, identified by one of its error codes.</summary>
    public class ActivityException : AutoMateException
    {
        public ActivityException(Enum code, string message) : base(message)
        {
            Code = code;
        }

        public ActivityException(Enum code, string message, Exception inner) : base(message, inner)
        {
            Code = code;
        }

        public Enum Code { get; }
    }
}

namespace AutoMate.Core.Exceptions
{
    /// <summary>A task step names an action or an activity that is not loaded.</summary>
    public class UnknownActivityException : AutoMate.Plugins.AutoMateException
    {
        public UnknownActivityException(string name) : base(string.Format("No activity '{0}' is loaded.", name))
        {
        }
    }
}
