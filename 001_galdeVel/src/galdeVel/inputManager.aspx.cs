/*
 * Sends add, edit, delete and start requests for input units to UnitMClass, chosen by the action
 * parameter. The server check and a numeric id come first. inputname names the unit for edit,
 * delete and startinput, while value carries the unit definition or the start flag. Each branch
 * writes "status=<code>"; a missing or unrecognized action writes nothing.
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
public partial class inputManager : System.Web.UI.Page
{


	protected void Page_Load(object sender, EventArgs e)
	{
		uint     ulID, ulRc;
		string strAction,strUmName,strString,strTemp;
		Config  c = new Config();
		checkService service = new checkService();
		if (!service.IsServerStart())
		{
			string s = "status=" + c.SERVER_NOT_START;
			Response.Write(s);
			return;
		}
		UnitMClass um = new UnitMClass();
		strAction	= Request.QueryString["action"];
		strUmName	= Request.QueryString["inputname"];

		try
		{
			ulID	= uint.Parse(this.Page.Request.QueryString["id"]);
		}
		catch {
			Response.Write( "status=" + Convert.ToString(c.UNKNOWN));
			return;
		}

		// addinput passes only the value string to AddUnit; inputname is not read in this branch.
		if (strAction == "addinput")
		{
			strString = Request.QueryString["value"];


			try
			{
				ulRc = um.AddUnit( strString );

			}
			catch
			{
				ulRc  = c.SERVER_INVALID_ACTION;
				Response.Write( "status=" + ulRc );

				return;
			}

			strTemp = "status=" + ulRc;

			Response.Write(strTemp);

			return;
		}

		
		// The existing name from inputname selects the unit, and value carries its new definition.
		if (strAction == "editinput")
		{
			strString = Request.QueryString["value"];

			try
			{
				ulRc  = um.ModifyUnit( strUmName, strString );
			}
			catch
			{
				ulRc  = c.SERVER_INVALID_ACTION;
				Response.Write( "status=" + ulRc );

				return;
			}


			strTemp = "status=" + ulRc;

			Response.Write(strTemp);
			return;
		}


		if (strAction == "deleteinput")
		{
			try
			{
				ulRc  = um.RemoveUnit( strUmName );
			}
			catch
			{
				ulRc  = c.SERVER_INVALID_ACTION;
				Response.Write( "status=" + ulRc );

				return;
			}


			strTemp = "status=" + ulRc;
			Response.Write(strTemp);
			return;
		}


		// value must parse as an unsigned number, otherwise the reply is UNKNOWN; the parsed
		// number is handed to ControlUM unchanged.
		if (strAction == "startinput")
		{
            uint bstart;
			try
			{
                bstart = uint.Parse(this.Page.Request.QueryString["value"]);
			}
			catch {
				Response.Write( "status=" + Convert.ToString(c.UNKNOWN));
				return;
			}
            // Each start request writes a begin line and then either an error line or an end line
            // to the rtnStrLog log. A request that reaches ControlUM therefore always leaves a
            // pair of entries.
            rtnStrLog BugLog = new rtnStrLog();
            String log = "Begin to startinput:\n" + bstart + "\n";
            BugLog.writeStrLog(log);

			try
			{
				ulRc  = um.ControlUM( strUmName, bstart );
			}
			catch
			{
                log = "startinput comError:\n" + bstart + "\n";
                BugLog.writeStrLog(log);

				ulRc  = c.SERVER_INVALID_ACTION;
				Response.Write( "status=" + ulRc );
				return;
			}

			strTemp = "status=" + ulRc;
            log = "end to startinput:\n" + bstart + "\n";
            BugLog.writeStrLog(log);

			Response.Write(strTemp);
		}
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
