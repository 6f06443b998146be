<%@ Page Language="C#" %>
<%-- A test page behind the licence: the part placed as activated, with the directory stand-in's settings. --%>
<html>
<body>
    <form runat="server">
        <host:Zone runat="server">
            <cp:ChangePassword ID="ChangePassword" runat="server" IsActivated="1"
                LDAPAddress="127.0.0.1:3890/dc=example,dc=com" LDAPUsername="svc" LDAPPassword="SvcPass1" />
        </host:Zone>
    </form>
</body>
</html>
