using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Novell.Directory.Ldap;
using Xunit;

namespace Garvorix.Tests
{
    /// <summary>
    /// Places the test pages in the example site, then builds and starts it with start.sh.
    /// </summary>
    public sealed class Site
    {
        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with '/', so trimming first makes each step climb one level:
            // "/a/b/" becomes "/a/b", then "/a".
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            Directory.CreateDirectory(Path.Combine(root, "example/tests"));
            // Overwriting lets a later run replace pages copied by an earlier one.
            foreach (string page in Directory.GetFiles(Path.Combine(root, "tests/pages")))
                File.Copy(page, Path.Combine(root, "example/tests", Path.GetFileName(page)), true);
            Process start = Process.Start("bash", Path.Combine(root, "start.sh"));
            start.WaitForExit();
            // A failed start.sh fails the fixture, and with it every test in the class.
            Assert.Equal(0, start.ExitCode);
        }
    }

    /// <summary>
    /// Each job through HTTP, as a user would: GET the page, then post the form back with its hidden fields.
    /// </summary>
    public class SiteTests : IClassFixture<Site>
    {
        private const string Example = "http://127.0.0.1:8089/";
        // Behind the licence: the part placed with IsActivated="1" and the directory stand-in's settings.
        private const string Activated = "http://127.0.0.1:8089/tests/Activated.aspx";
        /// <summary>
        /// Prefix of the change-password form's field names; the name of a field such as
        /// txtOldPassword is appended to it.
        /// </summary>
        private const string Form = "ChangePassword$ChangePasswordUserControl$";
        /// <summary>
        /// Prefix of the tool pane's field names.
        /// </summary>
        private const string Pane = "ChangePassword_sampleLDAPToolPart$";
        /// <summary>
        /// The settings the part starts with; TestConnection submits a localhost address instead,
        /// so the two can be told apart in hdnLDAP.
        /// </summary>
        private const string Address = "127.0.0.1:3890/dc=example,dc=com";

        /// <summary>
        /// Every account signs in with the password "example"; the part shows this user name as the
        /// current user.
        /// </summary>
        private static HttpClient Client(string user)
        {
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":example")));
            return client;
        }

        private static string Get(string url, string user = "EXAMPLE\\jdoe")
        {
            return Body(Client(user).GetAsync(url).Result);
        }

        private static string PostBack(string url, string user, params string[] fields)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            // Takes each field whose name starts with "__" from a fresh GET. The pattern needs the
            // attributes in the order name, id, value.
            foreach (Match hidden in Regex.Matches(Get(url, user), "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                form.Add(new KeyValuePair<string, string>(hidden.Groups[1].Value, hidden.Groups[2].Value));
            // Fields come as name, value pairs, so an odd count throws on the last name.
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return Body(Client(user).PostAsync(url, new FormUrlEncodedContent(form)).Result);
        }

        private static string Body(HttpResponseMessage response)
        {
            string body = response.Content.ReadAsStringAsync().Result;
            // Passing the body as the message shows the server's error page when a request fails.
            Assert.True(response.IsSuccessStatusCode, body);
            return body;
        }

        private static string SubmitPasswords(string user, string oldPassword, string newPassword, string confirmPassword)
        {
            // Sending the button's name and value is what makes the server raise that button's
            // click.
            return PostBack(Activated, user, Form + "txtOldPassword", oldPassword, Form + "txtNewPassword", newPassword,
                Form + "txtConfirmPassword", confirmPassword, Form + "btnSubmit", "Change Password");
        }

        private static string TestConnection(string password)
        {
            return PostBack(Activated, "EXAMPLE\\jdoe", Pane + "txtLDAPAddress", "localhost:3890/dc=example,dc=com",
                Pane + "txtLDAPUsername", "svc", Pane + "txtLDAPPassword", password, Pane + "btnTest", "Test Connection");
        }

        private static bool Binds(string cn, string password)
        {
            LdapConnection connection = new LdapConnection();
            connection.Connect("127.0.0.1", 3890);
            try
            {
                // Binds by the account's full DN, not through the site, so it shows the
                // directory's real state.
                connection.Bind("cn=" + cn + ",dc=example,dc=com", password);
                return true;
            }
            catch (LdapException)
            {
                // A refused bind means the password is not the account's current one.
                return false;
            }
            finally
            {
                // As in the directory client stand-in: Disconnect's thread abort crashes Mono 6.8 at times.
                connection.SendRequest(new LdapUnbindRequest(null), null);
            }
        }

        // Show the part and activate: the licence stand-in refuses every code.

        [Fact]
        public void ShowsTheRegistrationFormAfterTheServiceRefuses()
        {
            string page = Get(Example);
            Assert.Contains("txtRegCode", page);
            // The registration form is shown, but neither the change-password form nor the
            // settings pane is.
            Assert.Contains("hdnActiveStatus\" value=\"2\"", page);
            Assert.DoesNotContain("txtOldPassword", page);
            Assert.DoesNotContain("LDAP Settings", page);
        }

        [Fact]
        public void AnEmptyRegistrationCodeIsStoppedByItsValidator()
        {
            string page = PostBack(Example, "EXAMPLE\\jdoe", Form + "txtRegCode", "", Form + "btnActivate", "Activate");
            Assert.Contains("RequiredFieldValidator1\" style=\"color:Red;\">Registration code is required", page);
            Assert.DoesNotContain("lblActivationMessage", page);
        }

        // Change password, as the signed-in account.

        [Fact]
        public void ChangesThePasswordInTheDirectory()
        {
            Assert.Contains("lblUsername\">EXAMPLE\\jdoe<", Get(Activated));
            string page = SubmitPasswords("EXAMPLE\\jdoe", "OldPass1", "NewPass2", "NewPass2");
            Assert.Contains("style=\"color:green;\">Password has been changed", page);
            // Checking both passwords shows that the new one replaced the old one, rather than
            // being added beside it.
            Assert.True(Binds("John Doe", "NewPass2"));
            Assert.False(Binds("John Doe", "OldPass1"));
        }

        [Fact]
        public void AWrongOldPasswordChangesNothing()
        {
            string page = SubmitPasswords("jsmith", "Wrong", "NewPass2", "NewPass2");
            Assert.Contains("style=\"color:red;\">Invalid Login Credentials - ", page);
            // The refused change leaves jsmith's password as it was.
            Assert.True(Binds("Jane Smith", "OldPass1"));
        }

        [Fact]
        public void ADifferentConfirmationIsStoppedByItsValidator()
        {
            string page = SubmitPasswords("jsmith", "OldPass1", "NewPass2", "NewPass3");
            Assert.Contains("cvConfirmPassword\" style=\"color:Red;\">Passwords do not match", page);
            // The validator stops the postback before any result message is written.
            Assert.DoesNotContain("lblMessage", page);
            Assert.True(Binds("Jane Smith", "OldPass1"));
        }

        // The LDAP Settings tool pane and Test Connection.

        [Fact]
        public void ThePaneShowsThePartsSettings()
        {
            string page = Get(Activated);
            Assert.Contains("<h3>LDAP Settings</h3>", page);
            // The pane's fields are filled from the part's current settings.
            Assert.Contains("value=\"" + Address + "\" name=\"" + Pane + "txtLDAPAddress\"", page);
            Assert.Contains("value=\"svc\" name=\"" + Pane + "txtLDAPUsername\"", page);
            // The password box is rendered without a value attribute.
            Assert.Contains("<input type=\"password\" name=\"" + Pane + "txtLDAPPassword\"", page);
        }

        [Fact]
        public void TestConnectionSucceedsAndThePartTakesTheSettings()
        {
            string page = TestConnection("SvcPass1");
            Assert.Contains("style=\"color:green;\">&nbsp;<B>Success</B>", page);
            // On success the part takes the submitted address.
            Assert.Contains("hdnLDAP\" value=\"localhost:3890/dc=example,dc=com\"", page);
        }

        [Fact]
        public void TestConnectionFailsWithAWrongPassword()
        {
            string page = TestConnection("Wrong");
            Assert.Contains("style=\"color:red;\">&nbsp;<B>Failed</B><BR>Incorrect Login Credentials!", page);
            // On failure the part keeps the address it had.
            Assert.Contains("hdnLDAP\" value=\"" + Address + "\"", page);
        }
    }
}
