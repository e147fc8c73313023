/*
 * Maintains named templates through TemplateMClass. After the server check and a numeric id, the
 * action parameter selects get, add, edit or delete. tplname names the target template and value
 * carries template content. gettpl replies "status=<code>&value=<template>", the other actions
 * only "status=<code>". Any exception from the template manager is reported as
 * SERVER_INVALID_ACTION, and an unrecognized action writes nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;	//for marshal
using KCServer;
using KCPSERVERLib;

namespace galdeVel
{
public partial class templateManager : System.Web.UI.Page
{
	
	

	protected void Page_Load(object sender, EventArgs e)
	{
		uint         ulID;
		Config	c = new Config();
		checkService service = new checkService();
		if (!service.IsServerStart())
		{
			string s = "status=" + c.SERVER_NOT_START;
			Response.Write(s);
			return;
		}
        TemplateMClass tm = new TemplateMClass();
		string strAction,strTpName;
		strAction	= Request.QueryString["action"];
		// tplname is read before the id check and may be null; it is passed on unchecked to
		// GetTemplate, ModifyTemplate and RemoveTemplate.
		strTpName   = Request.QueryString["tplname"];

		try
		{
			ulID	= uint.Parse(this.Page.Request.QueryString["id"]);
		}
		catch {
			string s = "status=" + Convert.ToString(c.UNKNOWN);
			Response.Write(s);
			return;
		}
		// ulRc starts as the success code, but every branch sets it again before writing its
		// reply.
		uint  ulRc = c.SERVER_VALID_ACTION;


		if (strAction == "gettpl")
		{
			string strValue;
			try
			{
				ulRc = tm.GetTemplate(strTpName, out strValue );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
				string s = "status=" + ulRc;

				Response.Write(s );
				return;
			}
			string temp =  "status=" + ulRc + "&value=" + strValue ;
			Response.Write(temp);
			return;
		}

		// addtpl passes only value to AddTemplate; tplname is not read in this branch.
		if (strAction == "addtpl")
		{
			string strParam;
			strParam = Request.QueryString["value"];
			try
			{
				ulRc = tm.AddTemplate( strParam );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
				string s = "status=" + ulRc;

				Response.Write(s );
				return;
			}

			string s1 = "status=" + ulRc;

			Response.Write(s1);

			return;
		}

		// The existing name selects the template, and value replaces its content through
		// ModifyTemplate.
		if (strAction == "edittpl")
		{
			string strValue;
			strValue  = Request.QueryString["value"];
			try
			{
				ulRc = tm.ModifyTemplate(strTpName, strValue);
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
				string s = "status=" + ulRc;

				Response.Write(s );
				return;
			}

			string s1 = "status=" + ulRc;

			Response.Write(s1);

			return;
		}


		// deletetpl needs only tplname; the status from RemoveTemplate is sent back unchanged.
		if (strAction == "deletetpl")
		{
			try
			{
				ulRc = tm.RemoveTemplate(strTpName);
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
				string s = "status=" + ulRc;

				Response.Write(s );
				return;
			}


			string s1 = "status=" + Convert.ToString(ulRc);
			Response.Write(s1);
			return;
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
