/*
 * Returns a PPD update as a query-string-style reply. Page_Load first checks through checkService
 * that the print server is running. It then requires numeric id and ppdtype parameters and asks
 * ServerLogMClass.GetPPDUpdate for the content and file name, writing
 * "status=<code>&value=<content>&ppdfilename=<name>". Every failure path writes only a status code
 * taken from Config.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using KCPSERVERLib;
using KCServer;

namespace galdeVel
{
	public partial class PPDManager : System.Web.UI.Page
	{
        protected void Page_Load(object sender, EventArgs e)
        {
            Config c = new Config();
            checkService service = new checkService();
            // If the server is not running, nothing else is attempted and the client gets
            // SERVER_NOT_START.
            if (!service.IsServerStart())
            {
                string s = "status=" + c.SERVER_NOT_START;
                Response.Write(s);
                return;
            }
            uint ulID;
            uint ulRc;
            string strPPDFile;
            int i_type;
            // Both parameters are parsed in one try, so a missing or non-numeric id or ppdtype
            // gives the same UNKNOWN status (uint.Parse and int.Parse throw on null).
            try
            {
                ulID = uint.Parse(this.Page.Request.QueryString["id"]);
                i_type = int.Parse(this.Page.Request.QueryString["ppdtype"]);

            }
            catch
            {
                string s = "status=" + c.UNKNOWN;
                Response.Write(s);
                return;
            }
            ServerLogMClass slm = new ServerLogMClass();
            ulRc = c.SERVER_VALID_ACTION;


            try
            {
                string s_FileName;
                ulRc = slm.GetPPDUpdate(ulID, i_type, out strPPDFile, out s_FileName);
                string s = "status=" + ulRc + "&value=" + strPPDFile + "&ppdfilename=" + s_FileName;
                Response.Write(s);
            }
            catch
            {
                // A failing GetPPDUpdate is reported as SERVER_INVALID_ACTION, with no value or
                // file name.
                ulRc = c.SERVER_INVALID_ACTION;
                Response.Write("status=" + ulRc);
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
