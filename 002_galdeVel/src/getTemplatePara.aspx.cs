/*
 * Serves template data from the server's template component, picked by the action query parameter:
 * screen list, font list, curve name list, or the data of one curve. Page_Load checks that the
 * server is running and that id is numeric. Each branch then calls one TemplateMClass method, maps
 * an exception to SERVER_INVALID_ACTION, and otherwise writes "status=...&value=..." and returns.
 * Only the curve name list is also written to the text log through rtnStrLog. An unrecognised or
 * missing action matches no branch and gives an empty response.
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
    public class getTemplatePara : System.Web.UI.Page
    {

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

            // id is parsed only as a check; type is used only by getcurvedata.
            uint id,ls,type;
            string mystr,value,action,templatename;
            Config cf = new Config();
            
            checkService serse = new checkService();
            if (serse.IsServerStart() != true)
            {
                string mystr2 = "status=" + cf.SERVER_NOT_START;
                Response.Write(mystr2);
                return;
            }
            try
            {
                id = UInt32.Parse(Page.Request.QueryString["id"]);
                       
             }
            catch
            {
                mystr = "status=" + cf.UNKNOWN;
                Response.Write(mystr);
                return ;
            }

            action = Page.Request.QueryString["action"];
            KCPSERVERLib.TemplateMClass templatemanage=new TemplateMClass();
            // Every branch replaces this before writing it.
            ls = cf.SERVER_VALID_ACTION;
            if (action == "getscreenlist")
            {
                try
                {
                    ls = templatemanage.GetScreenList(out value);
                }
                catch
                {

                    ls = cf.SERVER_INVALID_ACTION;
                    Response.Write("status=" + ls);
                    return;
                }

                mystr = "status=" + ls + "&value=" + value;
                Response.Write(mystr);
                return;

            }
            else if (action == "getfontlist")
            {
                try
                {
                    ls = templatemanage.GetFontList(out value);
                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                    Response.Write("status=" + ls);
                    return;
                }
                mystr = "status=" + ls + "&value=" + value;
                Response.Write(mystr);
                return;

            }
            else if (action == "getcurvenamelist")
            {
                try
                {
                    ls = templatemanage.GetCurvenameList(out value);

                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                    Response.Write("status=" + ls);
                    return;
                }
                mystr = "status=" + ls + "&value=" + value;
                // The logged text is a label line, then the full response, then a newline. It is
                // logged before the same response is written to the client.
                string curveNameDisplay = "getCurvenameList:\n" + mystr + "\n";
                rtnStrLog curveStrLog = new rtnStrLog();
                curveStrLog.writeStrLog(curveNameDisplay);

              
                Response.Write(mystr);
                return;

            }
            else if (action == "getcurvedata")
            {
                // name is passed to GetCurveData as received, so it may be null.
                templatename = Page.Request.QueryString["name"];
                try
                {
                    // A missing or non-numeric type gives UNKNOWN, which differs from the
                    // SERVER_INVALID_ACTION written when the server call itself throws.
                    type = UInt32.Parse(Page.Request.QueryString["type"]);
                }
                catch
                {
                    ls = cf.UNKNOWN;
                    Response.Write("status=" + ls);
                    return;
                }
                try
                {
                    ls = templatemanage.GetCurveData(templatename, type, out value);
                }
                catch
                {
                    ls = cf.SERVER_INVALID_ACTION;
                    Response.Write("status=" + ls);
                    return;
                }
                mystr = "status=" + ls + "&value=" + value;
                Response.Write(mystr);
                return;
            }


		}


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
	}
}
