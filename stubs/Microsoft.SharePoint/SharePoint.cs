// Stand-in for the SharePoint host (Microsoft.SharePoint.dll), with only the members that src/ calls.
// It answers from the current request: the site's host name is the host of the request's URL, and the
// current user is the signed-in user (HttpContext.User.Identity.Name).
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        public static SPContext Current
        {
            get { return new SPContext(); }
        }

        public SPSite Site
        {
            get { return new SPSite(HttpContext.Current); }
        }
    }

    public class SPSite
    {
        private readonly HttpContext _context;

        internal SPSite(HttpContext context)
        {
            _context = context;
        }

        public string HostName
        {
            get { return _context.Request.Url.Host; }
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(_context);
        }
    }

    public class SPWeb : System.IDisposable
    {
        private readonly HttpContext _context;

        internal SPWeb(HttpContext context)
        {
            _context = context;
        }

        public SPUser CurrentUser
        {
            get { return new SPUser(_context.User.Identity.Name); }
        }

        /// <summary>
        /// Nothing is opened for a web here, so nothing is released.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPUser
    {
        internal SPUser(string loginName)
        {
            LoginName = loginName;
        }

        public string LoginName { get; private set; }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public static class SPControl
    {
        public static SPSite GetContextSite(HttpContext context)
        {
            return new SPSite(context);
        }

        public static SPWeb GetContextWeb(HttpContext context)
        {
            return new SPWeb(context);
        }
    }
}
