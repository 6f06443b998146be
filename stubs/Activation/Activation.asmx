<%@ WebService Language="C#" Class="Activation" %>
// Stand-in for the vendor's licence web service: Validate refuses every registration code.
using System.Web.Services;

[WebService(Namespace = "http://products.vendor.example/webservices/")]
public class Activation : WebService
{
    [WebMethod]
    public bool Validate(string RegistrationCode, string ProductCode, string HostName)
    {
        return false;
    }
}
