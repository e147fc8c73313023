/*
 * Answers a PPD update query for a client id and PPD type by calling the server's log component.
 * The reply is written as text of the form "status=...&value=...&ppdfilename=...". Page_Load
 * checks three things in order: the server is running, id parses as an unsigned integer, and
 * ppdtype parses as a signed integer. Each failed check writes a single status code and stops.
 * GetPPDUpdate runs only after both parameters parse, and an exception from it is reported as
 * SERVER_INVALID_ACTION.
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
public class PPDManager : System.Web.UI.Page
{

    /// <summary>
    /// Typed view of the request's profile; the cast throws if Context.Profile is not a
    /// DefaultProfile.
    /// </summary>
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
        checkService serse = new checkService();
        if (serse.IsServerStart() != true)
        {
            string mystr2 = "status=" + cf.SERVER_NOT_START;
            Response.Write(mystr2);
            return;
        }

        uint id;
        try
        {
            // UInt32.Parse throws on a missing, non-numeric, negative or too-large id, so all of
            // these end with status=UNKNOWN; for example id=-1 raises an overflow.
            id = UInt32.Parse(Page.Request.QueryString["id"]);
        }
        catch
        {
            string mystr2 = "status=" + cf.UNKNOWN;
            Response.Write(mystr2);
            return;
        }

        uint ls;
        string mystr;
        int ppdtype;
        try
        {
            // ppdtype is a signed integer, so ppdtype=-1 is accepted here and passed on unchanged.
            ppdtype = Int32.Parse(Page.Request.QueryString["ppdtype"]);
        }
        catch
        {
            string mystr2 = "status=" + cf.UNKNOWN;
            Response.Write(mystr2);
            return;
        }


        string PPDData;
        string PPDFileName;
        KCPSERVERLib.ServerLogMClass getppd = new KCPSERVERLib.ServerLogMClass();
        // Both the success path and the catch path below replace this initial value.
        ls = cf.SERVER_VALID_ACTION;

        try
        {
            ls = getppd.GetPPDUpdate(id, ppdtype, out PPDData,out PPDFileName);
            // The status from the server is sent whatever its value, together with whatever the
            // two out strings hold.
            mystr = "status=" + ls + "&value=" + PPDData + "&ppdfilename=" + PPDFileName;
            Response.Write(mystr);
        }
        catch
        {
            ls = cf.SERVER_INVALID_ACTION;
            Response.Write("status=" + ls);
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
