/*
 * Answers a logout request with a status only. Page_Load writes SERVER_NOT_START when the server
 * is stopped, UNKNOWN when id does not parse as an unsigned integer, and SERVER_VALID_ACTION
 * otherwise. It changes no session or authentication state.
 */
namespace galdeVel {
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    public class logout : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Typed view of Context.Profile; the cast throws if the configured profile is not a
        /// DefaultProfile.
        /// </summary>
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
            
            string strRtn;
            
            Config info = new Config();
            
            // Default result; only an id that fails to parse replaces it.
            rtnCode = info.SERVER_VALID_ACTION;
            
            checkService check = new checkService();
            
            if( !check.IsServerStart() )
            {
                Response.Write("status=" + info.SERVER_NOT_START);
                return;
            }
            
            try
            {
                // A missing, negative or too large id throws here and leads to status UNKNOWN.
                UInt32.Parse(Request.QueryString["id"]);
            }
            catch
            {
                rtnCode = info.UNKNOWN;
                Response.Write("status=" + rtnCode);
                return;
            }

            // For a valid request the reply is just status=<SERVER_VALID_ACTION>, with no value
            // part.
            strRtn = "status=" + rtnCode;
            Response.Write(strRtn);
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
    }
}
