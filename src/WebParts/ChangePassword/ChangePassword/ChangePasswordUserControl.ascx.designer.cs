namespace Garvorix.WebParts.ChangePassword.ChangePassword {
    
    
    public partial class ChangePasswordUserControl {
        
        protected global::System.Web.UI.WebControls.Panel pnlChangePassword;
        
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMsg;
        
        protected global::System.Web.UI.WebControls.Label lblMessage;
        
        protected global::System.Web.UI.WebControls.Label lblUsername;
        
        protected global::System.Web.UI.WebControls.TextBox txtOldPassword;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv;
        
        protected global::System.Web.UI.WebControls.TextBox txtNewPassword;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvNewPassword;
        
        protected global::System.Web.UI.WebControls.TextBox txtConfirmPassword;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvConfirmPassword;
        
        protected global::System.Web.UI.WebControls.CompareValidator cvConfirmPassword;
        
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        
        protected global::System.Web.UI.WebControls.HiddenField hdnLDAP;
        
        protected global::System.Web.UI.WebControls.Panel pnlActivation;
        
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trActivationMsg;
        
        protected global::System.Web.UI.WebControls.Label lblActivationMessage;
        
        protected global::System.Web.UI.WebControls.TextBox txtRegCode;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        
        protected global::System.Web.UI.WebControls.Button btnActivate;
        
        protected global::System.Web.UI.WebControls.HiddenField hdnActiveStatus;
    }
}
