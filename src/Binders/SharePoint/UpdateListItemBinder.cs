using AutoMate.Core.Interfaces;
using AutoMate.Plugins.SharePoint.Constructs;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds a target list, an item ID and the cell values to write to that item.
    /// </summary>
    public class UpdateListItemBinder : SessionControlBinder
    {
        private string _List;
        private string _ID;
        private ObservableCollection<CellDataConstruct> _DataList;
        public const string PList = "LIST";
        public const string PId = "ID";

        /// <summary>
        /// List property
        /// </summary>
        public string List { get { return _List; } set { _List = value; RaisePropertyChanged(nameof(List)); } }

        /// <summary>
        /// ID property
        /// </summary>
        public string ID { get { return _ID; } set { _ID = value; RaisePropertyChanged(nameof(ID)); } }

        /// <summary>
        /// DataList property
        /// </summary>
        public ObservableCollection<CellDataConstruct> DataList
        {
            // Created on first read, so DataList is never null for Load or Save.
            get
            {
                if (_DataList == null)
                    _DataList = new ObservableCollection<CellDataConstruct>();
                return _DataList;
            }
            set
            {
                // Assigning a new collection does not raise PropertyChanged, so bindings keep
                // showing the old instance.
                if (value != _DataList)
                    _DataList = value;
            }
        }

        /// <summary>
        /// Required return type for List
        /// </summary>
        public string RList
        {
            get
            {
                if (string.IsNullOrWhiteSpace(List))
                    throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        /// <summary>
        /// Required return type for ID
        /// </summary>
        public string RID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ID))
                    throw new MissingRequiredParameterException(PId);
                return ID;
            }
        }

        /// <summary>
        /// Load method that gets the list, ID, and the dataList for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            List = p.GetString(PList);
            ID = p.GetString(PId);
            // Clears values from an earlier load before the stored objects are read again.
            DataList.Clear();

            foreach (CellDataConstruct n in p.GetObjects<CellDataConstruct>())
            {
                // Cells with no name are skipped on load, so they disappear after a save and
                // reload.
                if (!string.IsNullOrEmpty(n.Name))
                {
                    DataList.Add(n);
                }
            }
        }

        /// <summary>
        /// Save method that saves the settings for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Objects are removed first on every save, so an empty DataList clears the cells that
            // were stored before.
            p.RemoveObjects();
            p.Set(PList, List);
            p.Set(PId, ID);

            if (DataList.Count > 0)
            {
                p.AddObjects(DataList);
            }
        }
    }
}
