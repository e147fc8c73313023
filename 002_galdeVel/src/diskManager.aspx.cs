/*
 * Reads or sets the disk policy held by the server's disk component, chosen by the action query
 * parameter. The result is written as "status=...&value=..." text. Page_Load first stops with
 * SERVER_NOT_START if the server is not running, then requires a numeric id, then dispatches on
 * action. "getdiskpolicy" returns the policy string and "setdiskpolicy" forwards the value
 * parameter. Any exception from the component becomes SERVER_INVALID_ACTION. An action other than
 * these two writes nothing.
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
	public class diskManager : System.Web.UI.Page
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
            checkService serse = new checkService();
            if (serse.IsServerStart() != true)
            {
                string mystr2 = "status=" + cf.SERVER_NOT_START;
                Response.Write(mystr2);
                return;
            }
            string mystr;
            try
            {
                // The parsed id is not kept; parsing only rejects requests whose id is absent or
                // not an unsigned integer. Reading action cannot throw, so UNKNOWN here always
                // points at the id.
                uint.Parse(Page.Request.QueryString["id"]);
                mystr = Page.Request.QueryString["action"];
            }
            catch
            {
                string mystr2 = "status=" + cf.UNKNOWN;
                Response.Write(mystr2);
                return;
            }
            uint ls;
            string value;
            KCPSERVERLib.DiskMClass mydm = new DiskMClass();
            // Each branch below replaces this before writing it.
            ls = cf.SERVER_VALID_ACTION;
            try
            {
                if (mystr == "getdiskpolicy")
                {
                    ls = mydm.GetDiskPolicy(out value);
                    mystr = "status=" + ls + "&value=" + value;
                    Response.Write(mystr);
                }
                else if (mystr == "setdiskpolicy")
                {
                    // value is passed as received, so an absent parameter reaches SetDiskPolicy as
                    // null.
                    value = Request.QueryString["value"];
                    ls = mydm.SetDiskPolicy(value);
                    mystr = "status=" + ls;
                    Response.Write(mystr);
                }
            }
            catch
            {
                ls = cf.SERVER_INVALID_ACTION;
                Response.Write("status=" + ls);
                return;
            }
		}
	}
}
