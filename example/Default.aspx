<%@ Page Language="C#" %>
<html>
<head><title>Change Password</title></head>
<body>
    <form runat="server">
        <host:Zone runat="server">
            <cp:ChangePassword ID="ChangePassword" runat="server" />
        </host:Zone>
    </form>
</body>
</html>
