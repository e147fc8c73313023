/*
 * Returns the jobs of one queue as status=<code>&value=<list>. After the server-started check,
 * Page_Load requires both id and queueid to parse as unsigned integers and passes them to
 * JobMClass.GetJobList. It then logs the complete reply text through rtnStrLog and writes the same
 * text to the response. A failure at any step writes only a status code and stops.
 */
namespace galdeVel {
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using KCPSERVERLib;
    
    
    public class getJobList : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            uint nID;

            uint rtnCode;
            
            string sRtnString;
            
            Config info = new Config();
            
            checkService check = new checkService();
            
            string test_action;
            
            uint queueid;
            
            // The server check comes first, so a stopped server is reported even for a request
            // with bad parameters.
            if(!check.IsServerStart())
            {
                sRtnString = "status=" + info.SERVER_NOT_START;
                Response.Write(sRtnString);
                return;
            }
            
            try
            {
                // A missing, non-numeric or out-of-range id, e.g. "-1", ends the request with
                // UNKNOWN.
                nID = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                sRtnString = "status=" + info.UNKNOWN;
                Response.Write(sRtnString);
                return;
            }   
            
            test_action = Page.Request.QueryString["action"];
            
            try
            {
                // Validated the same way as id; a missing queueid gives UNKNOWN even when id is
                // valid.
                queueid = UInt32.Parse(Page.Request.QueryString["queueid"]);
            }
            catch
            {
                sRtnString = "status=" + info.UNKNOWN;
                Response.Write(sRtnString);
                return;

            }
            
            

                KCPSERVERLib.JobMClass job = new KCPSERVERLib.JobMClass();
                
                rtnCode = info.SERVER_VALID_ACTION;

                        try
                        {
                            // Both numbers are forwarded. The list comes back through the out
                            // parameter and the return value becomes the status.
                            rtnCode = job.GetJobList(nID,queueid,out sRtnString);
                        }
                        catch
                        {
                            // The return ends the page here, so nothing is logged when the call
                            // throws.
                            rtnCode = info.SERVER_INVALID_ACTION;
                            Response.Write("status=" + rtnCode );
                            return;
                        }

                sRtnString = "status=" + rtnCode + "&value=" + sRtnString;

                // The log entry holds the exact reply, e.g. getJobList: followed by
                // status=0&value=<list> on the next line.
                string val= "getJobList:\n"+ sRtnString + "\n";

                rtnStrLog myrtnlog = new rtnStrLog();

                myrtnlog.writeStrLog(val);

                // Written after logging, so the log entry precedes the response.
                Response.Write(sRtnString);

            
            
            

        }
        
        #region Web Form Designer generated code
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
    }
}
