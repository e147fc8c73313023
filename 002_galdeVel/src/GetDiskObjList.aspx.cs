/*
 * Returns the disk object list as a status-and-value text reply. Page_Load first asks checkService
 * whether the server is started, then requires an unsigned integer id in the query string. After
 * that it calls DiskMClass.GetDiskObjList and writes status=<code>&value=<list>. Each failure
 * writes only a status code and stops the page.
 */
namespace galdeVel
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml.XPath;
    using KCPSERVERLib;
    
    public class GetDiskObjList : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        protected void Page_Load(object sender, System.EventArgs e)
        {

            uint rtnCode;
            
            string  rtnString;
            
            Config info = new Config();
            
            checkService check = new checkService();
            
            uint nID;

            // Checked before the id, so a stopped server answers SERVER_NOT_START even when the id
            // is missing or malformed.
            if(!check.IsServerStart())
            {
                rtnString = "status=" + info.SERVER_NOT_START;
                Response.Write(rtnString);

                return;

            }
            
            try
            {
                // UInt32.Parse throws on a missing (null), non-numeric or out-of-range id, e.g.
                // "-1" or "4294967296". Any such exception becomes status UNKNOWN.
                nID = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                rtnString = "status=" + info.UNKNOWN;
                Response.Write(rtnString);
                return;
            }

            DiskMClass Disk = new DiskMClass();
            // Initial value only; the call's return value or SERVER_INVALID_ACTION replaces it
            // below.
            rtnCode = info.SERVER_VALID_ACTION;
            
            try
            {
                // The list arrives through the out parameter and the return value becomes the
                // status, so a result of 0 gives status=0&value=<list>.
                rtnCode = Disk.GetDiskObjList(out rtnString);
                rtnString = "status=" + rtnCode + "&value=" + rtnString;
                Response.Write(rtnString);
            }
            catch
            {
                // Any exception in the try, including one from Response.Write, is reported as
                // SERVER_INVALID_ACTION with no value part.
                rtnCode = info.SERVER_INVALID_ACTION;
                Response.Write("status=" + rtnCode );
            }
            

        }
        
        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent has an empty body, so this only forwards to base.OnInit, which
        /// raises the Init event.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        ///	</summary>
        private void InitializeComponent()
        {    
        }
        #endregion
    }
}
