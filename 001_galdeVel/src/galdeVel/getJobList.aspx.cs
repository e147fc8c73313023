/*
 * Answers a query-string request with the job list for an id and queueid, as
 * "status=<code>&value=<list>". It first checks that the server is running and that both
 * parameters parse as unsigned integers; otherwise it replies with a status code only. A reply
 * built from a successful GetJobList call is also logged through rtnStrLog.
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
    public partial class getJobList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            uint status, id, queueid;
            String value;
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
                // A missing, negative or non-numeric id makes UInt32.Parse throw and yields the
                // Config UNKNOWN code; queueid below is handled the same way.
                id = UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {

                _temp = "status=" + cfg.UNKNOWN;
                Response.Write(_temp);
                return;
            }

            String cmd = Page.Request.QueryString["action"];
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


            //start to get joblist
            KCPSERVERLib.JobMClass obj = new JobMClass();
            status = cfg.SERVER_VALID_ACTION;

            try
            {
                status = obj.GetJobList(id, queueid, out value);
            }
            catch
            {

                // An exception from GetJobList is reported as SERVER_INVALID_ACTION, with no value
                // part.
                status = cfg.SERVER_INVALID_ACTION;
                Response.Write("status=" + status);
                return;
            }

            _temp = "status=" + status + "&value=" + value;

            // The reply is logged under a "getJobList:" header before it is written, so the log
            // matches what the client receives.
            string t = "getJobList:\n" + _temp + "\n";
            rtnStrLog d = new rtnStrLog();
            d.writeStrLog(t);

            Response.Write(_temp);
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
