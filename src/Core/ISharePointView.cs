/*
 * View operations keyed by list title and view title. AddView takes a ViewConstruct, while
 * UpdateView takes the separate UpdateViewConstruct type.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Plugins.SharePoint.Datasets;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Core


{
    public interface ISharePointView
    {
        List<ViewDataset> GetViews(string listTitle);

        void DeleteView(string listTitle, string viewTitle);

        void UpdateView(string listTitle, string viewTitle, UpdateViewConstruct viewConstruct);

        void AddView(string listTitle, ViewConstruct viewConstruct);
    }
}
