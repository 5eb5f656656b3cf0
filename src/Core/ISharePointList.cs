/*
 * List operations that address each list by its title. List structures come back as ListDataset,
 * FieldConstruct or ItemConstruct values. Item rows come back as a DataSet shaped by a
 * preserveColumnNames flag, the same signature that GetFiles uses.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Plugins.SharePoint.Datasets;
using AutoMate.Plugins.Types;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Core
{
    public interface ISharePointList
    {
        List<ListDataset> GetLists();

        List<string> GetListTitles(bool onlyDocumentLibrary);

        List<ItemConstruct> GetConstructs(bool onlyDocumentLibrary);

        void CreateList(ListConstruct spList);

        void DeleteList(string title);

        void UpdateList(ListConstruct spList);

        DataSet GetListItems(string title, string query, bool preserveColumnNames);

        void AddListItem(string title, List<CellDataConstruct> fieldData);
        
        /// <summary>
        /// Takes both an item id and a query string alongside the list title.
        /// </summary>
        void RemoveListItem(string title, string id, string query);
        
        void UpdateListItem(string title, string id, List<CellDataConstruct> fieldData);

        List<FieldConstruct> DescribeList(string title);

        List<FieldConstruct> GetListColumns(string title);
    }
}
