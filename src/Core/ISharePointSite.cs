/*
 * Site operations. Templates are listed either as names or as ItemConstruct values, CreateSite
 * returns a SiteConstruct, DeleteSite takes a URL, and Search turns a SearchConstruct into
 * results.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Core
{
    public interface ISharePointSite
    {
        List<string> GetSiteTemplates();

        List<ItemConstruct> GetSiteTemplateConstruct();

        List<SiteConstruct> GetSites();

        SiteConstruct CreateSite(SiteConstruct site);

        void DeleteSite(string url);

        void UpdateSite(SiteConstruct site);

        List<SearchResultConstruct> Search(SearchConstruct search);
    }
}
