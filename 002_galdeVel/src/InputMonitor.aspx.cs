/*
 * Adds, edits, removes or starts named units, chosen by the action query parameter, and replies
 * with status=<code>. Page_Load checks that the server is started, creates UnitMClass and requires
 * id to parse as an unsigned integer before branching. addinput sends value to AddUnit, editinput
 * sends inputname and value to ModifyUnit, and deleteinput sends inputname to RemoveUnit.
 * startinput parses value as a number for ControlUM and logs around the call through rtnStrLog. An
 * action matching none of the four writes an empty body.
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
    
   
    
    public class inputManager : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected void Page_Load(object sender, EventArgs e)
        {

            uint rtnCode;
            
            string action;
            
            string UmName;
            
            string value;
            
            string strRtn;

            Config info = new Config();
            
            checkService check = new checkService();
            
            uint nid;

            if (!check.IsServerStart())
            {
                strRtn = "status=" + info.SERVER_NOT_START;
                Response.Write(strRtn);
                return;
            }
            
            
            UnitMClass UmManager = new UnitMClass();
            
            // Compared below with case-sensitive string equality, so "AddInput" or a missing
            // action matches no branch and nothing is written.
            action = Request.QueryString["action"];
            
            // May be null when absent; it is passed unchanged to ModifyUnit, RemoveUnit and
            // ControlUM.
            UmName = Request.QueryString["inputname"];
            
            try
            {
                // A missing, negative or too large id writes status UNKNOWN before any unit
                // operation runs.
                nid = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                Response.Write("status=" + info.UNKNOWN);
                return;
            }

            if (action == "addinput")
            {
                value = Request.QueryString["value"];
            
                try
                {
                    // Only value is passed here; inputname plays no part in adding.
                    rtnCode = UmManager.AddUnit(value);
                }
                catch
                {
                    // Exceptions from the unit manager map to SERVER_INVALID_ACTION. The early
                    // return keeps the normal status line from also being written.
                    rtnCode = info.SERVER_INVALID_ACTION;
                    Response.Write("status=" + rtnCode );
                    return;
                }
            
                strRtn = "status=" + rtnCode;
            
                Response.Write(strRtn);

            }
            else if (action == "editinput")
            {
                value = Request.QueryString["value"];    
            
                try
                {   
                    // Takes the existing name from inputname and the new data from value.
                    rtnCode = UmManager.ModifyUnit(UmName,value);
                }
                catch
                {
                       
                    rtnCode = info.SERVER_INVALID_ACTION;
                    Response.Write("status=" + rtnCode );
                    return;
                }
                strRtn= "status=" + rtnCode;
            
                Response.Write(strRtn);
            
            }
            else if (action == "deleteinput")
            {
                try
                {
                    // Needs only inputname; value is not read in this branch.
                    rtnCode = UmManager.RemoveUnit(UmName);
                }
                catch
                {
                    rtnCode = info.SERVER_INVALID_ACTION;
                    Response.Write("status=" + rtnCode);
                    return;

                   
                }

                strRtn = "status=" + rtnCode;
                Response.Write(strRtn);
            

            }
            else if (action == "startinput")
            {
                try
                {
                    // For startinput, the number sent to ControlUM comes from value and replaces
                    // the id parsed above. For example, id=5&value=2 calls ControlUM(inputname,
                    // 2).
                    nid = UInt32.Parse(Page.Request.QueryString["value"]);
                }
                catch
                {
                    strRtn = "status=" + info.UNKNOWN;
                    Response.Write(strRtn);

                    return;

                }

                // A start entry is written before ControlUM, followed by either a comError entry
                // or an end entry, each carrying the same number, so the entries of one request
                // can be paired in the log.
                rtnStrLog log = new rtnStrLog();
                string sval;

                sval = "Begin to startinput:\n" + nid + "\n";
                log.writeStrLog(sval);


                try
                {
                    rtnCode = UmManager.ControlUM(UmName, nid);
                }
                catch
                {
                    sval = "startinput comError:\n" + nid + "\n";
                    log.writeStrLog(sval);

                    rtnCode = info.SERVER_INVALID_ACTION;
                    Response.Write("status=" + rtnCode);
                    return;


                }

                // The end entry is logged before the status reaches the response.
                strRtn = "status=" + rtnCode;

                sval = "end to startinput:\n" + nid + "\n";
                log.writeStrLog(sval);
                Response.Write(strRtn);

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
