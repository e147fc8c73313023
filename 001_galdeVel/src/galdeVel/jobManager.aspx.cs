/*
 * Handles job-queue actions, chosen by the action parameter and passed on to JobMClass. Every
 * request needs the running server, a numeric id and a numeric queueid before the action is looked
 * at, so a missing queueid fails every action with UNKNOWN. Each branch writes one reply,
 * "status=<code>" optionally followed by "&value=<result>", and returns; an unknown action writes
 * nothing. Branches handle failure differently: some write UNKNOWN for bad parameters and
 * SERVER_INVALID_ACTION for a failing call, while others fold both into SERVER_INVALID_ACTION.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;	//for marshal
using System.Text;	//for string builder
using KCServer;
using KCPSERVERLib;

namespace galdeVel
{
public partial class jobManager : System.Web.UI.Page
{

	
	protected void Page_Load(object sender, EventArgs e)
	{
		Config c = new Config();
		// BugLog is used only by the about and sepview branches.
		rtnStrLog BugLog = new rtnStrLog();
		checkService service = new checkService();
		if (!service.IsServerStart())
		{
			string s = "status=" + c.SERVER_NOT_START;
			Response.Write(s);
			return;
		}
		uint   ulID;
		uint     ulRc,ulQueueID;
		uint   jobID;
		string strAction,strQueueID,strValue;
		try
		{
			ulID	= uint.Parse(this.Page.Request.QueryString["id"]);
		}
		catch {
			string s = "status=" + Convert.ToString(c.UNKNOWN);
			Response.Write(s);
			return;
		}

		strAction = this.Page.Request.QueryString["action"];

		try
		{
			ulQueueID	= uint.Parse(this.Page.Request.QueryString["queueid"]);
		}
		catch 
		{
			string s = "status=" + Convert.ToString(c.UNKNOWN);
			Response.Write(s);
			return;
		}

		JobMClass jm = new JobMClass();
		// ulRc starts as SERVER_VALID_ACTION, so the sepview log lines written before the call
		// already show a defined value.
		ulRc = c.SERVER_VALID_ACTION;

		
		// about also needs jobid. The reply value is the text returned by GetJobAbout, and the
		// full reply is appended to the log as well.
		if (strAction == "about")
		{
			try
			{
				jobID	= uint.Parse(this.Page.Request.QueryString["jobid"]);
			}
			catch 
			{
				string s = "status=" + Convert.ToString(c.UNKNOWN);
				Response.Write(s);
				return;
			}
			string about;
			try
			{
				ulRc = jm.GetJobAbout( ulID, ulQueueID, jobID, out about);
			}
			catch
			{
				string s = "status=" + c.SERVER_INVALID_ACTION;
				Response.Write(s);
				return;
			}
			string jm_str = "status=" + Convert.ToString(ulRc) + "&value=" + about;
			Response.Write(jm_str);
			BugLog.writeStrLog( jm_str + "\r\n");
			return;
		}
	

		// value holds the job selection and is passed as-is to DeleteJobs. A failing call still
		// produces a reply, with SERVER_INVALID_ACTION as the status.
		if (strAction == "delete") //delete jobs
		{
			strValue = this.Page.Request.QueryString["value"];

			try
			{
				ulRc = jm.DeleteJobs( ulID, strValue,ulQueueID );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc ;

			Response.Write(s);
			return;
		}


		if (strAction == "deleteall") //deleteall jobs
		{
			try
			{
				ulRc = jm.DeleteAllJobs( ulID,ulQueueID);

			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc ;

			Response.Write(s);

			return;
		}

		// RedoJobs returns a result string that is sent back as value. Unlike delete, a failing
		// call returns before any value is written.
		if (strAction == "redo") //redo jobs
		{
			string result = "";
			strValue = this.Page.Request.QueryString["value"];

			try
			{
				ulRc = jm.RedoJobs( ulID, strValue,ulQueueID, out result );
			}
			catch
			{
				string s = "status=" + c.SERVER_INVALID_ACTION;
				Response.Write(s);
				return;
			}
			string jm_str = "status=" + Convert.ToString(ulRc) + "&value=" + result;
			Response.Write(jm_str);
			return;
		}

		// movefirst, movelast and hold follow the delete pattern: value is passed on unchanged,
		// and an exception only changes the status.
		if (strAction == "movefirst") //move to first jobs
		{
			strValue = this.Page.Request.QueryString["value"];

			try
			{
				ulRc = jm.MovefirstJobs( ulID,strValue,ulQueueID );
			}
			catch
			{
				ulRc  = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc ;

			Response.Write(s);
			return;
		}

		if (strAction == "movelast") //move to last jobs
		{
			strValue = this.Page.Request.QueryString["value"];

			try
			{
				ulRc = jm.MovelastJobs( ulID, strValue,ulQueueID );
			}
			catch
			{
				ulRc  = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc ;

			Response.Write(s);
			return;
		}

		if (strAction == "hold") //hold jobs
		{
			strValue = this.Page.Request.QueryString["value"];

			try
			{
				ulRc = jm.HoldJobs( ulID, strValue,ulQueueID );
			}
			catch
			{
				ulRc  = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc ;

			Response.Write(s);
			return;

		}

		// Both jobid and startpage are required; bad input here gives UNKNOWN rather than
		// SERVER_INVALID_ACTION.
		if (strAction == "preview")
		{
			uint startpage;
			try
			{
				jobID		= uint.Parse(this.Page.Request.QueryString["jobid"]);
				startpage	= uint.Parse(this.Page.Request.QueryString["startpage"]);
			}
			catch {
				string s = "status=" + Convert.ToString(c.UNKNOWN) ;
				Response.Write(s);
				return;
			}
			string szPreviewPath;
			try
			{
				ulRc = jm.PreviewJob( ulID, jobID, startpage, ulQueueID, out szPreviewPath );
			}
			catch
			{
				string s = "status=" + c.SERVER_INVALID_ACTION ;
				Response.Write(s);
				return;
			}

			// The path from PreviewJob gets the "JobData/" prefix, so a returned "p1.jpg" is sent
			// as "JobData/p1.jpg". screenpreview adds the same prefix; refreshpreview does not.
			szPreviewPath = "JobData/" + szPreviewPath;
			string s1= "status=" + ulRc + "&value=" + szPreviewPath;
			Response.Write(s1);
			return;
		}

		if (strAction == "sepview" )
		{
			// The four numbered log lines mark entry, parsing done, call returned and reply, so
			// the lines present show where a request stopped. Parsing and the call share one try,
			// so a bad pageid or sepid is reported as SERVER_INVALID_ACTION.
			BugLog.writeStrLog("sepview 1:" + ulRc.ToString() + "\r\n");
			try
			{
				jobID		= uint.Parse(this.Page.Request.QueryString["jobid"]);
				uint    pageid	= uint.Parse(this.Page.Request.QueryString["pageid"]);
				uint    sepid	= uint.Parse(this.Page.Request.QueryString["sepid"]);
				BugLog.writeStrLog("sepview 2:" + ulRc.ToString() + " \r\n");
				ulRc = jm.SepView( ulID,ulQueueID, jobID, pageid, sepid );
				BugLog.writeStrLog("sepview 3:" + ulRc.ToString() + " \r\n");
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
			}
			BugLog.writeStrLog("sepview 4:" + ulRc.ToString() + " \r\n");
			string jm_str = "status=" + Convert.ToString(ulRc)  ;
			Response.Write(jm_str);
			return;
		}

		// Parsing and the call share one try, so a bad jobid and a failing call both give a
		// status-only reply. The returned path is sent as-is.
		if (strAction == "refreshpreview" )
		{
			string szPreviewPath;
			try
			{
				jobID = uint.Parse(this.Page.Request.QueryString["jobid"]);
				ulRc = jm.RefreshPreView( ulID, jobID ,ulQueueID, out szPreviewPath );
				strValue = "status=" + ulRc + "&value=" + szPreviewPath;
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
				strValue = "status=" + ulRc;
			}
			Response.Write(strValue);
			return;
		}

		// closepreview returns status only; a bad jobid and a failing call are both reported as
		// SERVER_INVALID_ACTION.
		if (strAction == "closepreview" )
		{
			try
			{
				jobID		= uint.Parse(this.Page.Request.QueryString["jobid"]);
				ulRc = jm.ClosePreView( ulID, jobID ,ulQueueID );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc;
			Response.Write(s);
			return;
		}

		// rect is the raw query string value; a missing rect is not rejected here and reaches
		// ScreenPreView as null.
		if (strAction == "screenpreview" )
		{
			string s_FilePath;
			string rect;
			try
			{
				jobID		= uint.Parse(this.Page.Request.QueryString["jobid"]);
				uint    pageid	= uint.Parse(this.Page.Request.QueryString["pageid"]);
				uint    sepid	= uint.Parse(this.Page.Request.QueryString["sepid"]);
				rect = this.Page.Request.QueryString["rect"];

				ulRc = jm.ScreenPreView( ulID, jobID, ulQueueID, pageid, sepid, rect, out s_FilePath );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
				string s="status=" + ulRc ;
				Response.Write(s);
				return;
			}
			s_FilePath = "JobData/" + s_FilePath;
			string s1 = "status=" + ulRc + "&value=" + s_FilePath;
			Response.Write(s1);
			return;
		}

		if (strAction == "replacepageview" )
		{
			try
			{
				// queueid is parsed again inside this try; it already parsed successfully above,
				// so this yields the same value. ReplacePage then receives the original and
				// replacement job/page pairs.
				ulQueueID	= uint.Parse(this.Page.Request.QueryString["queueid"]);
				uint originaljobid		= uint.Parse(this.Page.Request.QueryString["originaljobid"]);
				uint    originalpageid	= uint.Parse(this.Page.Request.QueryString["originalpageid"]);
				uint    replacedjobid	= uint.Parse(this.Page.Request.QueryString["replacedjobid"]);
				uint    replacedpageid	= uint.Parse(this.Page.Request.QueryString["replacedpageid"]);
				ulRc = jm.ReplacePage( ulID,ulQueueID, originaljobid, originalpageid, replacedjobid, replacedpageid );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc;
			Response.Write(s);

			return;
		}

		// rerip returns the IDs string from ReripJobs as value.
		if (strAction == "rerip") //rerip jobs
		{
			strValue = this.Page.Request.QueryString["value"];
			string retIDs;

			try
			{
				ulRc = jm.ReripJobs( ulID, strValue ,ulQueueID, out retIDs );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
				string s = "status=" + ulRc;
				Response.Write(s);
				return;
			}
			string temp =  "status=" + ulRc + "&value=" + retIDs ;
			Response.Write(temp);
			return;
		}

		// In getripparam, a bad jobid and a failing call both write SERVER_INVALID_ACTION with no
		// value.
		if (strAction == "getripparam")
		{
			string strParams;
			try
			{
				jobID = uint.Parse(this.Page.Request.QueryString["jobid"]);

				ulRc = jm.GetRipParam( ulID, jobID, ulQueueID ,out strParams );
			}
			catch
			{
				string s = "status=" + c.SERVER_INVALID_ACTION;
				Response.Write(s);
				return;
			}
			string temp =  "status=" + ulRc + "&value=" + strParams ;
			Response.Write(temp);
			return;
		}

		// In setripparam, value is passed on as the parameter string; a missing value reaches
		// SetRipParam as null.
		if (strAction == "setripparam")
		{
			string strParams;
			try
			{
				jobID = uint.Parse(this.Page.Request.QueryString["jobid"]);

				strParams = this.Page.Request.QueryString["value"];

				ulRc = jm.SetRipParam( ulID, jobID, ulQueueID ,strParams );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
			}
			string s = "status=" + ulRc; 
			Response.Write(s);
			return;
		}

		// getprintparam keeps the cases apart: a bad jobid gives UNKNOWN, and a failing call gives
		// SERVER_INVALID_ACTION.
		if (strAction == "getprintparam")
		{
			string strParams;
			try
			{
				jobID = uint.Parse(this.Page.Request.QueryString["jobid"]);
			}
			catch
			{
				string s = "status=" + Convert.ToString(c.UNKNOWN);
				Response.Write(s);
				return;
			}

			try
			{
				ulRc = jm.GetPrintParam( ulID, jobID, ulQueueID ,out strParams );
			}
			catch
			{
				string s = "status=" + c.SERVER_INVALID_ACTION ;
				Response.Write(s);
				return;
			}
			string temp =  "status=" + ulRc + "&value=" + strParams ;
			Response.Write(temp);

			return;
		}

		// setprintparam uses the same split, but a failing SetPrintParam still reaches the normal
		// status reply.
		if (strAction == "setprintparam")
		{
			try
			{
				jobID = uint.Parse(this.Page.Request.QueryString["jobid"]);
			}
			catch
			{
				string s = "status=" + c.UNKNOWN ;
				Response.Write(s);
				return;
			}
			strValue = this.Page.Request.QueryString["value"];

			try
			{
				ulRc = jm.SetPrintParam( ulID, jobID, ulQueueID ,strValue );
			}
			catch
			{
				ulRc = c.SERVER_INVALID_ACTION;
			}
			
			string s1 = "status=" + ulRc; 
			Response.Write(s1);
			return;

		}
	}

	/// <summary>
	/// InitializeComponent runs before base.OnInit, so it runs ahead of the page's Load event.
	/// </summary>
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
