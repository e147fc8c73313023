/*
 * Returns the list of input units. After the server check and an id that must parse as an unsigned
 * number, it calls UnitMClass.GetUnitList and writes "status=<code>&value=<list>". The list string
 * is passed through exactly as the unit manager formats it.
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
public partial class getInputList : System.Web.UI.Page
{
	
	
	protected void Page_Load(object sender, EventArgs e)
	{
		Config  c = new Config();
		checkService service = new checkService();
		if (!service.IsServerStart())
		{
			string s = "status=" + c.SERVER_NOT_START;
			Response.Write(s);
			return;
		}
		uint     ulID;
		uint     ulRc;
		string strInput;
		try
		{
			ulID	= uint.Parse(this.Page.Request.QueryString["id"]);
		}
		catch {
			string s = "status=" + Convert.ToString(c.UNKNOWN);
			Response.Write(s);
			return;
		}


		UnitMClass um = new UnitMClass();
		ulRc = c.SERVER_VALID_ACTION;
		// If GetUnitList throws, only SERVER_INVALID_ACTION is written, and the method returns
		// before the value reply is built.
		try
		{
			ulRc = um.GetUnitList( out strInput );
		}
		catch
		{
			ulRc = c.SERVER_INVALID_ACTION;
			string s = "status=" + ulRc;

			Response.Write(s );
			return;
		}
		string temp =  "status=" + ulRc + "&value=" + strInput ;
		Response.Write(temp);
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
