/*
 * Holds one identifier as text and maps it to and from an AmlParam under INSTANCEID after the base
 * class's keys; RInstanceID gives the parsed, checked form.
 */
using AutoMate.Core.Attributes;
using AutoMate.Core.Exceptions;
using AutoMate.Core.Interfaces;
using AutoMate.Core.Models;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using System;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class ResumeWorkflowBinder : SessionControlBinder
    {
        private string _InstanceID;

        public const string PInstanceID = "INSTANCEID";

        public string InstanceID
        {
            get { return _InstanceID; }
            set { _InstanceID = value; RaisePropertyChanged("InstanceID"); }
        }
        /// <summary>
        /// Blank text throws MissingRequiredParameterException. Non-blank text that Guid.TryParse
        /// rejects throws FormatException with the key name INSTANCEID as its message, so callers
        /// can tell the two failures apart by exception type.
        /// </summary>
        public Guid RInstanceID
        {
            get {  if (string.IsNullOrWhiteSpace(InstanceID)) throw new MissingRequiredParameterException(PInstanceID);
                Guid id;
                if (!Guid.TryParse(InstanceID, out id)) throw new FormatException(PInstanceID);
                return id;
            }
        }
   
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            InstanceID = p.GetString(PInstanceID);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PInstanceID, InstanceID);
        }


    }
}
