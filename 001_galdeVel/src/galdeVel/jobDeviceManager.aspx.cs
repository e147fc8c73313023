/*
 * Opens, closes or aborts work on a device queue chosen by the query string, and replies
 * "status=<code>". After checking that the server runs and that id and queueid parse as unsigned
 * integers, the action picks the operation. A queueid of 0 calls the JobMClass rip methods and 1
 * calls the print methods. Abort also needs a jobid. An exception in a JobMClass call becomes
 * SERVER_INVALID_ACTION. An action other than open, close or abort, or a queueid other than 0 or
 * 1, falls through and writes nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using KCPSERVERLib;

namespace galdeVel
{
    public partial class jobDeviceManager : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            uint status, id, queueid, jobInstance;
            string cmd;
            String _temp;

            Config cfg = new Config();
            checkService chk_srv = new checkService();
            if (!chk_srv.IsServerStart())
            {
                _temp = "status=" + cfg.SERVER_NOT_START;
                Response.Write(_temp);
                return;
            }


            try
            {
                // Both id and queueid must parse as UInt32; a missing, negative or non-numeric
                // value replies with the Config UNKNOWN code before any device call.
                id = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                _temp = "status=" + cfg.UNKNOWN;
                Response.Write(_temp);
                return;
            }

            // The action is compared exactly and case-sensitively, so "Open" matches no branch and
            // gets an empty response.
            cmd = Page.Request.QueryString["action"];
            try
            {
                queueid = UInt32.Parse(Page.Request.QueryString["queueid"]);
            }
            catch
            {
                _temp = "status=" + cfg.UNKNOWN;
                Response.Write(_temp);
                return;
            }



            //start to open
            KCPSERVERLib.JobMClass obj = new JobMClass();
            status = cfg.SERVER_VALID_ACTION;

            // For open and close, queueid is passed on to the JobMClass method along with id, as
            // well as choosing which method runs.
            if (cmd == "open")
            {
                if (queueid == 0)
                {
                    try
                    {
                        status = obj.OpenRipDevice(id, queueid);
                    }
                    catch
                    {
                        status = cfg.SERVER_INVALID_ACTION;
                    }
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;

                }
                else if (queueid == 1)
                {
                    try
                    {
                        status = obj.OpenPrintDevice(id, queueid);
                    }
                    catch
                    {
                        status = cfg.SERVER_INVALID_ACTION;
                    }
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }
            }
            //close
            else if (cmd == "close")
            {
                if (queueid == 0)
                {
                    try
                    {
                        status = obj.CloseRipDevice(id, queueid);
                    }
                    catch
                    {
                        status = cfg.SERVER_INVALID_ACTION;
                    }
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }
                else if (queueid == 1)
                {
                    try
                    {
                        status = obj.ClosePrintDevice(id, queueid);
                    }
                    catch
                    {
                        status = cfg.SERVER_INVALID_ACTION;
                    }
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }
            }
            //abort
            else if (cmd == "abort")
            {
                try
                {
                    // jobid is read only for abort. It is parsed before queueid is tested, so an
                    // unparsable jobid replies UNKNOWN even when queueid is neither 0 nor 1.
                    jobInstance = UInt32.Parse(Page.Request.QueryString["jobid"]);
                }
                catch
                {
                    _temp = "status=" + cfg.UNKNOWN;
                    Response.Write(_temp);
                    return;
                }

                if (queueid == 0)
                {
                    try
                    {
                        // Both abort calls take id, queueid and the parsed job instance, and an
                        // exception is reported like the other branches.
                        status = obj.AboutRippingJob(id, queueid, jobInstance);
                    }
                    catch
                    {
                        status = cfg.SERVER_INVALID_ACTION;
                    }
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }
                else if (queueid == 1)
                {
                    try
                    {
                        status = obj.AboutPrintDevice(id, queueid, jobInstance);
                    }
                    catch
                    {
                        status = cfg.SERVER_INVALID_ACTION;
                    }
                    // This branch has no return, but nothing follows it in the method, so the
                    // result is the same as in the other branches.
                    _temp = "status=" + status;
                    Response.Write(_temp);
                }
            }//end-if abort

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
