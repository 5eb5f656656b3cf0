/*
 * Exposes a get-only observable collection of workflow Parameter items. Callers change its
 * contents rather than the reference, and observers are told through CollectionChanged.
 */
using AutoMate.Plugins.SharePoint.Data;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public interface IMultiObjectBinder
    {
        ObservableCollection<Parameter> WorkflowParameters { get; }
    }
}
