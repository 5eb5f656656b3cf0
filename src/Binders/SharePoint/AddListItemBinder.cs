/*
 * Binds a list name and a set of cell values for adding a list item, stored in an AmlParam: the
 * name under the LIST key and the cells as attached objects. RList throws
 * MissingRequiredParameterException when the name is null. DataList is created on first read, so
 * callers never see null. Load rebuilds the collection from the stored objects, and Save replaces
 * them.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class AddListItemBinder : SessionControlBinder
    {
        private string _List;
        private ObservableCollection<CellDataConstruct> _DataList;

        public const string PList = "LIST";

        public AddListItemBinder()
        {
        }

        public string List
        {
            get { return _List; }
            set
            {
                _List = value;
                RaisePropertyChanged("List");
            }
        }

        public string RList
        {
            get
            {
                if (List == null) throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        public ObservableCollection<CellDataConstruct> DataList
        {
            get
            {
                if (_DataList == null) _DataList = new ObservableCollection<CellDataConstruct>();
                return _DataList;
            }
            // Unlike List, this setter raises no change notification; assigning null makes the
            // next read create a new empty collection.
            set { if (value != _DataList) _DataList = value; }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            List = p.GetString(PList);
            // Clearing first keeps a repeated Load from appending to cells from an earlier load;
            // cells with a null or empty Name are dropped.
            DataList.Clear();
            foreach (var cell in p.GetObjects<CellDataConstruct>())
            {
                if (!String.IsNullOrEmpty(cell.Name))
                {
                    DataList.Add(cell);
                }
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Existing objects are removed first so stale cells from an earlier save are not kept;
            // an empty DataList writes no objects, which loads back as an empty list.
            p.RemoveObjects();
            p.Set(PList, List);
            if (DataList.Count > 0)
            {
                p.AddObjects(DataList);
            }
        }
    }
}
