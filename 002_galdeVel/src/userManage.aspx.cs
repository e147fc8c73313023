/*
 * Adds, edits and deletes user accounts through the server's login component, picked by the action
 * query parameter. Page_Load checks that the server is running, then parses groupid, then id. A
 * bad groupid gives PARA_ERROR and a bad id gives UNKNOWN, so a request missing both reports
 * PARA_ERROR. groupid is required for every action, though only adduser passes it on. Passwords
 * come from the posted form rather than the URL, and a missing field becomes an empty string.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using KCPSERVERLib;

namespace galdeVel
{
	public class userManage : System.Web.UI.Page
	{
  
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
        #endregion

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }
      	protected void Page_Load(object sender, System.EventArgs e)
		{
            Config cf = new Config();
            uint id;
            uint ls;
            string action, mystr;
            checkService serse = new checkService();
            if (serse.IsServerStart() != true)
            {
                string mystr2 = "status=" + cf.SERVER_NOT_START;
                Response.Write(mystr2);
                return;
            }
            KCPSERVERLib.LoginClass usermanage = new KCPSERVERLib.LoginClass();
            action = Request.QueryString["action"];
            // username is passed as received to every action and may be null.
            string username = Request.QueryString["username"];
            uint intId;
            try
            {
                // This parse comes before the id check, so its failure code takes precedence.
                intId = UInt32.Parse(Request.QueryString["groupid"]);
            }
            catch
            {
                mystr = "status=" + cf.PARA_ERROR;
                Response.Write(mystr);
                return ;
            }
            try
            {
                // id is parsed only as a check; its value is not passed to any call.
                id = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                string mystr2 = "status=" + cf.UNKNOWN;
                Response.Write(mystr2);
                return;
            }
            // Any other action, or none, writes nothing.
            if (action == "adduser")
            {
                string userpwd = Request.Form["password"];
                if (userpwd == null)
                    userpwd = "";
                try
                {
                    ls = usermanage.AddUser(username, userpwd, intId);
                }
                catch
                {
                    // An exception from the server call is reported as SERVER_INVALID_ACTION;
                    // otherwise the call's own status is written.
                    ls = cf.SERVER_INVALID_ACTION;
                    Response.Write("status=" + ls);
                    return ;
                }
                
                mystr = "status=" + ls;
                Response.Write(mystr);
            }
            else if (action == "edit_user")
            {
                // username selects the account to change, while newname, newpassword and newgroup
                // carry its new values; newpassword comes from the form.
                string newname = Request.QueryString["newname"];
                string newpassword = Request.Form["newpassword"];
                uint newgroup;
                
                if (newpassword == null)
                    newpassword = "";

                try
                {
                    // newgroup must parse as an unsigned integer; a failure gives PARA_ERROR, the
                    // same code as a bad groupid.
                    newgroup = UInt32.Parse(Request.QueryString["newgroup"]);
                }
                catch
                {
                    mystr = "status=" + cf.PARA_ERROR;
                    Response.Write(mystr);
                    return;
                }
                try
                {
                    ls = usermanage.ModifyUser(username, newname, newpassword, newgroup);
                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                    Response.Write("status=" + ls);
                    return ;
                }
                
                mystr = "status=" + ls;
                Response.Write(mystr);
            }
            else if (action == "deleteuser")
            {
                try
                {
                    // Deletion uses only username, but groupid and id must still have parsed for
                    // the request to get here.
                    ls = usermanage.DelUser(username);
                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                    Response.Write("status=" + ls);
                    return;
                }
                
                mystr = "status=" + ls;
                Response.Write(mystr);
            }

		}
	}
}
