/*
 * Pages through job or system log entries, chosen by action=getjoblog or action=getsystemlog, and
 * replies with status=<code>&value=<entries>. Page_Load checks that the server is started, then
 * parses id, logindex and logstep and reads action in one step. It passes the index, step and id
 * to ServerLogMClass. An unknown or missing action writes an empty body.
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
    
    public class serverLogManager : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            uint nid,rtnCode;
            
            string action,sRtnString;

            int nLogIndex;

            int nLogStep;
			
            Config info = new Config();
            checkService check = new checkService();

            if(!check.IsServerStart())
            {
                sRtnString = "status=" + info.SERVER_NOT_START;
                Response.Write(sRtnString);
                return;
            }
            // All three numbers are parsed in one try, so any one that is missing or malformed
            // gives UNKNOWN. logindex and logstep are signed, so negative values pass here and
            // reach the log calls unchanged.
            try
            {
                nid  = UInt32.Parse(Page.Request.QueryString["id"]);

                nLogIndex = int.Parse(this.Page.Request.QueryString["logindex"]);

                nLogStep  = int.Parse(this.Page.Request.QueryString["logstep"]);

                action = Page.Request.QueryString["action"];

            }

            catch
            {
                sRtnString = "status=" + info.UNKNOWN;
                Response.Write(sRtnString);
                return;
            }


            ServerLogMClass serverLog = new ServerLogMClass();

            // Initial status; each branch replaces it with the call's result or with
            // SERVER_INVALID_ACTION.
            rtnCode = info.SERVER_VALID_ACTION;

            if (action == "getjoblog")
            {
                try
                {
                    // Arguments go in the order index, step, id; for example,
                    // logindex=0&logstep=20&id=3 calls GetJobLog(0, 20, 3, out ...).
                    rtnCode = serverLog.GetJobLog(nLogIndex, nLogStep,nid,out sRtnString);
                    sRtnString = "status=" + rtnCode+ "&value=" + sRtnString;
                    Response.Write(sRtnString);
                }
                catch
                {
                    // An exception gives a status with no value part.
                    rtnCode = info.SERVER_INVALID_ACTION;
                    Response.Write("status=" + rtnCode);
                }
            }
            else if (action == "getsystemlog")
            {
                try
                {

                    // Same argument order and reply shape as the job log branch.
                    rtnCode = serverLog.GetSystemLog(nLogIndex, nLogStep, nid, out sRtnString);

                    sRtnString = "status=" + rtnCode + "&value=" + sRtnString;

                    Response.Write(sRtnString);

                }
                catch
                {
                    rtnCode = info.SERVER_INVALID_ACTION;
                    Response.Write("status=" + rtnCode);
                }

            }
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
