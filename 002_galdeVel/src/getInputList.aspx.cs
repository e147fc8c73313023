/*
 * Returns the server's unit list as "status=...&value=..." after the same guard steps as the other
 * pages: a running-server check, then a numeric id. GetUnitList is called on a new UnitMClass. If
 * it throws, only status=SERVER_INVALID_ACTION is written. Otherwise the returned status and list
 * are written together, whatever the status value.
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
    public class getInputList : System.Web.UI.Page
    {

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
            
            string mystr;
            checkService serse = new checkService();
            if (serse.IsServerStart() != true)
            {
                string mystr2 = "status=" + cf.SERVER_NOT_START.ToString();
                Response.Write(mystr2);
                return;
            }

            // id must parse as an unsigned integer even though the list call takes no id; a
            // failure writes UNKNOWN.
            try 
            { id = UInt32.Parse(Page.Request.QueryString["id"]); }

            catch 
            {
                mystr = "status=" + cf.UNKNOWN.ToString();
                Response.Write(mystr);
                return;
            }

            uint ls;

            string getUnitList;
            KCPSERVERLib.UnitMClass ucm = new KCPSERVERLib.UnitMClass();
            ls = cf.SERVER_VALID_ACTION;
            try
            {
                ls = ucm.GetUnitList(out getUnitList);
            }
            catch
            {
                ls  = cf.SERVER_INVALID_ACTION;
                Response.Write("status=" + ls);
                return;
            }
            // Reached only when GetUnitList returned normally, so getUnitList has been assigned by
            // its out parameter.
            mystr = "status=" + ls + "&value=" + getUnitList;
            Response.Write(mystr);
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
