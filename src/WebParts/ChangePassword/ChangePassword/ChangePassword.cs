/*
 * Hosts the password-change user control as a SharePoint web part and keeps its settings as
 * personalization properties. The directory connection values have user scope, while the product
 * code, host name and activation state have shared scope and hold one value for all users.
 * CreateChildControls loads the user control and hands it a reference back to this part. On first
 * use it also asks the activation web service whether this site's host name is registered. Through
 * IWebEditable the part also offers an editor part for the directory settings.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using Garvorix.WebParts.ChangePassword.Settings;

namespace Garvorix.WebParts.ChangePassword.ChangePassword
{
    [ToolboxItemAttribute(false)]
    public sealed class ChangePassword : WebPart, IWebEditable
    {
        #region Custom Properties

        /// <summary>
        /// Starts from the ProductCode application setting; a stored shared personalized value
        /// replaces it.
        /// </summary>
        private string _ProductCode = ChangePasswordSettings.Default.ProductCode;

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public string LDAPAddress { get; set; }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public string LDAPUsername { get; set; }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public string LDAPPassword { get; set; }

        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public string ProductCode
        {
            get { return _ProductCode; }
            set { _ProductCode = value; }
        }

        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public string HostName { get; set; }

        /// <summary>
        /// 0 means not yet checked, 1 means validated by the activation service and 2 means
        /// rejected; the password form and the directory editor appear only when it is 1.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public int IsActivated { get; set; }

        public void SaveProperties()
        {
            // Marks personalization dirty so the changed properties are saved with the request;
            // the activation handler calls this after setting IsActivated.
            SetPersonalizationDirty();
        }

        //Set Path of Web Controls
        private const string _ascxPathCP = @"~/_CONTROLTEMPLATES/ChangePassword/ChangePassword/ChangePasswordUserControl.ascx";
        
        #endregion

        public ChangePassword()
        {
            this.AllowMinimize = false;
            this.AllowHide = false;
            this.AllowClose = false;
            this.ChromeType = PartChromeType.None;
            this.ExportMode = WebPartExportMode.None;
        }

        /// <summary>
        /// Loads User Control and Sets Activation Properties
        /// </summary>
        protected override void CreateChildControls()
        {
            ChangePasswordUserControl _ocontrol = Page.LoadControl(_ascxPathCP) as ChangePasswordUserControl;
            
            if (_ocontrol != null)
            {
                _ocontrol.ID = "ChangePasswordUserControl";
                // The control reads the directory settings and activation state through this
                // reference and writes activation results back through it.
                _ocontrol.WebPart = this;
                Controls.Add(_ocontrol);

                // Only an unchecked part (0) is validated here, and it is sent an empty
                // registration code; once the state is 1 or 2, later loads skip the service call.
                if (IsActivated == 0)
                {
                    //Get Current Site Object
                    SPSite SiteObject = SPContext.Current.Site;
                    HostName = SiteObject.HostName;

                    Garvorix.WebService.WS_Registration.Activation wr =
                        new Garvorix.WebService.WS_Registration.Activation();

                    bool retVal = wr.Validate("", ProductCode, HostName);

                    if (retVal == true)
                        IsActivated = 1;
                    else
                        IsActivated = 2;
                }
            }
        }

        /// <summary>
        /// Supplies a single LDAPToolPart; its ID is built from this part's ID so each part
        /// instance gets a distinct editor ID.
        /// </summary>
        EditorPartCollection IWebEditable.CreateEditorParts()
        {
            List<EditorPart> editors = new List<EditorPart>();

            //Create an instance of the EditorPart.
            LDAPToolPart tp = new LDAPToolPart();

            //Set the object ID for this tool part.
            tp.ID = this.ID + "_sampleLDAPToolPart";
            tp.Title = "LDAP Settings";
            editors.Add(tp);

            return new EditorPartCollection(editors);
        }

        object IWebEditable.WebBrowsableObject
        {
            get
            {
                return this;
            }
        }
    }
}
