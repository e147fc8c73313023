/*
 * Runs a printer query or command, named by the action query parameter, through KCPSERVERLib's
 * PrinterMClass and replies "status=<code>". The three read actions also append "&value=<text>".
 * The server must be running and id must parse as an unsigned integer before any action runs. Four
 * command actions map to fixed SendDeviceCommand codes. Any PrinterMClass exception becomes
 * SERVER_INVALID_ACTION, and an unrecognised action writes nothing.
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
    public partial class printerManager : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            uint status;
            uint id;
            String _temp;
            string cmd, val;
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
                // Only this parse can fail here; a missing, negative or non-numeric id replies
                // with the Config UNKNOWN code.
                id = UInt32.Parse(Page.Request.QueryString["id"]);
                cmd = Page.Request.QueryString["action"];

            }
            catch
            {
                _temp = "status=" + cfg.UNKNOWN;
                Response.Write(_temp);
                return;
            }

            //設定操作的 device opcode
            KCPSERVERLib.PrinterMClass _obj = new PrinterMClass();
            status = cfg.SERVER_VALID_ACTION;
            try
            {

                // Each branch writes its own reply and returns. Matching is exact and
                // case-sensitive, so an action with any other spelling falls through.
                if (cmd == "devicestatus")
                {
                    // The read actions devicestatus, deviceinfo and paperprofile get text through
                    // an out parameter and append it after "&value=".
                    status = _obj.GetDeviceStatus(out val);
                    _temp = "status=" + status + "&value=" + val;
                    Response.Write(_temp);
                    return;
                }
                else if (cmd == "deviceinfo")
                {
                    status = _obj.GetDeviceInfo(out val);
                    _temp = "status=" + status + "&value=" + val;
                    Response.Write(_temp);
                    return;


                }
                else if (cmd == "paperprofile")
                {

                    status = _obj.GetPaperProfile(out val);
                    _temp = "status=" + status + "&value=" + val;
                    Response.Write(_temp);
                    return;


                }
                else if (cmd == "resetprinter")
                {
                    int m = 1; //DeviceAdministration =1,
                    // The command actions send only an integer code, with no payload, and reply
                    // with the status alone.
                    status = _obj.SendDeviceCommand(m);
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }
                else if (cmd == "testpage")
                {
                    int m = 2; //TransmitTestPage=2, 
                    status = _obj.SendDeviceCommand(m);
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }
                else if (cmd == "testfont")
                {
                    int m = 3; //TransmitTestFontPage=3, 
                    status = _obj.SendDeviceCommand(m);
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }

                else if (cmd == "setenginecalibration")
                {
                    int m = 4; //SetEngineCalibration=4, 
                    status = _obj.SendDeviceCommand(m);
                    _temp = "status=" + status;
                    Response.Write(_temp);
                    return;
                }

            }
            catch
            {
                // One catch covers every PrinterMClass call above, so every failure gets the same
                // reply, without a value part.
                status = cfg.SERVER_INVALID_ACTION;
                _temp = "status=" + status;
                Response.Write(_temp);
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
