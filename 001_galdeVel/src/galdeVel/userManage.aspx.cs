/*
 * Adds, edits or deletes a login account through KCPSERVERLib's LoginClass, chosen by the action
 * query parameter, and replies "status=<code>". Each request first passes three checks in order:
 * the server is running, groupid parses as an unsigned integer (otherwise PARA_ERROR), and id
 * parses (otherwise UNKNOWN). Names come from the query string, while passwords come from the
 * posted form. LoginClass exceptions become SERVER_INVALID_ACTION, and an unrecognised action
 * writes nothing.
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
    public partial class userManage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            uint status;
            string action;

            uint groupid;
            uint _newgroupid;

            Config cfg = new Config();
            checkService chk_srv = new checkService();
            if (!chk_srv.IsServerStart())
            {
                 
                String _temp1 = "status=" + cfg.SERVER_NOT_START;
                Response.Write(_temp1);
                return;
            }


            //LOGIN MANAGER COM STUB
            LoginClass _lc = new LoginClass();
            action= Request.QueryString["action"];
            string _username = Request.QueryString["username"];
           
            String _temp;
            try
            {
                // groupid is checked before id and before the action is known, so it is required
                // even for deleteuser, and a request missing both gets PARA_ERROR rather than
                // UNKNOWN.
                groupid = UInt32.Parse(Request.QueryString["groupid"]);
            }
            catch
            {
                
                _temp = "status=" + cfg.PARA_ERROR;
                Response.Write(_temp);
                return;
            }
            try
            {
                // The parsed id is not stored; this step only rejects a missing, negative or
                // non-numeric id with UNKNOWN.
                UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                Response.Write("status=" + cfg.UNKNOWN);
                return;
            }
            //------------------add user
            if (action == "adduser")
            {
                // The password is taken from the posted form body rather than the query string,
                // and an absent field is turned into an empty string before AddUser.
                string _password = Request.Form["password"];
                
                if (_password == null)
                {
                    _password = "";
                }
               
                
                try
                {
                    status = _lc.AddUser(_username, _password, groupid);
                }
                catch
                {
                    status = cfg.SERVER_INVALID_ACTION;
                    Response.Write("status=" + status);
                    return;
                }
                _temp = "status=" + status;
                Response.Write(_temp);
            }
            //------------------------edit user
            else if (action == "edit_user")
            {
                // newname is passed on as read from the query string; the new password gets the
                // same empty-string default as in adduser.
                string _newname = Request.QueryString["newname"];
                string _newpassword = Request.Form["newpassword"];
                if (_newpassword == null)
                {
                    _newpassword = "";
                }
               
                try
                {
                    // newgroup is required for edit_user, and a value that fails to parse is
                    // reported as PARA_ERROR, like groupid.
                    _newgroupid = UInt32.Parse(Request.QueryString["newgroup"]);
                }
                catch
                {
                    _temp = "status=" + cfg.PARA_ERROR;
                    Response.Write(_temp);
                    return;
                }
                try
                {
                    status = _lc.ModifyUser(_username, _newname, _newpassword, _newgroupid);
                }
                catch
                {
                    status = cfg.SERVER_INVALID_ACTION;
                    Response.Write("status=" + status);
                    return;
                }
                _temp = "status=" + status;
                Response.Write(_temp);
            }
            //--------------------------------delete user
            else if (action == "deleteuser")
            {
                try
                {
                    // Deletion passes only the username; the groupid and id checks above still had
                    // to pass first.
                    status = _lc.DelUser(_username);
                }
                catch
                {
                    status = cfg.SERVER_INVALID_ACTION;
                    Response.Write("status=" + status);
                    return;
                }
                _temp = "status=" + status;
                Response.Write(_temp);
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
