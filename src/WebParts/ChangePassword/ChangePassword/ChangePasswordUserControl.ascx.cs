/*
 * Shows either an activation form or a password-change form, chosen in OnPreRender from the
 * hosting part's IsActivated value; the part must assign WebPart before the handlers run. The
 * change handler binds to the directory at the part's LDAP address with the signed-in user's name
 * and old password. It then finds the account by name and invokes ChangePassword on that entry.
 * The activation handler sends the typed code, the product code and the site host name to the
 * activation service and stores the result on the part.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace Garvorix.WebParts.ChangePassword.ChangePassword
{
    public partial class ChangePasswordUserControl : UserControl
    {
        public ChangePassword WebPart { get; set; }

        #region Local Password Change

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            lblMessage.Text = string.Empty;
            trMsg.Visible = false;

            if (Page.IsValid)
            {
                SPWeb web = SPControl.GetContextSite(Context).OpenWeb();

                //get the login name of user and remove domain name from begining.
                string userName = web.CurrentUser.LoginName;
                web.Dispose();
                int pos = userName.IndexOf("\\") + 1;
                userName = userName.Substring(pos);

                // Binding with the user's own old password means a wrong password surfaces as an
                // exception from FindAll, reported by the outer catch as invalid credentials.
                DirectoryEntry newDir = new DirectoryEntry("LDAP://" + WebPart.LDAPAddress, userName, txtOldPassword.Text, AuthenticationTypes.Secure);

                DirectorySearcher search = new DirectorySearcher(newDir);
                // Escaping makes characters such as * or parentheses in the name match literally
                // instead of changing the filter.
                search.Filter = "(SAMAccountName=" + EscapeLdapFilterValue(userName) + ")";
                search.SearchScope = SearchScope.Subtree;
                search.CacheResults = false;

                lblMessage.Style["color"] = "red";

                try
                {
                    //this will result in directory service
                    SearchResultCollection results = search.FindAll();
                    if (results.Count > 0)
                    {
                        // Each result's entry replaces newDir after the previous object is
                        // disposed, so after the loop newDir is the last match and the password is
                        // changed on that object.
                        foreach (SearchResult result in results)
                        {
                            try
                            {
                                //this will link us to dirrectory object
                                DirectoryEntry entry = result.GetDirectoryEntry();
                                newDir.Dispose();
                                newDir = entry;
                            }
                            catch (Exception ex)
                            {
                                lblMessage.Text = "<BR>Error: " + ex.Message;
                            }
                        }

                        try
                        {
                            // The directory method receives both old and new password; if it
                            // refuses the change, its exception text is shown after the
                            // restrictions message.
                            newDir.Invoke("ChangePassword",
                                new object[] { txtOldPassword.Text, txtNewPassword.Text });
                            newDir.CommitChanges();

                            lblMessage.Style["color"] = "green";
                            lblMessage.Text = "Password has been changed";
                        }
                        catch (Exception ex)
                        {
                            lblMessage.Text = "Password couldn't be changed due to restrictions: " + ex.Message;
                        }
                    }
                    else
                    {
                        // An empty result means the bind worked but no account with this name lies
                        // under the configured address.
                        lblMessage.Text = "User not found or bad password";
                    }
                    results.Dispose();
                }
                catch (Exception ex)
                {
                    lblMessage.Text = "Invalid Login Credentials - " + ex.Message;
                }
                search.Dispose();
                newDir.Dispose();
            }

            if (lblMessage.Text != string.Empty)
                trMsg.Visible = true;
        }

        /// <summary>
        /// Replaces each filter-special character with a backslash and two hex digits and passes
        /// every other character through; a*b(c) becomes a\2ab\28c\29, and an empty input gives an
        /// empty string.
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

        #endregion

        #region Activation

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (WebPart != null)
            {
                // Copies the LDAP address and activation state into hidden fields so the rendered
                // page carries them.
                hdnLDAP.Value = WebPart.LDAPAddress;
                hdnActiveStatus.Value = WebPart.IsActivated.ToString();

                //Check if WebPart is Activated and show approriate controls
                if (WebPart.IsActivated == 1)
                {
                    pnlActivation.Visible = false;
                    pnlChangePassword.Visible = true;

                    //Get Current User if does not exist inside web part
                    if (lblUsername.Text == string.Empty)
                    {
                        SPWeb web = SPControl.GetContextWeb(Context);
                        SPUser user = web.CurrentUser;
                        lblUsername.Text = user.LoginName;
                        trMsg.Visible = false;
                        txtOldPassword.Focus();
                    }
                }
                else
                {
                    // Any state other than 1, including 2 after a failed check, shows the
                    // activation form.
                    pnlActivation.Visible = true;
                    pnlChangePassword.Visible = false;
                    trActivationMsg.Visible = false;
                    txtRegCode.Focus();
                }
            }
        }

        protected void btnActivate_Click(object sender, EventArgs e)
        {
            lblActivationMessage.Text = string.Empty;
            lblActivationMessage.Style["color"] = "red";
            trActivationMsg.Visible = false;

            // HostName is refreshed from the current site before validation, so the service checks
            // the host the user is actually on.
            SPSite SiteObject = SPContext.Current.Site;
            WebPart.HostName = SiteObject.HostName;

            if (Page.IsValid)
            {
                Garvorix.WebService.WS_Registration.Activation wr =
                    new Garvorix.WebService.WS_Registration.Activation();

                bool retVal = wr.Validate(txtRegCode.Text.Trim(), WebPart.ProductCode, WebPart.HostName);

                string strMsg;

                if (retVal == true)
                {
                    strMsg = "Change Password Web Part has been activated. <BR>Please refresh your browser to see Change Password Web Part.<BR>&nbsp;";
                    WebPart.IsActivated = 1;
                    // SaveProperties is called in both branches so the new state, 1 or 2, persists
                    // beyond this request.
                    WebPart.SaveProperties();
                }
                else
                {
                    strMsg = "Activation Failed. Registration Code/Host Name not matched";
                    WebPart.IsActivated = 2;
                    WebPart.SaveProperties();
                }

                lblActivationMessage.Text = strMsg;
                // The colour is chosen from the text: the success message contains "activated",
                // while "Activation Failed..." does not match because Contains is case-sensitive.
                if (strMsg.Contains("activated"))
                {
                    lblActivationMessage.Style["color"] = "green";
                }

                lblActivationMessage.Visible = true;
            }

            if (lblActivationMessage.Text != string.Empty)
                trActivationMsg.Visible = true;
        }

        #endregion
    }
}
