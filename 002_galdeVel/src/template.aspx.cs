/*
 * Serves get, add, edit and delete requests for templates through a TemplateMClass and replies
 * with status=N, plus &value= when a template is fetched. Page_Load checks that the server is
 * running, reads action and tplname, and requires a numeric id. It then calls the one component
 * method that matches action; an exception from that call becomes status=SERVER_INVALID_ACTION.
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
    public partial class templateManager : System.Web.UI.Page
    {
        /// <summary>
        /// A missing or unrecognized action matches no branch, so nothing is written.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            uint nResult;
            String szResult;
            String szValue;
            String szTplName;
            Config config = new Config();
            checkService checker = new checkService();
            if (!checker.IsServerStart())
            {
                szResult = "status=" + config.SERVER_NOT_START;
                Response.Write(szResult);
                return;
            }
            // The component is created before id is validated, so even a request with a bad id
            // constructs one.
            TemplateMClass templateManager = new TemplateMClass();
            String action = Request.QueryString["action"];
            szTplName = Request.QueryString["tplname"];
            try
            {
                // The parsed value is thrown away. The parse only ensures that a missing or
                // non-numeric id ends the request with status=UNKNOWN; the id itself is never
                // passed to a template call.
                UInt32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                Response.Write("status=" + config.UNKNOWN);
                return;
            }

            nResult = config.SERVER_VALID_ACTION;

            if (action == "gettpl")
            {
                try
                {
                    // The reply is written after the try, so status and value go out together only
                    // when GetTemplate returned; after an exception only the status line is sent.
                    nResult = templateManager.GetTemplate(szTplName, out szValue);
                }
                catch
                {
                    nResult = config.SERVER_INVALID_ACTION;
                    Response.Write("status=" + nResult);
                    return;
                }
                szResult = "status=" + nResult + "&value=" + szValue;
                Response.Write(szResult);
                return;
            }
            else if (action == "addtpl")
            {
                szValue = Request.QueryString["value"];
                try
                {
                    // addtpl uses only value, edittpl uses both tplname and value, and deletetpl
                    // uses only tplname.
                    nResult = templateManager.AddTemplate(szValue);
                }
                catch
                {
                    nResult = config.SERVER_INVALID_ACTION;
                    Response.Write("status=" + nResult);
                    return;
                }
                szResult = "status=" + nResult;
                Response.Write(szResult);
                return;
            }
            else if (action == "edittpl")
            {
                szValue = Request.QueryString["value"];
                try
                {
                    nResult = templateManager.ModifyTemplate(szTplName, szValue);
                }
                catch
                {
                    nResult = config.SERVER_INVALID_ACTION;
                    Response.Write("status=" + nResult);
                    return;
                }
                szResult = "status=" + nResult;
                Response.Write(szResult);
                return;
            }
            else if (action == "deletetpl")
            {
                try
                {
                    // tplname is null when the parameter is absent and is passed on unchanged.
                    nResult = templateManager.RemoveTemplate(szTplName);
                }
                catch
                {
                    nResult = config.SERVER_INVALID_ACTION;
                    Response.Write("status=" + nResult);
                    return;
                }
                szResult = "status=" + nResult;
                Response.Write(szResult);
                return;
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit so designer setup precedes the Init event.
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
