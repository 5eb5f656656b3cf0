using System;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// UI Binder for CreateGroupActivity
    /// </summary>
    public class CreateGroupBinder : SessionControlBinder
    {
        #region Data Members

        private string _Title;
        private string _Description;
        private string _RoleType;

        #endregion

        #region Constants

        public const string PTitle = "TITLE";
        public const string PDesc = "DESC";
        public const string PRoleType = "ROLETYPE";
        /// <summary>
        /// Compared without regard to case in Save, so "read" and "Read" are both treated as the
        /// default and not written.
        /// </summary>
        public const string Default_RoleType = "Read";

        #endregion

        #region Constructors

        public CreateGroupBinder()
            : base()
        { }


        #endregion

        #region Properties

        /// <summary>
        /// Get or set the Title
        /// </summary>
        public String Title
        {
            get
            {
                return this._Title;
            }
            set
            {
                this._Title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Get or set the Description
        /// </summary>
        public String Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Get or set the Permission Role Definition Type
        /// </summary>
        public String RoleType
        {
            get
            {
                return this._RoleType;
            }
            set
            {
                this._RoleType = value;
                RaisePropertyChanged("RoleType");
            }
        }

        /// <summary>
        /// Get required Title
        /// </summary>
        /// <exception cref="MissingRequiredParameterException"></exception>
        public String RTitle
        {
            get
            {
                // Read when the step runs; a null or whitespace-only title throws with the TITLE
                // key.
                if (String.IsNullOrWhiteSpace(this.Title))
                    throw new MissingRequiredParameterException(PTitle);
                return this.Title;
            }
        }

        /// <summary>
        /// Get required Role Type
        /// </summary>
        /// <exception cref="MissingRequiredParameterException"></exception>
        public String RRoleType
        {
            get
            {
                // A whitespace-only role also throws here, even though Load supplies "Read"
                // whenever the key is missing.
                if (String.IsNullOrWhiteSpace(this.RoleType))
                    throw new MissingRequiredParameterException(PRoleType);
                return this.RoleType;
            }
        }

        #endregion


        #region Binder Methods

        /// <summary>
        /// Binder override. Load UI with the parameters passed from AML
        /// </summary>
        /// <param name="p">Parameters containing Binder settings</param>
        /// <param name="context">AML Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            // The base class loads the shared session settings first.
            base.Load(p, context);

            //Get the parameters
            this.Title = p.GetString(PTitle);
            this.Description = p.GetString(PDesc);
            // A step saved with the default role has no ROLETYPE key, so this fallback restores
            // "Read".
            this.RoleType = p.GetString(PRoleType, Default_RoleType);
        }

        /// <summary>
        /// Binder override. Called when a binder is closed. Save UI configuration to AML
        /// </summary>
        /// <param name="p">Parameter container</param>
        /// <param name="context">AML Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Set the parameters
            p.Set(PTitle, this.Title);
            if (!String.IsNullOrEmpty(this.Description))
                p.Set(PDesc, this.Description);
            // Only a role other than the default is written, which keeps saved steps small and
            // relies on the Load fallback.
            if (!this.RoleType.Equals(Default_RoleType, StringComparison.InvariantCultureIgnoreCase))
            {
                p.Set(PRoleType, this.RoleType);
            }
        }

        #endregion
    }
}
