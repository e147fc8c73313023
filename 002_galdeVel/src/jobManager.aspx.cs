/*
 * Handles job queue operations on the server's job component: job details, delete, redo,
 * reordering, hold, previews, page replacement, re-rip, and reading or writing RIP and print
 * parameters. Page_Load checks that the server is running, requires a numeric id and queueid for
 * every action, then branches on the action query parameter. Each branch parses its own extra
 * parameters, calls one JobMClass method and writes "status=..." with an optional "&value=...".
 * Failures are reported differently by branch: some write SERVER_INVALID_ACTION and return, others
 * set it as the status and reach the normal write. An unknown action writes nothing.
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
	public class jobManager : System.Web.UI.Page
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
			string action,mystr;

            checkService serse = new checkService();
            if (serse.IsServerStart() != true)
            {
                string mystr2 = "status=" + cf.SERVER_NOT_START.ToString();
                Response.Write(mystr2);
                return ;
            }

            try
            {
                // A missing, negative or non-numeric id stops every action with UNKNOWN.
                id = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                string mystr2 = "status=" + cf.UNKNOWN.ToString();
                Response.Write(mystr2);
                return;
            }

            action = Request.QueryString["action"];	


            // queueid is checked before action is looked at, so a request without it fails with
            // UNKNOWN whatever the action.
            uint queueid ;
            try
            {
                queueid = UInt32.Parse(Page.Request.QueryString["queueid"]);
            }
            catch
            {
                string mystr2 = "status=" + cf.UNKNOWN.ToString();
                Response.Write(mystr2);
                return;
            }



            KCPSERVERLib.JobMClass jmc = new KCPSERVERLib.JobMClass();
           // Every branch replaces this before writing it.
           ls=cf.SERVER_VALID_ACTION;
            if(action=="about") 
            {
                uint jobid;
                try
                {
                    // jobid is parsed outside the server call's try block, so a bad jobid gives
                    // UNKNOWN rather than SERVER_INVALID_ACTION.
                    jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                }
                catch
                {
                    string mystr3 = "status=" + cf.UNKNOWN.ToString();
                    Response.Write(mystr3);
                    return;
                }
         
                 string orgineAbout;
                 try
                 {
                      ls = jmc.GetJobAbout(id, queueid, jobid, out orgineAbout);
                 }
                 catch
                 {
                     mystr = "status=" + cf.SERVER_INVALID_ACTION.ToString();
                     Response.Write(mystr);
                     return;
                 }
                 mystr = "status=" + ls.ToString() + "&value=" + orgineAbout;
                 Response.Write(mystr);
                 // After the response is written, the same text is appended to the text log with a
                 // CRLF.
                 rtnStrLog testStrLog = new rtnStrLog();
                 testStrLog.writeStrLog(mystr + "\r\n");
            }
            else if (action == "delete") 
            {
                // The job id list arrives as one string and is passed to the server as received,
                // without being split or checked here; redo, movefirst, movelast, hold and rerip
                // do the same.
                string jobids = Request.QueryString["value"];
                try
                {
                    ls = jmc.DeleteJobs(id,jobids,queueid);
               
                }
                catch
                {
                    // On an exception the branch still writes a status, only with
                    // SERVER_INVALID_ACTION in place of the server's code.
                    ls = cf.SERVER_INVALID_ACTION;
                }

                mystr = "status=" + ls.ToString();
                Response.Write(mystr);
            }
            else if (action == "deleteall")
            {
                try
                {
                    ls = jmc.DeleteAllJobs(id,queueid);
                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                }
                mystr = "status=" + ls.ToString();
                Response.Write(mystr);
            }    
            else if (action == "redo")
            {
                string jobids = Request.QueryString["value"];
                try
                {
                    // jobids is both the input and the out argument, so the text written after
                    // "&value=" is the string RedoJobs returned, not the request's list.
                    ls=jmc.RedoJobs(id,jobids,queueid,out jobids);
                }
                catch
                {
                    mystr = "status=" + cf.SERVER_INVALID_ACTION.ToString();
                    Response.Write(mystr);
                    return;
                }
                mystr = "status=" + ls.ToString() + "&value=" + jobids;
                Response.Write(mystr);
            }
            else if (action == "movefirst")
            {
                string jobids = Request.QueryString["value"];
                try
                {
                    ls = jmc.MovefirstJobs(id, jobids, queueid);
                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                }
                mystr = "status=" + ls.ToString();
                Response.Write(mystr);
            }
            else if (action == "movelast")
            {
                string jobids = Request.QueryString["value"];
                try
                {
                    ls = jmc.MovelastJobs(id, jobids, queueid);
                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                }
                mystr = "status=" + ls.ToString();
                Response.Write(mystr);
            }
             
             else if (action == "hold")
             {
                string jobids = Request.QueryString["value"];
                try
                 {
                     ls = jmc.HoldJobs(id, jobids, queueid);
                 }
                 catch
                 {
                     ls = cf.SERVER_INVALID_ACTION;
                 }
                 mystr = "status=" + ls.ToString();
                 Response.Write(mystr);
            }
             
             else if (action == "preview")
             {
                 uint jobid, startPage;
                 try
                 {
                      // Both numbers are parsed in one try block, so either one failing gives
                      // UNKNOWN.
                      jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                      startPage = UInt32.Parse(Page.Request.QueryString["startpage"]);
                 }
                 catch
                 {
                     mystr = "status=" + cf.UNKNOWN.ToString();
                     Response.Write(mystr);
                     return;
                 }
                 
                 string jobpages;
                 try
                 {

                     ls = jmc.PreviewJob(id, jobid, startPage, queueid, out jobpages);
                 }
                 catch
                 {
                     mystr = "status=" + cf.SERVER_INVALID_ACTION.ToString();
                     Response.Write(mystr);
                     return;
                 }
                
                 // The returned page reference is turned into a path under "JobData/", so a
                 // returned name x becomes "JobData/x".
                 jobpages = "JobData/" + jobpages;
                 mystr = "status=" + ls.ToString() + "&value=" + jobpages;
                 Response.Write(mystr);
             }
             else if (action == "sepview")
             {
                        uint jobid, pageid, sepid;
                        // Four log lines record ls before parsing, after parsing, after SepView,
                        // and just before the write. A parse failure or an exception therefore
                        // shows up as SERVER_INVALID_ACTION only in the fourth line.
                        rtnStrLog testStrLog = new rtnStrLog();
                        testStrLog.writeStrLog("sepview 1:" + ls.ToString() + "\r\n");
                        try
                        {
                            jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                            pageid = UInt32.Parse(Page.Request.QueryString["pageid"]);
                            sepid = UInt32.Parse(Page.Request.QueryString["sepid"]);
                            testStrLog.writeStrLog("sepview 2:" + ls.ToString() + " \r\n");
                            // SepView returns only a status, so no value part is sent.
                            ls = jmc.SepView(id, queueid, jobid, pageid, sepid);
                            testStrLog.writeStrLog("sepview 3:" + ls.ToString() + " \r\n");
                        }
                        catch
                        {
                            ls = cf.SERVER_INVALID_ACTION;
                        }
                        testStrLog.writeStrLog("sepview 4:" + ls.ToString() + " \r\n");
                        mystr = "status=" + ls.ToString();
                        Response.Write(mystr);
             }
             else if (action == "refreshpreview")
             {
                        string boardvalue;
                        uint jobid;
                        try
                        {
                             // Here, and in closepreview, screenpreview, replacepageview,
                             // getripparam and setripparam, jobid is parsed inside the same try as
                             // the server call. A bad jobid in these branches is reported as
                             // SERVER_INVALID_ACTION, not UNKNOWN.
                             jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                             ls = jmc.RefreshPreView(id, jobid, queueid, out boardvalue);
                             // The response is built inside the try, so a value part is sent only
                             // when RefreshPreView returned normally.
                             mystr = "status=" + ls.ToString() + "&value=" + boardvalue;
                        }
                        catch
                        {
                            ls = cf.SERVER_INVALID_ACTION;
                            mystr = "status=" + ls.ToString();
                        }
                       
                        Response.Write(mystr);
             }
             else if (action == "closepreview")
             {
                        uint jobid;
                        try
                        {
                             jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                             ls = jmc.ClosePreView(id, jobid, queueid);
                        }
                        catch
                        {
                            ls = cf.SERVER_INVALID_ACTION;
                          
                        }
                        mystr = "status=" + ls.ToString();
                        Response.Write(mystr);
             }
             else if (action == "screenpreview")
             {
                        string boardvalue;
                        uint jobid, pageid, sepid;
                        string rect;
                        try
                        {
                            jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                            pageid = UInt32.Parse(Page.Request.QueryString["pageid"]);
                            sepid = UInt32.Parse(Page.Request.QueryString["sepid"]);
                            // rect is passed as the raw query string; it may be null if absent.
                            rect = Page.Request.QueryString["rect"];
                            ls = jmc.ScreenPreView(id, jobid, queueid, pageid, sepid, rect, out boardvalue);
                        }
                        catch
                        {
                             ls = cf.SERVER_INVALID_ACTION;
                             mystr = "status=" + ls.ToString();
                             Response.Write(mystr);
                             return;
                         }
               
                        // Same "JobData/" prefix as the preview branch.
                        boardvalue = "JobData/" + boardvalue;
                        mystr = "status=" + ls.ToString() + "&value=" + boardvalue;
                        Response.Write(mystr);
              }
              else if(action=="replacepageview")
              {
                        uint originaljobid, originalpageid, replacedjobid, replacedpageid;
                        try
                        {
                            // queueid is parsed again from the same parameter and gets the value
                            // already checked above.
                            queueid = UInt32.Parse(Page.Request.QueryString["queueid"]);
                            originaljobid = UInt32.Parse(Page.Request.QueryString["originaljobid"]);
                            originalpageid = UInt32.Parse(Page.Request.QueryString["originalpageid"]);
                            replacedjobid = UInt32.Parse(Page.Request.QueryString["replacedjobid"]);
                            replacedpageid = UInt32.Parse(Page.Request.QueryString["replacedpageid"]);
                            ls = jmc.ReplacePage(id, queueid, originaljobid, originalpageid, replacedjobid, replacedpageid);
                        }
                        catch
                        {
                            ls = cf.SERVER_INVALID_ACTION;   
                        }

                        mystr = "status=" + ls.ToString();
                        Response.Write(mystr);
               }
               else if (action == "rerip")
               {
                        string value;
                        string jobids = Request.QueryString["value"];
                        try
                        {
                            ls = jmc.ReripJobs(id, jobids, queueid, out value);
                        }
                        catch
                        {
                            ls = cf.SERVER_INVALID_ACTION;
                            mystr = "status=" + ls.ToString();
                            Response.Write(mystr);
                            return;

                        }
                        mystr = "status=" + ls.ToString() + "&value=" + value;
                        Response.Write(mystr);
               }
               else if (action == "getripparam")
               {
                        uint jobid;
                        try
                        {
                            jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                            // action is reused as the out argument, so the text written after
                            // "&value=" is the parameter string GetRipParam returned.
                            // GetPrintParam below uses action the same way.
                            ls = jmc.GetRipParam(id, jobid, queueid, out action);
                        }
                        catch
                        {
                            mystr = "status=" + cf.SERVER_INVALID_ACTION.ToString();
                            Response.Write(mystr);
                            return;
                        }
                        mystr = "status=" + ls.ToString() + "&value=" + action;
                        Response.Write(mystr);
               }
               else if (action == "setripparam")
               {
                        uint jobid;
                        try
                        {
                            jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                            string value = Request.QueryString["value"];
                            ls = jmc.SetRipParam(id, jobid, queueid, value);
                        }
                        catch
                        {
                            ls = cf.SERVER_INVALID_ACTION;
                        }
                        mystr = "status=" + ls.ToString();
                        Response.Write(mystr);
               }
               else if (action == "getprintparam")
               {
                   uint jobid;
                   try
                   {
                       // Unlike getripparam, a bad jobid here is caught on its own and reported as
                       // UNKNOWN.
                       jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                   }
                   catch
                   {
                       mystr = "status=" + cf.UNKNOWN.ToString();
                       Response.Write(mystr);
                       return;
                   }
                    
                   
                    try
                    {
                        ls = jmc.GetPrintParam(id, jobid, queueid, out action);
                    }
                    catch
                    {
                        mystr = "status=" + cf.SERVER_INVALID_ACTION.ToString();
                        Response.Write(mystr);
                        return;
                    }
                    mystr = "status=" + ls.ToString() + "&value=" + action;
                    Response.Write(mystr);
               }
               else if (action == "setprintparam")
               {
                   uint jobid;
                   try
                   {
                       jobid = UInt32.Parse(Page.Request.QueryString["jobid"]);
                   }
                   catch
                   {
                       mystr = "status=" + cf.UNKNOWN.ToString();
                       Response.Write(mystr);
                       return;
                   }
                   // value is passed to SetPrintParam as received and may be null.
                   string value = Request.QueryString["value"];

                    try
                    {
                        ls = jmc.SetPrintParam(id, jobid, queueid, value);
                    }
                    catch
                    {
                        ls = cf.SERVER_INVALID_ACTION;
                    }
                    mystr = "status=" + ls.ToString();
                    Response.Write(mystr);
               }
	
    
        }

	}
}
