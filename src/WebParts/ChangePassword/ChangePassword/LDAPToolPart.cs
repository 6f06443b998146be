/*
 * Provides the editor panel where the directory address, service account name and password of the
 * hosting ChangePassword part are entered and tested. CreateChildControls builds the form only
 * when the part's IsActivated is 1 and fills it from the part; otherwise the editor stays hidden
 * with no child controls. ApplyChanges and SyncChanges move values between the boxes and the
 * selected part. The Test Connection button binds to the directory with the typed account and,
 * when that account is found, writes the values onto the part directly.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.DirectoryServices;

namespace Garvorix.WebParts.ChangePassword.ChangePassword
{
    public sealed class LDAPToolPart : EditorPart
    {
        private Panel _panel;

        private Label _lblLdapAddress;
        private TextBox _txtLDAPAddress;

        private Label _lblLdapUsername;
        private TextBox _txtLDAPUsername;

        private Label _lblLDAPPassword;
        private TextBox _txtLDAPPassword;

        private Button _btnTest;
        private Label _lblMsg;

        private RequiredFieldValidator _rfvAddress;
        private RequiredFieldValidator _rfvUsername;
        private RequiredFieldValidator _rfvPassword;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // WebPartToEdit is assigned the WebPart, which you can cast to the proper custom type.
            this.Visible = false;

            // WebPartToEdit is the part being edited; a part of another type leaves the editor
            // hidden and empty.
            ChangePassword part = WebPartToEdit as ChangePassword;

            if (part != null)
            {
                // Only an activated part exposes the directory settings; for 0 or 2 the control
                // fields stay null, which SyncChanges checks for.
                if (part.IsActivated == 1)
                {
                    this.Visible = true;

                    _panel = new Panel();
                    // Pressing Enter inside the panel triggers the Test Connection button, found
                    // by this ID.
                    _panel.DefaultButton = "btnTest";

                    _lblLdapAddress = new Label();
                    _lblLdapAddress.ID = "lblLDAPAddress";
                    _lblLdapAddress.Text = "LDAP Address<BR>";

                    _txtLDAPAddress = new TextBox();
                    _txtLDAPAddress.ID = "txtLDAPAddress";
                    _txtLDAPAddress.CausesValidation = true;

                    // The address box and its validator carry no validation group, unlike the
                    // other fields in group TP, so Test Connection, which validates TP, does not
                    // require the address.
                    _rfvAddress = new RequiredFieldValidator();
                    _rfvAddress.ID = "rfvAddress";
                    _rfvAddress.ErrorMessage = "*";
                    _rfvAddress.ControlToValidate = "txtLDAPAddress";
                    _rfvAddress.Display = ValidatorDisplay.Dynamic;

                    _lblLdapUsername = new Label();
                    _lblLdapUsername.ID = "lblLDAPUsername";
                    _lblLdapUsername.Text = "<BR><BR>Service Account Username<BR>";

                    _txtLDAPUsername = new TextBox();
                    _txtLDAPUsername.ID = "txtLDAPUsername";
                    _txtLDAPUsername.ValidationGroup = "TP";
                    _txtLDAPUsername.CausesValidation = true;

                    _rfvUsername = new RequiredFieldValidator();
                    _rfvUsername.ID = "rfvUsername";
                    _rfvUsername.ErrorMessage = "*";
                    _rfvUsername.ControlToValidate = "txtLDAPUsername";
                    _rfvUsername.Display = ValidatorDisplay.Dynamic;
                    _rfvUsername.ValidationGroup = "TP";

                    _lblLDAPPassword = new Label();
                    _lblLDAPPassword.ID = "lblLDAPPassword";
                    _lblLDAPPassword.Text = "<BR><BR>Service Account Password<BR>";

                    _txtLDAPPassword = new TextBox();
                    _txtLDAPPassword.ID = "txtLDAPPassword";
                    // Password mode keeps the stored password out of the rendered box.
                    _txtLDAPPassword.TextMode = TextBoxMode.Password;
                    _txtLDAPPassword.CausesValidation = true;
                    _txtLDAPPassword.ValidationGroup = "TP";

                    _rfvPassword = new RequiredFieldValidator();
                    _rfvPassword.ID = "rfvPassword";
                    _rfvPassword.ErrorMessage = "*";
                    _rfvPassword.ControlToValidate = "txtLDAPPassword";
                    _rfvPassword.Display = ValidatorDisplay.Dynamic;
                    _rfvPassword.ValidationGroup = "TP";

                    _btnTest = new Button();
                    _btnTest.ID = "btnTest";
                    _btnTest.Text = "Test Connection";
                    // The handler is wired to Command rather than Click; it tests the connection
                    // and may save the values.
                    _btnTest.Command += new CommandEventHandler(btnTest_click);
                    _btnTest.CausesValidation = true;
                    _btnTest.ValidationGroup = "TP";

                    _lblMsg = new Label();
                    _lblMsg.ID = "lblMsg";
                    _lblMsg.Text = "<BR><BR>";

                    // Controls are added in display order: each label, then its box and validator,
                    // then the button and the message label.
                    _panel.Controls.Add(_lblLdapAddress);
                    _panel.Controls.Add(_txtLDAPAddress);
                    _panel.Controls.Add(_rfvAddress);
                    _panel.Controls.Add(_lblLdapUsername);
                    _panel.Controls.Add(_txtLDAPUsername);
                    _panel.Controls.Add(_rfvUsername);
                    _panel.Controls.Add(_lblLDAPPassword);
                    _panel.Controls.Add(_txtLDAPPassword);
                    _panel.Controls.Add(_rfvPassword);
                    _panel.Controls.Add(_btnTest);
                    _panel.Controls.Add(_lblMsg);

                    // Stored values prefill the boxes; unset (null) properties leave them empty.
                    if (part.LDAPAddress != null) _txtLDAPAddress.Text = part.LDAPAddress;
                    if (part.LDAPUsername != null) _txtLDAPUsername.Text = part.LDAPUsername;
                    if (part.LDAPPassword != null) _txtLDAPPassword.Text = part.LDAPPassword;

                    this.Controls.Add(_panel);
                }
            }
        }

        /// <summary>
        /// Copies the trimmed box values onto the part. The password box posts back empty unless it
        /// is retyped, so an empty one keeps the stored password. Returning true tells the editor
        /// zone the changes were applied.
        /// </summary>
        public override bool ApplyChanges()
        {
            // The editor zone's selected part is the one being edited here.
            ChangePassword part = (ChangePassword)WebPartManager.SelectedWebPart;

            if (part != null)
            {
                // Address and username are always overwritten, so clearing a box stores an empty
                // string.
                part.LDAPAddress = _txtLDAPAddress.Text.Trim();
                part.LDAPUsername = _txtLDAPUsername.Text.Trim();
                if (_txtLDAPPassword.Text.Trim() != string.Empty) part.LDAPPassword = _txtLDAPPassword.Text.Trim();
            }

            return true;
        }

        /// <summary>
        /// Runs when the editor must show the part's current values; the null checks cover the case
        /// where the form was not built because the part is not activated.
        /// </summary>
        public override void SyncChanges()
        {
            ChangePassword part = (ChangePassword)WebPartManager.SelectedWebPart;

            if (part != null)
            {
                if (_txtLDAPAddress != null) _txtLDAPAddress.Text = part.LDAPAddress;
                if (_txtLDAPUsername != null) _txtLDAPUsername.Text = part.LDAPUsername;
                if (_txtLDAPPassword != null) _txtLDAPPassword.Text = part.LDAPPassword;
            }
        }

        public void btnTest_click(object s, CommandEventArgs e)
        {
            // Binds with the typed service account; the using block disposes the entry even when
            // FindAll throws.
            using (DirectoryEntry newDir = new DirectoryEntry("LDAP://" + _txtLDAPAddress.Text.Trim(),
                _txtLDAPUsername.Text.Trim(), _txtLDAPPassword.Text.Trim(), AuthenticationTypes.Secure))
            {
                DirectorySearcher search = new DirectorySearcher(newDir);
                // The test searches for the service account's own name, so success shows both that
                // the bind works and that the account is visible under the address.
                search.Filter = "(SAMAccountName=" + EscapeLdapFilterValue(_txtLDAPUsername.Text.Trim()) + ")";
                search.SearchScope = SearchScope.Subtree;
                search.CacheResults = false;

                try
                {
                    //this will result in directory service
                    SearchResultCollection results = search.FindAll();
                    // A found account counts as success; an empty result or an exception counts as
                    // failure.
                    if (results.Count > 0)
                    {
                        _lblMsg.Text = "&nbsp;<B>Success</B><BR><BR>";
                        _lblMsg.Style["color"] = "green";

                        //Save Data in web part proeprties
                        ChangePassword part = WebPartToEdit as ChangePassword;

                        // Unlike ApplyChanges, this writes the password exactly as typed.
                        if (part != null)
                        {
                            part.LDAPAddress = _txtLDAPAddress.Text.Trim();
                            part.LDAPUsername = _txtLDAPUsername.Text.Trim();
                            part.LDAPPassword = _txtLDAPPassword.Text.Trim();
                        }        
                    }
                    else
                    {
                        _lblMsg.Style["color"] = "red";
                        _lblMsg.Text = "&nbsp;<B>Failed</B><BR>User not found or bad password! <BR><BR>";
                    }
                    results.Dispose();
                }
                catch (Exception ex)
                {
                    _lblMsg.Style["color"] = "red";
                    // The exception text from the bind or search is appended to the failure
                    // message.
                    _lblMsg.Text = "&nbsp;<B>Failed</B><BR>Incorrect Login Credentials! " + ex.Message + "<BR><BR>";
                }
                search.Dispose();
            }
        }

        /// <summary>
        /// Replaces backslash, *, (, ) and NUL with a backslash and two hex digits and leaves the
        /// rest; svc*1 becomes svc\2a1, and an empty name stays empty.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }
    }
}
