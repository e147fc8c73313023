/*
 * Logs a user in through the server's login component and returns the id it hands back. Page_Load
 * takes the username from the query string and the password from the posted form, turns an absent
 * password into an empty string, and passes both to loginin. loginin checks that the server is
 * running, calls LoginUser, and writes "status=...&id=...". When LoginUser throws, only
 * status=SERVER_INVALID_ACTION is written.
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
	public class login : System.Web.UI.Page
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
		protected void loginin(string username,string pwd)
		{
            uint ls,id;
            string mystr;
            Config cf = new Config();
            checkService serse = new checkService();
            if (serse.IsServerStart() != true)
            {
                string mystr2 = "status=" + cf.SERVER_NOT_START;
                Response.Write(mystr2);
                return;
            }

            LoginClass loginc = new LoginClass();
            try
            {
                // On return id holds the value LoginUser set; it is written even when the status
                // is not a success code.
                ls = loginc.LoginUser(username, pwd, out id);
            }
            catch
            {
                ls = cf.SERVER_INVALID_ACTION;
                mystr = "status=" + ls;
                Response.Write(mystr);
                return;
              }
            mystr = "status=" + ls + "&id=" + id;
            Response.Write(mystr);
		}

      	protected void Page_Load(object sender, System.EventArgs e)
		{
            string username = Page.Request.QueryString["username"];		
            // The password is read from the form body, not the URL. A missing field becomes "", so
            // LoginUser never gets null for it, while username can still be null.
            string mypassword = Page.Request.Form["password"];
            if (mypassword == null)
                mypassword = "";
            loginin(username, mypassword);
		}
	}
}
