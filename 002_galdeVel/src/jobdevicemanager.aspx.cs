/*
 * Handles open, close and abort requests for a job device chosen by id and queueid, and replies
 * with a single status=N line. Page_Load checks that the server is running, then parses id and
 * queueid up front (and jobid for abort); any parse failure ends the request with status=UNKNOWN.
 * queueid 0 routes to the Rip methods of a JobMClass and queueid 1 to the Print methods. Each
 * component call sits in its own try, so an exception becomes status=SERVER_INVALID_ACTION.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using KCPSERVERLib;

namespace galdeVel
{
    public partial class jobDeviceManager : System.Web.UI.Page
    {
        /// <summary>
        /// Every handled case writes one line and returns; an unknown action, or a queueid other
        /// than 0 or 1, falls through all branches and the response body stays empty.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            uint nID;
            uint nResult;
            String action;
            uint nQueueID;
            String szResult;
            Config config = new Config();
            checkService checker = new checkService();
            // The server check runs first, so a stopped server answers status=SERVER_NOT_START
            // even when the parameters are invalid.
            if (!checker.IsServerStart())
            {
                szResult = "status=" + config.SERVER_NOT_START;
                Response.Write(szResult);
                return;
            }
            try
            {
                // A missing, non-numeric, negative or over-4294967295 id makes Parse throw, and
                // the request ends with status=UNKNOWN.
                nID = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                szResult = "status=" + config.UNKNOWN;
                Response.Write(szResult);
                return;
            }
            // action is read outside a try because QueryString returns null for an absent key
            // instead of throwing.
            action = Page.Request.QueryString["action"];
            try
            {
                // queueid is required for every action, yet only 0 and 1 lead anywhere; for
                // example, queueid=2 parses fine and then matches no branch.
                nQueueID = UInt32.Parse(Page.Request.QueryString["queueid"]);
            }
            catch
            {
                szResult = "status=" + config.UNKNOWN;
                Response.Write(szResult);
                return;
            }

            JobMClass jobDeviceManager = new JobMClass();
            nResult = config.SERVER_VALID_ACTION;

            if (action == "open")
            {
                // queueid both picks the method and is passed as an argument, so OpenRipDevice
                // always receives 0 here.
                if (nQueueID == 0)
                {
                    try
                    {
                        nResult = jobDeviceManager.OpenRipDevice(nID, nQueueID);
                    }
                    catch
                    {
                        nResult = config.SERVER_INVALID_ACTION;
                    }
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                    return;
                }
                else if (nQueueID == 1)
                {
                    try
                    {
                        // In the same way, OpenPrintDevice always receives 1 as its queue
                        // argument.
                        nResult = jobDeviceManager.OpenPrintDevice(nID, nQueueID);
                    }
                    catch
                    {
                        nResult = config.SERVER_INVALID_ACTION;
                    }
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                    return;
                }
            }
            else if (action == "close")
            {
                if (nQueueID == 0)
                {
                    try
                    {
                        // close mirrors open: queue 0 goes to CloseRipDevice and queue 1 to
                        // ClosePrintDevice, with the same error mapping.
                        nResult = jobDeviceManager.CloseRipDevice(nID, nQueueID);
                    }
                    catch
                    {
                        nResult = config.SERVER_INVALID_ACTION;
                    }
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                    return;
                }
                else if (nQueueID == 1)
                {
                    try
                    {
                        nResult = jobDeviceManager.ClosePrintDevice(nID, nQueueID);
                    }
                    catch
                    {
                        nResult = config.SERVER_INVALID_ACTION;
                    }
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                    return;
                }
            }
            else if (action == "abort")
            {
                UInt32 nJobID;
                try
                {
                    // jobid is parsed only for abort and only after id and queueid have succeeded,
                    // so a bad jobid is also reported as status=UNKNOWN before any component call.
                    nJobID = UInt32.Parse(Page.Request.QueryString["jobid"]);
                }
                catch
                {
                    szResult = "status=" + config.UNKNOWN;
                    Response.Write(szResult);
                    return;
                }
                if (nQueueID == 0)
                {
                    try
                    {
                        // Both abort calls take the job id as their third argument, after the
                        // device id and the queue id.
                        nResult = jobDeviceManager.AboutRippingJob(nID, nQueueID, nJobID);
                    }
                    catch
                    {
                        nResult = config.SERVER_INVALID_ACTION;
                    }
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                    return;
                }
                else if (nQueueID == 1)
                {
                    try
                    {
                        nResult = jobDeviceManager.AboutPrintDevice(nID, nQueueID, nJobID);
                    }
                    catch
                    {
                        nResult = config.SERVER_INVALID_ACTION;
                    }
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                    return;
                }
            }
        }



        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit so designer setup is done before the Init
        /// event is raised.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
        }



        #endregion
    }
}
