/*
 * Holds the connection settings for a SharePoint session and maps them to and from AmlParam keys.
 * Load reads the server version first and then takes one of three branches: SharePoint2010 with
 * object-model auth, SharePointOnline with one of four online auth modes, or any other version
 * with web-service auth. Each branch reads only the credential keys its mode uses, decrypting ids
 * with context.Decrypt and secrets with LoadPasswordField. SaveCustom mirrors these branches
 * through context.Encrypt and SetPasswordField and leaves out values equal to Load's fallbacks.
 * Several setters cascade into the flags EnableDomain, EnableAuth, UseAuth and EnableProxyAcct, so
 * the order in which properties are assigned matters.
 */
using System;
using AutoMate.Core.Actions;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class CreateSessionBinder : GenericBinder
    {
        #region Fields
        /// <summary>
        /// Decides what Save writes after SaveCustom: the site name and notes when true, the
        /// session name when false.
        /// </summary>
        private bool _BrowserMode;
        private ServerType _ServerVersion;
        private string _URL;
        private string _SiteName;
        private string _Notes;
        private bool _EnableDomain;
        
        private ObjectModelAuthMode _ObjAuthMode;
        private WebServiceAuthMode _WebAuthMode;
        private SharePointOnlineAuthMode _SPOAuthMode;
        private string _ClientId;
        private string _AADClientId;
        private string _AADTenantId;
        private string _ClientSecret;
        private string _UserName;
        private string _UserPassword;
        private string _Domain;
        private string _Certificate;
        private string _AADCertificate;
        private string _AADCertificatePassword;
        private bool _IgnoreServerCertificate;
        /// <summary>
        /// Kept as text and compared with Default_Timeout as a string in SaveCustom.
        /// </summary>
        private string _Timeout;
        private string _AuthType;
        private ProxyType _ProxyType;
        private bool _UseAuth;
        private bool _EnableAuth;
        private bool _EnableProxyAcct;
        private string _ProxyServer;
        private string _ProxyUser;
        private string _ProxyPort;
        private string _ProxyPassword;
        #endregion
        #region Constructor
        public CreateSessionBinder()
        {
        }
		#endregion
        #region Properties
        public bool BrowserMode
        {
            get { return _BrowserMode; }
            set { _BrowserMode = value; base.RaisePropertyChanged("BrowserMode"); }
        }

        public ServerType ServerVersion
        {
            get { return _ServerVersion; }
            set
            {            
                _ServerVersion = value;
                // Assigning the current auth mode to itself reruns that mode's setter, so
                // EnableDomain follows the mode that belongs to the new version: ObjAuthMode for
                // SharePoint2010, WebAuthMode for SharePoint2007. Any other version leaves
                // EnableDomain as it was.
                if (_ServerVersion == ServerType.SharePoint2010)
                {
                    ObjAuthMode = _ObjAuthMode;
                }
                if (_ServerVersion == ServerType.SharePoint2007)
                {
                    WebAuthMode = _WebAuthMode;
                }
                base.RaisePropertyChanged("ServerVersion");
            }
        }

        public string SiteUrl
        {
            get { return _URL; }
            set { _URL = value; base.RaisePropertyChanged("SiteUrl"); }
        }
        public string SiteName
        {
            get { return _SiteName; }
            set { _SiteName = value; base.RaisePropertyChanged("SiteName"); }
        }
        public string Notes
        {
            get { return _Notes; }
            set { _Notes = value; base.RaisePropertyChanged("Notes"); }
        }

        public bool EnableDomain
        {
            get { return _EnableDomain; }
            set { _EnableDomain = value; base.RaisePropertyChanged("EnableDomain"); }
        }

        public ObjectModelAuthMode ObjAuthMode
        {
            get { return _ObjAuthMode; }
            set
            {
                _ObjAuthMode = value;
                // EnableDomain turns off for Anonymous and Default and turns on for every other
                // object-model mode.
                if (_ObjAuthMode == ObjectModelAuthMode.Anonymous || _ObjAuthMode == ObjectModelAuthMode.Default)
                {
                    EnableDomain = false;
                }
                else
                {
                    EnableDomain = true;
                }
                base.RaisePropertyChanged("ObjAuthMode");
            }
        }

        public WebServiceAuthMode WebAuthMode
        {
            get { return _WebAuthMode; }
            set { 
                _WebAuthMode = value;
                // Only None turns EnableDomain off; any other web-service mode turns it on.
                if (_WebAuthMode == WebServiceAuthMode.None)
                {
                    EnableDomain = false;
                }
                else
                {
                    EnableDomain = true;
                }
                base.RaisePropertyChanged("WebAuthMode"); 
            }
        }

        public SharePointOnlineAuthMode SPOAuthMode
        {
            get { return _SPOAuthMode; }
            set { _SPOAuthMode = value; base.RaisePropertyChanged("SPOAuthMode"); }
        }

        /// <summary>
        /// Starts as Azure, the same fallback Load uses when PAzureEnvironment is absent.
        /// </summary>
        private AzureEnvironment _AzureEnv = AzureEnvironment.Azure;

        public AzureEnvironment AzureEnv
        {
            get { return _AzureEnv; }
            set { _AzureEnv = value; base.RaisePropertyChanged("AzureEnv"); }
        }

        public string ClientId
        {
            get { return _ClientId; }
            set { _ClientId = value; base.RaisePropertyChanged("ClientId"); }
        }
        public string AADClientId
        {
            get { return _AADClientId; }
            set { _AADClientId = value; base.RaisePropertyChanged("AADClientId"); }
        }
        public string AADTenantId
        {
            get { return _AADTenantId; }
            set { _AADTenantId = value; base.RaisePropertyChanged("AADTenantId"); }
        }
        public string ClientSecret
        {
            get { return _ClientSecret; }
            set { _ClientSecret = value; base.RaisePropertyChanged("ClientSecret"); }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; base.RaisePropertyChanged("UserName"); }
        }

        /// <summary>
        /// This setter raises no change notification, and neither do the setters for
        /// AADCertificatePassword, AuthType and ProxyPassword.
        /// </summary>
        public string UserPassword
        {
            get { return _UserPassword; }
            set { _UserPassword = value; }
        }
        public string Domain
        {
            get { return _Domain; }
            set { _Domain = value; base.RaisePropertyChanged("Domain"); }
        }
        public string Certificate
        {
            get { return _Certificate; }
            set { _Certificate = value; base.RaisePropertyChanged("Certificate"); }
        }

        public string AADCertificate
        {
            get { return _AADCertificate; }
            set { _AADCertificate = value; base.RaisePropertyChanged("AADCertificate"); }
        }

        public string AADCertificatePassword
        {
            get { return _AADCertificatePassword; }
            set { _AADCertificatePassword = value; }
        }

        public bool IgnoreServerCertificate
        {
            get { return _IgnoreServerCertificate; }
            set { _IgnoreServerCertificate = value; base.RaisePropertyChanged("IgnoreServerCertificate"); }
        }
       
        public string Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; base.RaisePropertyChanged("Timeout"); }
        }

        /// <summary>
        /// Load and SaveCustom set this to the name of the active object-model or web-service mode.
        /// It is never passed to p.Set under a key of its own.
        /// </summary>
        public string AuthType
        {
            get { return _AuthType; }
            set { _AuthType = value; }
        }

        
        public ProxyType ProxyType
        {
            get { return _ProxyType; }
            set 
            { 
                _ProxyType = value;
                // First link of a chain: any proxy type other than Default or None turns
                // EnableAuth on. Turning EnableAuth off then clears UseAuth, and that clears
                // EnableProxyAcct.
                if ((_ProxyType != ProxyType.Default) && (_ProxyType != ProxyType.None))
                {
                    EnableAuth = true;
                }
                else
                {
                    EnableAuth = false;
               }
              base.RaisePropertyChanged("ProxyType"); 
            }
        }

        public bool UseAuth
        {
            get { return _UseAuth; }
            set 
            { 
                _UseAuth = value;
                // Because ProxyType is read here, setting UseAuth before ProxyType leaves
                // EnableProxyAcct false. Example: ProxyType Http with UseAuth true gives true,
                // while ProxyType None gives false whatever UseAuth is.
                if (_UseAuth && (ProxyType != ProxyType.Default) && (ProxyType != ProxyType.None))
              {
                  EnableProxyAcct = true;
              }
              else
              {
                  EnableProxyAcct = false;
              }
              base.RaisePropertyChanged("UseAuth"); 
            }
        }

        public bool EnableAuth
        {
            get { return _EnableAuth; }
            set 
            { 
                _EnableAuth = value;
                // Turning EnableAuth off forces UseAuth off, and UseAuth's setter then clears
                // EnableProxyAcct. Turning it on leaves UseAuth unchanged.
                if (!_EnableAuth)
                {
                    UseAuth = false;
                }
                base.RaisePropertyChanged("EnableAuth"); 
            }
        }

        public bool EnableProxyAcct
        {
            get { return _EnableProxyAcct; }
            set { _EnableProxyAcct = value; base.RaisePropertyChanged("EnableProxyAcct"); }
        }
        public string ProxyServer
        {
            get { return _ProxyServer; }
            set { _ProxyServer = value; base.RaisePropertyChanged("ProxyServer"); }
        }
        public string ProxyUser
        {
            get { return _ProxyUser; }
            set { _ProxyUser = value; base.RaisePropertyChanged("ProxyUser"); }
        }
        public string ProxyPort
        {
            get
            {
                return _ProxyPort;
            }
            set
            {
                _ProxyPort = value;
                base.RaisePropertyChanged("ProxyPort");
            }
        }

        public string ProxyPassword
        {
            get { return _ProxyPassword; }
            set { _ProxyPassword = value; }
        }

        #endregion

        #region Constants


        public const string PVersion = "VERSION";
        public const string PSiteUrl = "SITE";
        public const string PSiteName = "SITENAME";
        public const string PNotes = "NOTES";
        public const string PAuthType = "AUTHTYPE";
        public const string PUserName = "USERNAME";
        public const string PPassword = "PASSWORD";
        public const string PDomain = "DOMAIN";
        public const string PIgnoreCert = "IGNOREINVALIDCERTIFICATE";
        public const string PCertificate = "CERTIFICATE";
        public const string PAADCertificate = "AADCERTIFICATE";
        public const string PAADCertificatePassword = "AADCERTIFICATEPASSWORD";
        public const string PTimeout = "TIMEOUT";
        public const string PProxyType = "PROXYTYPE";
        public const string PProxyPort = "PROXYPORT";
        public const string PProxyServer = "PROXYSERVER";
        public const string PProxyUser = "PROXYUSERNAME";
        public const string PProxyPassword = "PROXYPASSWORD";

        /// <summary>
        /// Load falls back to these when TIMEOUT or PROXYPORT is absent. SaveCustom does not write
        /// a value equal to them, so 600 and 808 are never stored but still come back on Load.
        /// </summary>
        public const string Default_Timeout = "600";
        public const string Default_ProxyPort = "808";

        public const string PSPOAuthMode = "SPOAUTHTYPE";
        public const string PClientId = "CLIENTID";
        public const string PAADClientId = "AADCLIENTID";
        public const string PAADTenantId = "AADTENANTID";
        public const string PClientSecret = "CLIENTSECRET";
        public const string PAzureEnvironment = "AZUREENVIRONMENT";

        /// <summary>
        /// Checked reads: each R-prefixed getter throws MissingRequiredParameterException, naming
        /// its key, when the value is null, empty or whitespace.
        /// </summary>
        public string RSiteUrl
        {
            get
            {
                if (String.IsNullOrWhiteSpace(SiteUrl))
                    throw new MissingRequiredParameterException(PSiteUrl);
                return SiteUrl;
            }
        }

        public string RUserName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(UserName))
                    throw new MissingRequiredParameterException(PUserName);
                return UserName;
            }
        }

        public string RUserPassword
        {
            get
            {
                if (String.IsNullOrWhiteSpace(UserPassword))
                    throw new MissingRequiredParameterException(PPassword);
                return UserPassword;
            }
        }

        public string RDomain
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Domain))
                    throw new MissingRequiredParameterException(PDomain);
                return Domain;
            }
        }
        public string RProxyServer
        {
            get
            {
                if (String.IsNullOrWhiteSpace(ProxyServer))
                    throw new MissingRequiredParameterException(PProxyServer);
                return ProxyServer;
            }
        }

        #endregion
        #region Methods


        public override void Load(AmlParam p, IContext context)
        {
            // Load assigns properties rather than fields, so the cascading setters run and the
            // flags match the loaded modes. Properties for branches that are not taken keep the
            // values they already had.
            base.Load(p, context);
            SiteName = p.GetString(PSiteName);
            Notes = p.GetString(PNotes);
            // An absent VERSION means SharePoint2010, because SaveCustom writes VERSION only for
            // other versions. This assignment also reruns the auth setter with the mode held
            // before loading, and the branch below then replaces that mode.
            ServerVersion = p.GetEnum<ServerType>(PVersion, ServerType.SharePoint2010, false);
            SiteUrl = p.GetString(PSiteUrl);
            // Read for every proxy type with a fallback of 808, although SaveCustom writes it only
            // for an Http proxy.
            ProxyPort = p.GetString(PProxyPort, Default_ProxyPort);
            if (ServerVersion == ServerType.SharePoint2010)
            {
                // An absent AUTHTYPE means Default, which SaveCustom leaves unwritten. Only Basic
                // and Form read the user name, password and domain.
                ObjAuthMode = p.GetEnum<ObjectModelAuthMode>(PAuthType, ObjectModelAuthMode.Default, false);
                if (ObjAuthMode == ObjectModelAuthMode.Basic || ObjAuthMode == ObjectModelAuthMode.Form)
                {
                    UserName = p.GetString(PUserName);
                    var enc = p.GetString(PPassword);
                    // An empty stored password is skipped and UserPassword keeps its value;
                    // otherwise LoadPasswordField produces the value from the stored text.
                    if (!string.IsNullOrEmpty(enc)) UserPassword = LoadPasswordField(p,enc,context);
                    Domain = p.GetString(PDomain);
                }
                AuthType = ObjAuthMode.ToString();
            }
            else if (ServerVersion == ServerType.SharePointOnline)
            {
                // Each online mode reads only its own keys. Default reads a user name and
                // password, SPAppOnly a client id and secret, AADDelegated a client id and tenant
                // id, and AADAppOnly those ids plus a certificate and its password. Every mode
                // except Default also reads the Azure environment, falling back to Azure.
                SPOAuthMode = p.GetEnum<SharePointOnlineAuthMode>(PSPOAuthMode, SharePointOnlineAuthMode.Default, false);
                if(SPOAuthMode == SharePointOnlineAuthMode.Default)
                {
                    UserName = p.GetString(PUserName);
                    var enc = p.GetString(PPassword);
                    if (!string.IsNullOrEmpty(enc)) UserPassword = LoadPasswordField(p, enc, context);
                }
                else if(SPOAuthMode == SharePointOnlineAuthMode.SPAppOnly)
                {
                    var enc = p.GetString(PClientId);
                    if (!string.IsNullOrEmpty(enc))
                    {
                        // SaveCustom stores client ids through context.Encrypt, so they are
                        // decrypted here instead of being read as plain text.
                        ClientId = context.Decrypt(enc);
                    }
                    var enc2 = p.GetString(PClientSecret);
                    if (!string.IsNullOrEmpty(enc2)) ClientSecret = LoadPasswordField(p, enc2, context);
                    AzureEnv = p.GetEnum<AzureEnvironment>(PAzureEnvironment, AzureEnvironment.Azure,false);
                }
                else if(SPOAuthMode == SharePointOnlineAuthMode.AADDelegated)
                {
                    var enc = p.GetString(PAADClientId);
                    if (!string.IsNullOrEmpty(enc))
                    {
                        AADClientId = context.Decrypt(enc);
                    }
                    var enc2 = p.GetString(PAADTenantId);
                    if (!string.IsNullOrEmpty(enc2))
                    {
                        AADTenantId = context.Decrypt(enc2);
                    }
                    AzureEnv = p.GetEnum<AzureEnvironment>(PAzureEnvironment, AzureEnvironment.Azure, false);
                }
                else if (SPOAuthMode == SharePointOnlineAuthMode.AADAppOnly)
                {
                    var enc = p.GetString(PAADClientId);
                    if (!string.IsNullOrEmpty(enc))
                    {
                        AADClientId = context.Decrypt(enc);
                    }
                    var enc2 = p.GetString(PAADTenantId);
                    if (!string.IsNullOrEmpty(enc2))
                    {
                        AADTenantId = context.Decrypt(enc2);
                    }
                    // The certificate value is stored as plain text, unlike its password.
                    AADCertificate = p.GetString(PAADCertificate);
                    var enc3 = p.GetString(PAADCertificatePassword);
                    if (!string.IsNullOrEmpty(enc3)) AADCertificatePassword = LoadPasswordField(p, enc3, context);
                    AzureEnv = p.GetEnum<AzureEnvironment>(PAzureEnvironment, AzureEnvironment.Azure, false);
                }
            }
            else
            {
                // Every server version other than SharePoint2010 and SharePointOnline lands here.
                // An absent AUTHTYPE means Ntlm, and only None skips the credential keys.
                WebAuthMode = p.GetEnum<WebServiceAuthMode>(PAuthType, WebServiceAuthMode.Ntlm, false);
                if(WebAuthMode != WebServiceAuthMode.None)
                {
                    UserName = p.GetString(PUserName);
                    var enc = p.GetString(PPassword);
                    if (!string.IsNullOrEmpty(enc)) UserPassword = LoadPasswordField(p,enc,context);
                    Domain = p.GetString(PDomain);
                }
                AuthType = WebAuthMode.ToString();
            }

            // From here on the settings apply to every server version. Timeout falls back to 600
            // when TIMEOUT is absent.
            IgnoreServerCertificate = p.GetBoolean(PIgnoreCert);
            Certificate = p.GetString(PCertificate);
            Timeout = p.GetString(PTimeout, Default_Timeout);
            // ProxyType must be assigned before UseAuth below. For Http this turns EnableAuth on
            // first, so UseAuth's setter can then set EnableProxyAcct to true.
            ProxyType = p.GetEnum<ProxyType>(PProxyType, ProxyType.Default, false);
            if (ProxyType == ProxyType.Http)
            {
                ProxyServer = p.GetString(PProxyServer);
                // Authentication is taken as on when the user key exists; Save leaves out an empty
                // password.
                if (p.Has(PProxyUser))
                {
                    UseAuth = true;
                    ProxyUser = p.GetString(PProxyUser);
                    if (p.Has(PProxyPassword))
                    {
                        var enc = p.GetString(PProxyPassword);
                        // A proxy password is loaded only when a proxy user is present and the
                        // stored text is non-empty.
                        if (!string.IsNullOrEmpty(enc)) ProxyPassword = LoadPasswordField(p, enc, context);
                    }
                }
            }
            // Uses the session name stored in p when the action finds one, and otherwise the
            // action's default name, so SessionName is always reassigned here.
            if(context.Info.Action.HasSession(p)) SessionName = context.Info.Action.GetSessionName(p);
            else SessionName = context.Info.Action.DefaultSessionName;
        }

        /// <summary>
        /// Writes the connection settings through SaveCustom, then writes either the site name and
        /// notes (in browser mode) or the session name, never both.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            SaveCustom(p, context);
            if (BrowserMode)
            {
                p.Set(PSiteName, SiteName);
                if (!string.IsNullOrEmpty(Notes))
                {
                    p.Set(PNotes, Notes);
                }
            }
            if (!BrowserMode)
            {
                context.Info.Action.SetSessionName(p, SessionName);
            }
        }
        /// <summary>
        /// Writes only the base state and the session name, without any connection settings.
        /// </summary>
        public void SaveSession(AmlParam p, IContext context)
        {
            base.Save(p, context);
            context.Info.Action.SetSessionName(p, SessionName);
        }

        /// <summary>
        /// Calls base.Save itself, so Save does not call it again. Values equal to Load's fallbacks
        /// are left out so that Load restores them.
        /// </summary>
        public void SaveCustom(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteUrl, SiteUrl);
            // SharePoint2010 is Load's fallback version, so it is the only version that is not
            // written.
            if (ServerVersion != ServerType.SharePoint2010)
            {
                p.Set(PVersion, ServerVersion);
            }
            if (ServerVersion == ServerType.SharePoint2010)
            {
                // Default is Load's fallback for AUTHTYPE, so only the other object-model modes
                // are written.
                if (ObjAuthMode != ObjectModelAuthMode.Default)
                {
                        p.Set(PAuthType, ObjAuthMode);
                }
                if (ObjAuthMode == ObjectModelAuthMode.Basic || ObjAuthMode == ObjectModelAuthMode.Form)
                {
                    p.Set(PUserName, UserName);
                    if (!string.IsNullOrEmpty(UserPassword)) SetPasswordField(p,UserPassword,PPassword,context);
                    p.Set(PDomain, Domain);              
                }
                // AuthType is refreshed from the mode being saved, so saving also updates this
                // property.
                AuthType = ObjAuthMode.ToString();
            }
            else if (ServerVersion == ServerType.SharePointOnline)
            {
                // The online mode is always written, including Default, unlike AUTHTYPE in the
                // other branches.
                p.Set(PSPOAuthMode, SPOAuthMode);
                if (SPOAuthMode == SharePointOnlineAuthMode.Default)
                {
                    p.Set(PUserName, UserName);
                    if (!string.IsNullOrEmpty(UserPassword)) SetPasswordField(p, UserPassword, PPassword, context);
                }
                else if (SPOAuthMode == SharePointOnlineAuthMode.SPAppOnly)
                {
                    // Ids go through context.Encrypt to match the context.Decrypt calls in Load.
                    // Secrets and certificate passwords go through SetPasswordField, and only when
                    // they are non-empty.
                    p.Set(PClientId, context.Encrypt(ClientId));
                    if (!string.IsNullOrEmpty(ClientSecret)) SetPasswordField(p, ClientSecret, PClientSecret, context);
                    p.Set(PAzureEnvironment, AzureEnv);
                }
                else if (SPOAuthMode == SharePointOnlineAuthMode.AADDelegated)
                {
                    p.Set(PAADClientId, context.Encrypt(AADClientId));
                    p.Set(PAADTenantId, context.Encrypt(AADTenantId));
                    p.Set(PAzureEnvironment, AzureEnv);
                }
                else if (SPOAuthMode == SharePointOnlineAuthMode.AADAppOnly)
                {
                    p.Set(PAADClientId, context.Encrypt(AADClientId));
                    p.Set(PAADTenantId, context.Encrypt(AADTenantId));
                    p.Set(PAADCertificate, AADCertificate);
                    if (!string.IsNullOrEmpty(AADCertificatePassword)) SetPasswordField(p, AADCertificatePassword, PAADCertificatePassword, context);
                    p.Set(PAzureEnvironment, AzureEnv);
                }
            }
            else
            {
                // Ntlm is Load's fallback here and is left unwritten; any other mode, None
                // included, is stored.
                if (!(WebAuthMode == WebServiceAuthMode.Ntlm))
                {
                    p.Set(PAuthType, WebAuthMode);
                }
                if (WebAuthMode != WebServiceAuthMode.None)
                {
                    p.Set(PUserName, UserName);
                    if (!string.IsNullOrEmpty(UserPassword)) SetPasswordField(p,UserPassword,PPassword,context);
                    p.Set(PDomain, Domain);
                }
                AuthType = WebAuthMode.ToString();
            }
            p.Set(PIgnoreCert, IgnoreServerCertificate , false);
            if (!string.IsNullOrEmpty(Certificate))
            {
                p.Set(PCertificate, Certificate);
            }
            // With Default no proxy keys are written and Load falls back to Default. None is
            // written explicitly, but like any type other than Http it stores no server, port or
            // account.
            if (ProxyType != ProxyType.Default)
            {
                p.Set(PProxyType, ProxyType);
                if (ProxyType == ProxyType.Http)
                {
                    p.Set(PProxyServer, ProxyServer);
                    // Example: a port of 8080 is written, while 808 or a blank value is left out
                    // and Load reads 808 back.
                    if (!string.IsNullOrWhiteSpace(ProxyPort) &&  !ProxyPort.Equals(Default_ProxyPort))
                    {
                        p.Set(PProxyPort, ProxyPort);
                    }
                    // The proxy user is written for Load to switch UseAuth back on.
                    if (UseAuth)
                    {
                        p.Set(PProxyUser, ProxyUser);
                        // With UseAuth off, neither the proxy user nor the password is saved, even
                        // if ProxyUser still holds text.
                        if (!string.IsNullOrEmpty(ProxyPassword)) SetPasswordField(p,ProxyPassword,PProxyPassword,context);
                    }
                }
            }
            // Example: a Timeout of 120 is written, while 600, empty or whitespace is left out and
            // Load reads 600 back.
            if (!string.IsNullOrWhiteSpace(Timeout) && !Timeout.Equals(Default_Timeout)) p.Set(PTimeout, Timeout);
        }

        #endregion
    }
}
