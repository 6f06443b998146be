<%@ Control Language="C#" AutoEventWireup="true" Inherits="Garvorix.WebParts.ChangePassword.ChangePassword.ChangePasswordUserControl" %>
<asp:Panel ID="pnlChangePassword" runat="server" DefaultButton="btnSubmit">
    <table>
        <tr id="trMsg" runat="server">
            <td colspan="2"><asp:Label ID="lblMessage" runat="server" /></td>
        </tr>
        <tr>
            <td>User Name</td>
            <td><asp:Label ID="lblUsername" runat="server" /></td>
        </tr>
        <tr>
            <td>Old Password</td>
            <td>
                <asp:TextBox ID="txtOldPassword" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="rfv" runat="server" ControlToValidate="txtOldPassword"
                    ErrorMessage="Old password is required" Display="Dynamic" ValidationGroup="ChangePassword" />
            </td>
        </tr>
        <tr>
            <td>New Password</td>
            <td>
                <asp:TextBox ID="txtNewPassword" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="rfvNewPassword" runat="server" ControlToValidate="txtNewPassword"
                    ErrorMessage="New password is required" Display="Dynamic" ValidationGroup="ChangePassword" />
            </td>
        </tr>
        <tr>
            <td>Confirm Password</td>
            <td>
                <asp:TextBox ID="txtConfirmPassword" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="rfvConfirmPassword" runat="server" ControlToValidate="txtConfirmPassword"
                    ErrorMessage="Confirm the new password" Display="Dynamic" ValidationGroup="ChangePassword" />
                <asp:CompareValidator ID="cvConfirmPassword" runat="server" ControlToValidate="txtConfirmPassword"
                    ControlToCompare="txtNewPassword" ErrorMessage="Passwords do not match" Display="Dynamic"
                    ValidationGroup="ChangePassword" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnSubmit" runat="server" Text="Change Password" OnClick="btnSubmit_Click" ValidationGroup="ChangePassword" /></td>
        </tr>
    </table>
    <asp:HiddenField ID="hdnLDAP" runat="server" />
</asp:Panel>
<asp:Panel ID="pnlActivation" runat="server" DefaultButton="btnActivate">
    <table>
        <tr id="trActivationMsg" runat="server">
            <td colspan="2"><asp:Label ID="lblActivationMessage" runat="server" /></td>
        </tr>
        <tr>
            <td>Registration Code</td>
            <td>
                <asp:TextBox ID="txtRegCode" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtRegCode"
                    ErrorMessage="Registration code is required" Display="Dynamic" ValidationGroup="Activation" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnActivate" runat="server" Text="Activate" OnClick="btnActivate_Click" ValidationGroup="Activation" /></td>
        </tr>
    </table>
    <asp:HiddenField ID="hdnActiveStatus" runat="server" />
</asp:Panel>
