/*
 * Binds SharePoint action parameters between an AmlParam key/value set and properties that raise
 * change notifications, with one binder class per action. Every binder's Load calls base.Load and
 * then copies its own keys into properties. Its Save calls base.Save and writes those keys back,
 * so Load and Save mirror each other and a set should survive a round trip. Getters prefixed with
 * R re-read a property and throw MissingRequiredParameterException carrying the key name when the
 * value is null, empty or whitespace, so blank values are caught when those getters are read, not
 * in Load. Several binders pick a mode from which keys are present and save only that mode's key,
 * and the query binders replace a blank query with a default that Save then leaves out.
 */
using System;
using AutoMate.Core;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.UI;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds a group ID plus one user identifier whose kind is recorded in userFilter. A saved set
    /// therefore carries ID and exactly one of USERID, EMAIL or LOGIN, and the identifier key is
    /// chosen from userFilter rather than stored as a separate setting.
    /// </summary>
    public class RemoveUserFromGroupBinder : SessionControlBinder
    {
        //Constants
        public const string PId = "ID";
        private string _ID;
        /// <summary>
        /// _userFilter is the only record of which key _User came from and must go back to; _User
        /// itself is a plain string with no marker of its kind.
        /// </summary>
        private RemoveUsing _userFilter;
        private string _User;

        /// <summary>
        /// These three keys are alternatives for the same value in _User, not separate fields; Load
        /// reads the first one present and Save writes just one of them.
        /// </summary>
        public const string PUserId = "USERID";
        public const string PEmail = "EMAIL";
        public const string PLogin = "LOGIN";

        public RemoveUserFromGroupBinder() { }

        //Required parameters
        public string ID
        {
            get => _ID;
            set
            {
                _ID = value;
                // Passing the PId constant as the property name works only because its value "ID"
                // equals the property name ID; if either is renamed, listeners keyed on the
                // property name stop being notified.
                RaisePropertyChanged(PId);
            }
        }

        public RemoveUsing userFilter
        {
            get => _userFilter;
            set
            {
                _userFilter = value;
                RaisePropertyChanged(nameof(userFilter));
            }
        }

        public string User
        {
            get => _User;
            set
            {
                _User = value;
                RaisePropertyChanged(nameof(User));
            }
        }
                

        //Validation for required parameters
        public string RID 
        {
            // Validates ID alone; User is not checked by any getter in this class, so a blank user
            // identifier passes through here.
            get
            {
                if (String.IsNullOrWhiteSpace(ID)) throw new MissingRequiredParameterException(PId);
                return ID;
            }
        }

        
        /// <summary>
        /// Key precedence is USERID, then EMAIL, then LOGIN. For example, a set holding both
        /// USERID=7 and EMAIL=x sets userFilter to UserId and User to "7"; the EMAIL value is
        /// ignored and disappears on the next Save.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            ID = p.GetString(PId);

            if (p.Has(PUserId))
            {
                userFilter = RemoveUsing.UserId;
                User = p.GetString(PUserId);
            }
            else if (p.Has(PEmail))
            {
                userFilter = RemoveUsing.Email;
                User = p.GetString(PEmail);
            }
            else
            {
                userFilter = RemoveUsing.Login;
                User = p.GetString(PLogin);
            }

        }

        /// <summary>
        /// Follows Load's branching in reverse, so exactly one user key is written; any userFilter
        /// other than UserId or Email, Login included, is saved under LOGIN.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PId, ID);
            if (userFilter == RemoveUsing.UserId)
            {
                p.Set(PUserId, User);
            }
            else if (userFilter == RemoveUsing.Email)
            {
                p.Set(PEmail, User);
            }
            else
            {
                p.Set(PLogin, User);
            }
        }
    }
    /// <summary>
    /// Targets a list and selects items either by a single ID or by a query. FilterBy records
    /// which, and it is derived from whether the ID key is present rather than stored under a key
    /// of its own.
    /// </summary>
    public class RemoveListItemBinder : SessionControlBinder
    {
        private FilterType _FilterBy;
        private string _Query;
        private string _Id;
        private string _List;

        public const string PList = "LIST";
        public const string PQuery = "QUERY";
        public const string PId = "ID";
        /// <summary>
        /// Fallback view XML with a row limit of 25. Load substitutes it for a missing or blank
        /// QUERY, and Save compares against it with an exact, case-sensitive match to decide
        /// whether QUERY has to be written.
        /// </summary>
        public const string Default_Query = "<View><RowLimit>25</RowLimit></View>";

        public RemoveListItemBinder() { }

        //Required parameters
        public string List
        {
            get => _List;
            set
            {
                _List = value;
                RaisePropertyChanged(nameof(List));
            }
        }

        //Optional parameters
        public FilterType FilterBy
        {
            get => _FilterBy;
            set
            {
                _FilterBy = value;
                RaisePropertyChanged(nameof(FilterBy));
            }
        }

        public string Query
        {
            get => _Query;
            set
            {
                _Query = value;
                RaisePropertyChanged(nameof(Query));
            }
        }

        public string Id
        {
            get => _Id;
            set
            {
                _Id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        //Validation for required parameters
        public string RList
        {
            get
            {
                // Only List is validated; neither Id nor Query has an R getter in this class.
                if (String.IsNullOrWhiteSpace(List)) throw new MissingRequiredParameterException(PList);
                return List;
            }
        }
        /// <summary>
        /// The ID key alone decides the mode: present means FilterType.Id, absent means
        /// FilterType.Query.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            List = p.GetString(PList);

            if (p.Has(PId))
            {
                FilterBy = FilterType.Id;
                Id = p.GetString(PId);
            }
            else
            {
                FilterBy = FilterType.Query;
            }
            // QUERY is read in both modes and defaulted when blank, so Query is never null or
            // whitespace after Load, even in Id mode where Save does not use it.
            Query = p.GetString(PQuery);
            if (String.IsNullOrWhiteSpace(Query)) Query = Default_Query;
        }
        /// <summary>
        /// Writes only the key for the active mode. Id mode writes ID and never QUERY, so a query
        /// kept in the property while in Id mode is not saved.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PList, List);


            if (FilterBy == FilterType.Query)
            {
                // Query must be non-null because Equals is an instance call; Load's fallback
                // ensures this for values that came through Load. Leaving out the default keeps
                // QUERY absent, which the next Load turns back into the same default.
                if (!Query.Equals(Default_Query))
                    p.Set(PQuery, Query);
            }
            else
            {
                p.Set(PId, Id);
            }

        }

    }
    /// <summary>
    /// Removes a role assignment at one of three scopes for either a group ID or a user login. The
    /// scope comes from which of LIST and ITEMID are present, the principal kind from whether ID is
    /// present, and the principal value is held in Add for both kinds.
    /// </summary>
    public class RemoveFromRoleBinder : SessionControlBinder
    {
        private PermissionObject _PermissionFrom;
        private string _List;
        private string _ItemId;
        private UserType _userType;
        /// <summary>
        /// _Add holds the principal for both user types: a group ID when userType is GroupID and a
        /// login when it is UserLogin.
        /// </summary>
        private string _Add;
        /// <summary>
        /// _Id is assigned only in Save, as a copy of _Add in the GroupID case; Load leaves it
        /// untouched.
        /// </summary>
        private string _Id;

        public const string PList = "LIST";
        public const string PItemId = "ITEMID";
        /// <summary>
        /// ID and LOGIN name the same value in Add under different principal kinds; Save writes one
        /// of them depending on userType.
        /// </summary>
        public const string PId = "ID";
        public const string PLogin = "LOGIN";

        public RemoveFromRoleBinder() { }

        //Required parameters
        public PermissionObject PermissionFrom
        {
            get => _PermissionFrom;
            set
            {
                _PermissionFrom = value;
                RaisePropertyChanged(nameof(PermissionFrom));
            }
        }

        public string List
        {
            get => _List;
            set
            {
                _List = value;
                RaisePropertyChanged(nameof(List));
            }
        }

        public string ItemId
        {
            get => _ItemId;
            set
            {
                _ItemId = value;
                RaisePropertyChanged(nameof(ItemId));
            }
        }

        public UserType userType
        {
            get => _userType;
            set
            {
                _userType = value;
                RaisePropertyChanged(nameof(userType));
            }
        }

        public string Add
        {
            get => _Add;
            set
            {
                _Add = value;
                RaisePropertyChanged(nameof(Add));
            }
        }

        //Optional parameters	
        public string Id
        {
            get => _Id;
            set
            {
                _Id = value;
            }
        }

        //Validation for required parameters
        public string RList
        {
            get
            {
                // List is required only in List and ListItem scope in practice, but this getter
                // checks it without looking at PermissionFrom.
                if (String.IsNullOrWhiteSpace(List)) throw new MissingRequiredParameterException(PList);
                return List;
            }

        }

        public string RId
        {
            get
            {
                // Checks Add, not Id, since Add carries the group ID; the exception names ID.
                if (String.IsNullOrWhiteSpace(Add)) throw new MissingRequiredParameterException(PId);
                return Add;
            }

        }
        public string RLogin
        {
            get
            {
                // Same check on Add as RId, differing only in naming LOGIN in the exception, so
                // callers pick the getter that matches userType to get the right key in the
                // message.
                if (String.IsNullOrWhiteSpace(Add)) throw new MissingRequiredParameterException(PLogin);
                return Add;
            }

        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            if (p.Has(PList))
            {
                // An ITEMID key means item level, but only together with LIST. Without LIST the
                // scope is the site.
                if (p.Has(PItemId))
                    PermissionFrom = PermissionObject.ListItem;
                else
                    PermissionFrom = PermissionObject.List;
            }
            else
                PermissionFrom = PermissionObject.Site;

            // List and ItemId are read regardless of the scope just chosen; at List scope ItemId
            // still receives whatever GetString returns for the absent ITEMID key, and Save does
            // not write it.
            List = p.GetString(PList);
            ItemId = p.GetString(PItemId);

            // ID present selects GroupID and takes the principal from ID; otherwise UserLogin
            // takes it from LOGIN, also when LOGIN is absent.
            if (p.Has(PId))
            {
                userType = UserType.GroupID;
                Add = p.GetString(PId);
            }
            else
            {
                userType = UserType.UserLogin;
                Add = p.GetString(PLogin);
            }

        }

        /// <summary>
        /// Writes LIST for List and ListItem scope and ITEMID only for ListItem, the inverse of
        /// Load's scope rules. For example, ListItem writes both keys, Load then sees LIST plus
        /// ITEMID and picks ListItem again; Site writes neither and Load falls back to Site.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            if (PermissionFrom != PermissionObject.Site)
            {
                p.Set(PList, List);
                if (PermissionFrom == PermissionObject.ListItem)
                {
                    p.Set(PItemId, ItemId);
                }
            }

            // These are two independent checks rather than if/else; since Load sets userType only
            // to GroupID or UserLogin, exactly one of ID and LOGIN is written for a loaded binder.
            if (userType == UserType.GroupID)
            {
                // Id is refreshed here so it matches the value being written under ID.
                Id = Add;
                p.Set(PId, Add);
            }
            if (userType == UserType.UserLogin)
                p.Set(PLogin, Add);
        }
    }

    /// <summary>
    /// Carries a source URL, a destination and a move option. URL and DESTINATION are always
    /// written, while MOVEOPERATION appears only when it is not None.
    /// </summary>
    public class MoveFileBinder : SessionControlBinder
    {
        //Constants
        public const string PUrl = "URL";
        public const string PDestination = "DESTINATION";
        public const string PMoveOperation = "MOVEOPERATION";

        private string _URL;
        private string _Destination;
        private MoveOperationOptions _MoveOperation;

        public MoveFileBinder() { }


        //Required parameters
        public string URL
        {
            get => _URL;
            set
            {
                _URL = value;
                // As with ID above, the PUrl constant doubles as the property name because its
                // value "URL" equals the property name URL.
                RaisePropertyChanged(PUrl);
            }
        }

        public string Destination
        {
            get => _Destination;
            set
            {
                _Destination = value;
                RaisePropertyChanged(nameof(Destination));
            }
        }

        public MoveOperationOptions MoveOperation
        {
            get => _MoveOperation;
            set
            {
                _MoveOperation = value;
                RaisePropertyChanged(nameof(MoveOperation));
            }
        }


        //Validation for required parameters
        public string RURL
        {
            get
            {
                if (String.IsNullOrWhiteSpace(URL)) throw new MissingRequiredParameterException(PUrl);
                return URL;
            }

        }

        public string RDestination
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Destination)) throw new MissingRequiredParameterException(PDestination);
                return Destination;
            }

        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            URL = p.GetString(PUrl);
            Destination = p.GetString(PDestination);
            // GetEnum falls back to MoveOperationOptions.None when MOVEOPERATION is absent; Save
            // depends on this by omitting the key for None.
            MoveOperation =
            p.GetEnum<MoveOperationOptions>(PMoveOperation,
                    MoveOperationOptions.None, false);


        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PUrl, URL);
            p.Set(PDestination, Destination);
            // None is the enum's default value. Leaving the key out in that case lets Load's
            // fallback supply None.
            if(MoveOperation != MoveOperationOptions.None)
            {
                p.Set(PMoveOperation, MoveOperation);             
            }
        }
    }

    /// <summary>
    /// Holds a group ID and the value stored under RESULTDATASET. Both keys are always written, and
    /// blank values are rejected only when RId or RDataset is read.
    /// </summary>
    public class GetUsersBinder : SessionControlBinder
    {
        //Constants
        public const string PId = "ID";
        public const string PDataset = "RESULTDATASET";

        private string _Id;
        private string _Dataset;

        public GetUsersBinder() { }

        //Required parameters
        public string Id
        {
            get => _Id;
            set
            {
                _Id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

 
        public string RId
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Id)) throw new MissingRequiredParameterException(PId);
                return Id;
            }
        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Id = p.GetString(PId);
            // No defaults are applied, so an absent key leaves the property with whatever
            // GetString returns for it.
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PId, Id);
            p.Set(PDataset, Dataset);

        }

    }

    /// <summary>
    /// Its only state is the RESULTDATASET value, moved unchanged by Load and Save and rejected by
    /// RDataset when blank.
    /// </summary>
    public class GetSitesBinder : SessionControlBinder
    {
        

        //Constants
        public const string PDataset = "RESULTDATASET";

        private string _Dataset;

        public GetSitesBinder() { }


        //Required parameters
        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PDataset, Dataset);
        }




    }

    /// <summary>
    /// Same single-key shape as GetSitesBinder: RESULTDATASET in, RESULTDATASET out, validated only
    /// by RDataset.
    /// </summary>
    public class GetRolesBinder : SessionControlBinder
    {
                
        //Constants
        public const string PDataset = "RESULTDATASET";

        private string _Dataset;

        public GetRolesBinder() { }


        //Required parameters
        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PDataset, Dataset);
        }

    }

    /// <summary>
    /// Same single-key shape again; the binder differs from the other dataset-only binders in its
    /// type alone.
    /// </summary>
    public class GetListsBinder : SessionControlBinder
    {

        //Constants
        public const string PDataset = "RESULTDATASET";

        private string _Dataset;

        public GetListsBinder() { }


        //Required parameters
        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PDataset, Dataset);
        }
    }

    /// <summary>
    /// Holds a list, a query, the RESULTDATASET value and a PreserveColumnNames flag. The query
    /// falls back to Default_Query, which Save omits; the other keys are always written.
    /// </summary>
    public class GetListItemsBinder : SessionControlBinder
    {

        //Constants
        public const string PList = "LIST";
        public const string PQuery = "QUERY";
        public const string PDataset = "RESULTDATASET";
        /// <summary>
        /// The key string is PRESERVECOLUMN, which differs from the property name
        /// PreserveColumnNames; stored sets use the key string.
        /// </summary>
        public const string PPreserveColumnNames = "PRESERVECOLUMN";

        public const string Default_Query = "<View><RowLimit>25</RowLimit></View>";

        private string _List;
        private string _Query;
        private string _Dataset;
        private bool _preserveColumnNames;

        public GetListItemsBinder() { }
        //Required parameters
        public string List
        {
            get => _List;
            set
            {
                _List = value;
                RaisePropertyChanged(nameof(List));
            }
        }

        public string Query
        {
            get => _Query;
            set
            {
                _Query = value;
                RaisePropertyChanged(nameof(Query));
            }
        }

        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public bool PreserveColumnNames
        {
            get => _preserveColumnNames;
            set
            {
                _preserveColumnNames = value;
                RaisePropertyChanged(nameof(PreserveColumnNames));
            }
        }

       
        /// <summary>
        /// After Load this does not throw, because Load replaces a blank QUERY with Default_Query;
        /// it throws only if Query is later set blank through the property.
        /// </summary>
        public string RQuery
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Query)) throw new MissingRequiredParameterException(PQuery);
                return Query;
            }


        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public string RList
        {
            get
            {
                if (String.IsNullOrWhiteSpace(List)) throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            List = p.GetString(PList);

            Query = p.GetString(PQuery);
            // A set without QUERY, or with QUERY of only spaces, yields Query equal to
            // Default_Query; Save then writes no QUERY key, so the set keeps that shape across
            // round trips.
            if (String.IsNullOrWhiteSpace(Query)) Query = Default_Query;
            Dataset = p.GetString(PDataset);
            PreserveColumnNames = p.GetBoolean(PPreserveColumnNames);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PList, List);

            // The instance Equals needs a non-null Query, which holds after Load. The comparison
            // is ordinal and case-sensitive, so a query that differs from the default only by case
            // or spacing is written out.
            if (!Query.Equals(Default_Query))
                p.Set(PQuery, Query);

            p.Set(PDataset, Dataset);
            // The flag is written whether true or false, so PRESERVECOLUMN is always present after
            // a Save.
            p.Set(PPreserveColumnNames,PreserveColumnNames);
        }
    }

    public class GetGroupsBinder : SessionControlBinder
    {
        //Constants
        public const string PDataset = "RESULTDATASET";

        private string _Dataset;

        public GetGroupsBinder() { }


        //Required parameters
        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }
        
        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PDataset, Dataset);
        }
    }

    /// <summary>
    /// Holds a library, the RESULTDATASET value and a PreserveColumnNames flag, all written on
    /// every Save. Load applies no defaults, so blank library or dataset values surface only
    /// through RLibrary and RDataset.
    /// </summary>
    public class GetFoldersBinder : SessionControlBinder
    {

        //Constants
        public const string PLibrary = "LIBRARY";
        public const string PDataset = "RESULTDATASET";
        public const string PPreserveColumnNames = "PRESERVECOLUMN";

        private string _Library;
        private string _Dataset;
        private bool _preserveColumnNames;

        public GetFoldersBinder() { }


        //Required parameters
        public string Library
        {
            get => _Library;
            set
            {
                _Library = value;
                RaisePropertyChanged(nameof(Library));
            }
        }

        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public bool PreserveColumnNames
        {
            get => _preserveColumnNames;
            set
            {
                _preserveColumnNames = value;
                RaisePropertyChanged(nameof(PreserveColumnNames));
            }
        }


        

        public string RLibrary
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Library)) throw new MissingRequiredParameterException(PLibrary);
                return Library;
            }
        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Library = p.GetString(PLibrary);
            Dataset = p.GetString(PDataset);
            PreserveColumnNames = p.GetBoolean(PPreserveColumnNames);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PLibrary, Library);
            p.Set(PDataset, Dataset);
            p.Set(PPreserveColumnNames, PreserveColumnNames);
        }
    }

    /// <summary>
    /// Holds a library, a query, the RESULTDATASET value and a PreserveColumnNames flag. The query
    /// follows the same default-and-omit scheme as GetListItemsBinder, but with its own default.
    /// </summary>
    public class GetFilesBinder : SessionControlBinder
    {
        //Constants
        public const string PLibrary = "LIBRARY";
        public const string PQuery = "QUERY";
        public const string PDataset = "RESULTDATASET";
        public const string PPreserveColumnNames = "PRESERVECOLUMN";

        /// <summary>
        /// Differs from the list-item default only by the recursive scope attribute; Load and Save
        /// must use this same constant for the omit-on-default round trip to work.
        /// </summary>
        public const string Default_FileQuery = "<View Scope='Recursive'><RowLimit>25</RowLimit></View>";

        private string _Library;
        private string _Query;
        private string _Dataset;
        private bool _preserveColumnNames;

        public GetFilesBinder() { }


        //Required parameters
        public string Library
        {
            get => _Library;
            set
            {
                _Library = value;
                RaisePropertyChanged(nameof(Library));
            }
        }

        public string Query
        {
            get => _Query;
            set
            {
                _Query = value;
                RaisePropertyChanged(nameof(Query));
            }
        }

        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public bool PreserveColumnNames
        {
            get => _preserveColumnNames;
            set
            {
                _preserveColumnNames = value;
                RaisePropertyChanged(nameof(PreserveColumnNames));
            }
        }

        

        public string RLibrary
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Library)) throw new MissingRequiredParameterException(PLibrary);
                return Library;
            }
        }

        public string RQuery
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Query)) throw new MissingRequiredParameterException(PQuery);
                return Query;
            }
          

        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                


                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Library = p.GetString(PLibrary);

            Query = p.GetString(PQuery);
            // As in GetListItemsBinder, this makes RQuery pass after Load unless Query is changed
            // afterwards.
            if (String.IsNullOrWhiteSpace(Query)) Query = Default_FileQuery;
            Dataset = p.GetString(PDataset);
            PreserveColumnNames = p.GetBoolean(PPreserveColumnNames);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PLibrary, Library);

            // The static String.Equals accepts a null Query without throwing, unlike the instance
            // call in GetListItemsBinder; a null Query counts as different from the default and is
            // passed on to Set.
            if(!(String.Equals(Query,Default_FileQuery)))
                p.Set(PQuery, Query);            
            p.Set(PDataset, Dataset);
            p.Set(PPreserveColumnNames, PreserveColumnNames);
        }
    }

    /// <summary>
    /// Holds a title, an ID and the RESULTDATASET value, all three always written and each
    /// validated by its own R getter.
    /// </summary>
    public class GetAttachmentsBinder : SessionControlBinder
    {
        //Constants
        public const string PTitle = "TITLE";
        public const string PId = "ID";
        public const string PDataset = "RESULTDATASET";

        private string _Title;
        private string _Id;
        private string _Dataset;

        public GetAttachmentsBinder() { }


        //Required parameters
        public string Title
        {
            get => _Title;
            set
            {
                _Title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Id
        {
            get => _Id;
            set
            {
                _Id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public string RTitle
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Title)) throw new MissingRequiredParameterException(PTitle);
                return Title;
            }
        }

        public string RId
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Id)) throw new MissingRequiredParameterException(PId);
                return Id;
            }
        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Title = p.GetString(PTitle);
            Id = p.GetString(PId);
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PTitle, Title);
            p.Set(PId, Id);
            p.Set(PDataset, Dataset);
        }
    }

    /// <summary>
    /// Derives from GenericBinder instead of SessionControlBinder and handles only the inherited
    /// SessionName, using the session helpers on context.Info.Action.
    /// </summary>
    public class EndSessionBinder : GenericBinder
    {
        

        public EndSessionBinder() { }

      

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // A set without session information still ends up with a name: the action's
            // DefaultSessionName.
            if (context.Info.Action.HasSession(p))
                SessionName = context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;

        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // SessionName is written unconditionally, so a binder loaded with the default name
            // saves it explicitly, and the next Load reads it back through GetSessionName instead
            // of the default.
            context.Info.Action.SetSessionName(p, SessionName);
        }
    }

    /// <summary>
    /// Holds a source URL, a destination and an overwrite flag; URL and DESTINATION are required
    /// through their R getters, the flag has none since a boolean cannot be blank.
    /// </summary>
    public class DownloadFileBinder : SessionControlBinder
    {
        //Constants
        public const string PUrl = "URL";
        public const string PDestination = "DESTINATION";
        public const string POverwrite = "OVERWRITE";

        private string _URL;
        private string _Destination;
        private bool _IsOverwrite;


        public DownloadFileBinder() { }


        //Required parameters
        public string URL
        {
            get => _URL;
            set
            {
                _URL = value;
                // Uses the PUrl constant as the property name, which works because its value "URL"
                // equals the property name.
                RaisePropertyChanged(PUrl);
            }
        }

        public string Destination
        {
            get => _Destination;
            set
            {
                _Destination = value;
                RaisePropertyChanged(nameof(Destination));
            }
        }

        public bool IsOverwrite
        {
            get => _IsOverwrite;
            set
            {
                _IsOverwrite = value;
                RaisePropertyChanged(nameof(IsOverwrite));
            }
        }

        

        //Validation for required parameters
        public string RURL
        {
            get
            {
                if (String.IsNullOrWhiteSpace(URL)) throw new MissingRequiredParameterException(PUrl);
                return URL;
            }

        }

        public string RDestination
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Destination)) throw new MissingRequiredParameterException(PDestination);
                return Destination;
            }

        }


        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            URL = p.GetString(PUrl);
            Destination = p.GetString(PDestination);
            IsOverwrite = p.GetBoolean(POverwrite);

        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PUrl, URL);
            p.Set(PDestination, Destination);
            p.Set(POverwrite, IsOverwrite, false);
        }
    }

    /// <summary>
    /// Holds a title and ID, an attachment name, a destination and an overwrite flag. Every string
    /// key is required through an R getter and every key is written on Save.
    /// </summary>
    public class DownloadAttachmentBinder : SessionControlBinder
    {
        //Constants
        public const string PTitle = "TITLE";
        public const string PId = "ID";
        public const string PAttachment = "ATTACHMENT";
        public const string PDestination = "DESTINATION";
        public const string POverwrite = "OVERWRITE";

        private string _Title;
        private string _Id;
        private string _Attachment;
        private string _Destination;
        private bool _IsOverwrite;

        public DownloadAttachmentBinder() { }


        //Required parameters
        public string Title
        {
            get => _Title;
            set
            {
                _Title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Id
        {
            get => _Id;
            set
            {
                _Id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public string Attachment
        {
            get => _Attachment;
            set
            {
                _Attachment = value;
                RaisePropertyChanged(nameof(Attachment));
            }
        }

        public string Destination
        {
            get => _Destination;
            set
            {
                _Destination = value;
                RaisePropertyChanged(nameof(Destination));
            }
        }

        public bool IsOverwrite
        {
            get => _IsOverwrite;
            set
            {
                _IsOverwrite = value;
                RaisePropertyChanged(nameof(IsOverwrite));
            }
        }
        

        public string RTitle
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Title)) throw new MissingRequiredParameterException(PTitle);
                return Title;
            }

        }

        public string RId
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Id)) throw new MissingRequiredParameterException(PId);
                return Id;
            }
        }

        public string RAttachment
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Attachment)) throw new MissingRequiredParameterException(PAttachment);
                return Attachment;
            }
        }

        public string RDestination
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Destination)) throw new MissingRequiredParameterException(PDestination);
                return Destination;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Title = p.GetString(PTitle);
            Id = p.GetString(PId);
            Attachment = p.GetString(PAttachment);
            Destination = p.GetString(PDestination);
            IsOverwrite = p.GetBoolean(POverwrite);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PTitle, Title);
            p.Set(PId, Id);
            p.Set(PAttachment, Attachment);
            p.Set(PDestination, Destination);
            p.Set(POverwrite, IsOverwrite, false);
        }

    }

    /// <summary>
    /// Holds a list and the RESULTDATASET value, both always written and each validated by its R
    /// getter.
    /// </summary>
    public class DescribeListBinder : SessionControlBinder
    {
        //Constants
        public const string PList = "LIST";
        public const string PDataset = "RESULTDATASET";

        private string _List;
        private string _Dataset;

        public DescribeListBinder() { }


        //Required parameters
        public string List
        {
            get => _List;
            set
            {
                _List = value;
                RaisePropertyChanged(nameof(List));
            }
        }

        public string Dataset
        {
            get => _Dataset;
            set
            {
                _Dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        public string RList
        {
            get
            {
                if (String.IsNullOrWhiteSpace(List)) throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        public string RDataset
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            List = p.GetString(PList);
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PList, List);
            p.Set(PDataset, Dataset);
        }
    }

    /// <summary>
    /// Its only state is a URL under the key URL, required through RURL.
    /// </summary>
    public class DeleteSiteBinder : SessionControlBinder
    {
        //Constants
        public const string PURL = "URL";

        private string _URL;

        public DeleteSiteBinder() { }

        //Required parameters
        public string URL
        {
            get => _URL;
            set
            {
                _URL = value;
                // PURL doubles as the property name because its value "URL" equals the property
                // name URL.
                RaisePropertyChanged(PURL);
            }
        }

        public string RURL
        {
            get
            {
                if (String.IsNullOrWhiteSpace(URL)) throw new MissingRequiredParameterException(PURL);
                return URL;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            URL = p.GetString(PURL);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PURL, URL);
        }
    }

    /// <summary>
    /// Its only state is a name under NAME, required through RName.
    /// </summary>
    public class DeleteRoleBinder : SessionControlBinder
    {
        //Constants
        public const string PName = "NAME";

        private string _Name;

        public DeleteRoleBinder() { }

        //Required parameters
        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string RName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Name)) throw new MissingRequiredParameterException(PName);
                return Name;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Name = p.GetString(PName);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PName, Name);
        }
    }

    /// <summary>
    /// Its only state is a list under LIST, required through RList.
    /// </summary>
    public class DeleteListBinder : SessionControlBinder
    {
        //Constants
        public const string PList = "LIST";


        private string _List;

        public DeleteListBinder() { }

        //Required parameters
        public string List
        {
            get => _List;
            set
            {
                _List = value;
                RaisePropertyChanged(nameof(List));
            }
        }

        public string RList
        {
            get
            {
                if (String.IsNullOrWhiteSpace(List)) throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            List = p.GetString(PList);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PList, List);
        }

    }

    /// <summary>
    /// Its only state is an ID under ID, required through RId.
    /// </summary>
    public class DeleteGroupBinder : SessionControlBinder
    {

        //Constants
        public const string PId = "ID";

        private string _Id;

        public DeleteGroupBinder() { }

        //Required parameters
        public string Id
        {
            get => _Id;
            set
            {
                _Id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public string RId
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Id)) throw new MissingRequiredParameterException(PId);
                return Id;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Id = p.GetString(PId);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PId, Id);
        }
    }

    /// <summary>
    /// Its only state is a folder under FOLDER, required through RFolder.
    /// </summary>
    public class DeleteFolderBinder : SessionControlBinder
    {
        //Constants
        public const string PFolder = "FOLDER";

        private string _Folder;

        public DeleteFolderBinder() { }

        //Required parameters
        public string Folder
        {
            get => _Folder;
            set
            {
                _Folder = value;
                RaisePropertyChanged(nameof(Folder));
            }
        }

        public string RFolder
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Folder)) throw new MissingRequiredParameterException(PFolder);
                return Folder;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            Folder = p.GetString(PFolder);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PFolder, Folder);
        }
    }

    /// <summary>
    /// Its only state is a URL under URL, required through RURL; the setter again passes the PUrl
    /// constant as the property name, relying on its value matching.
    /// </summary>
    public class DeleteFileBinder : SessionControlBinder
    {

        //Constants
        public const string PUrl = "URL";

        private string _URL;

        public DeleteFileBinder() { }


        //Required parameters
        public string URL
        {
            get => _URL;
            set
            {
                _URL = value;
                RaisePropertyChanged(PUrl);
            }
        }

        

        //Validation for required parameters
        public string RURL
        {
            get
            {
                if (String.IsNullOrWhiteSpace(URL)) throw new MissingRequiredParameterException(PUrl);
                return URL;
            }

        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            //Required parameters
            URL = p.GetString(PUrl);

        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Required parameters
            p.Set(PUrl, URL);
        }
    }
}
