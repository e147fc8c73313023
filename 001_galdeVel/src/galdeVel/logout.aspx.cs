/*
 * Acknowledges a logout request. Once the server is running and id parses as an unsigned number,
 * it writes SERVER_VALID_ACTION; no session or server state is changed here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;	//for marshal

using KCPSERVERLib;
using KCServer;

namespace galdeVel
{
	public partial class logout : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			uint ulRc;
			Config  c = new Config();
			ulRc = c.SERVER_VALID_ACTION;
			checkService service = new checkService();
			if (!service.IsServerStart())
			{
				Response.Write("status=" + c.SERVER_NOT_START);
				return;
			}
			uint  ulID;
			try
			{
				ulID	= uint.Parse(Request.QueryString["id"]);
			}
			catch {
				// A missing or non-numeric id is reported as UNKNOWN instead of the success code.
				ulRc = c.UNKNOWN;
				Response.Write("status=" + ulRc);
				return;
			}

			string s = "status=" + Convert.ToString(ulRc);
			Response.Write(s);
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}
	}
}
