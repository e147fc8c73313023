/*
 * Uploads a document from a web form and submits it as a print job through the KCPSERVERLib job
 * and template classes. The first, non-postback load checks that the server is running and fills
 * the template and hold/wait lists. Later postbacks skip that setup. Clicking submit checks the
 * server again and validates the form, then _SubmitJob resolves the chosen template, saves the
 * upload under the server's data directory and submits it. If the server is down or the template
 * list can't be read, the form is hidden and a message is written. Other failures show a red
 * status label.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using KCPSERVERLib;
using System.Drawing;
using galdeVel;
public partial class WebPrint : System.Web.UI.Page
{
    static readonly bool _DEBUG = false;
    static readonly int MAX_CONTENT_LENGTH = 202400;
    static readonly string MSG_SERVER_NOT_RUNNING = " <br/><hr/><br/><h4>Server is not running.</h4>";
    static readonly string MSG_FAILED_GETTEMPLATE = " <br/><hr/><br/><h4>Failed to Get Template.</h4>";

    protected void Page_Load(object sender, EventArgs e)
    {

        Title  = "Web Print (Demo)";
       
        
        // Postbacks return before the lists are cleared and rebuilt, so the items and the user's
        // posted selection are kept.
        if (IsPostBack)
        {
            // do not do any thing on postback event
            return;
        }

        // first time to load the page

        checkService chk_srv = new checkService();
        if (!chk_srv.IsServerStart())
        {
            _ErrorHandle(MSG_SERVER_NOT_RUNNING);
            return;
        }

        _InitFormComponent();
    }

    /// <summary>
    /// Hides form1 so that only msg, written straight into the response, reaches the user; every
    /// caller returns right after this.
    /// </summary>
    private void _ErrorHandle(string msg)
    {
        
        form1.Visible = false;
        Response.Write(msg);
    }

    protected void Button_SubmitJob_Click(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            return;
        }
        checkService chk_srv = new checkService();
        // The server state is checked on every submit, not only when the page was first served.
        if (!chk_srv.IsServerStart())
        {
            _ErrorHandle(MSG_SERVER_NOT_RUNNING);
            return;
        }


        // Returns before the status label is touched, so a missing selection produces no message.
        if (DropDownList_HoldWait.SelectedValue == null  || DropDownList_Template.SelectedItem == null)
        {            
            return;
        }

        // 讀取剛才送出欲印出的文件
        Label_Status.Visible = true;
        Label_Status.Font.Italic = true;
        // No file was chosen, so no job is attempted and a red hint is shown instead.
        if (!FileUpload1.HasFile)
        {
            Label_Status.Text = "Browse & Select a file to print first..";
            Label_Status.ForeColor = Color.Red;
            return;
        }

        if (!_SubmitJob())
        {
            Label_Status.Text = "Failed to submit job to server.";
            Label_Status.ForeColor = Color.Red;
            return;
        }
        Label_Status.Text = "Succeed to submit job to server.";
        Label_Status.ForeColor = Color.Green;
    }

    /// <summary>
    /// Returns true only when both GetTemplate and SubmitJob report cfg.SERVER_VALID_ACTION. An
    /// exception from the data directory lookup, the template lookup, the save or the submit
    /// returns false with no detail.
    /// </summary>
    private bool _SubmitJob()
    {
        JobMClass jmc = new JobMClass();
        TemplateMClass tmc = new TemplateMClass();
        Config cfg = new Config();
        uint status;
        String w_datadir;
        try
        {
            jmc.GetDataDir(out w_datadir);
            
        }
        catch
        {
          
            return false;
        }


        uint srcUserid = 100; //data type defined in "KCPSERVERLib"
        int mediatype = 0;
        int holdwait = 1; //hold
        int overridetemplate = 0;
        int multiple_up = 0;
        int nup = 0;
        if (CheckBox_DirectMode.Checked)
        {
            mediatype = 1;
        }
        if (CheckBox_OverrideTemplate.Checked)
        {
            overridetemplate = 1;
        }

        // The value is "1" for Hold or "0" for Wait, as added in _InitFormComponent, and it
        // replaces the default set above; this parse is not inside a try.
        holdwait = Int32.Parse(DropDownList_HoldWait.SelectedValue);

        //srcuyser id + a unique id + origin file mane
        string filename = FileUpload1.FileName;

        // Example: "report.pdf" becomes "100" + the 32 hex digits of a new GUID + "report.pdf", so
        // uploads with the same name get distinct paths.
        string uploadfilename = srcUserid + Guid.NewGuid().ToString("N") + filename;

        string savepath = w_datadir + "\\Upload\\" + uploadfilename;

        String selected_template = "";
        try
        {
            // The template is resolved before the file is saved, so a failed lookup writes nothing
            // to the Upload folder.
            status = tmc.GetTemplate(DropDownList_Template.SelectedValue, out selected_template);
            if (status != cfg.SERVER_VALID_ACTION)
            {
                return false;
            }
        }
        catch
        { 
            return false;
        }

        try
        {
            FileUpload1.SaveAs(savepath);
        }
        catch
        {
            
            return false;
        }

        try
        {
            // Passes the resolved template, the full saved path and the original file name; the 2
            // and the zero multiple_up and nup values are fixed here.
            status = jmc.SubmitJob(selected_template, savepath, filename, 2, multiple_up, nup, mediatype, holdwait, overridetemplate);
        }
        catch
        {
            
            return false;
        }
        if (status == cfg.SERVER_VALID_ACTION)
        {
            return true;
        }
        return false; 
    }

    private void _InitFormComponent()
    {

        TemplateMClass tmc = new TemplateMClass();
        String tmpstr1 = String.Empty;
        try
        {
            tmc.GetTemplateList(out tmpstr1);
        }
        catch
        {
            _ErrorHandle(MSG_FAILED_GETTEMPLATE);
            return;

        }
        DropDownList_HoldWait.Items.Clear();

        DropDownList_Template.Items.Clear();
        // The list text is split on '\n'. Only lines beginning "Name=" become items, and both text
        // and value are the rest of the line; for example, "Name=A4" gives item "A4". Other lines
        // are skipped.
        String[] sArray = tmpstr1.Split('\n');

        foreach (string myString in sArray)
        {
            if (myString.StartsWith("Name="))
            {
                String displayvalue = myString.Substring(5);
                ListItem li1  = new ListItem(displayvalue,displayvalue);
                DropDownList_Template.Items.Add(li1); 
            }
        }

        ListItem li;        
        
        li = new ListItem("Hold", "1");
        DropDownList_HoldWait.Items.Add(li);
        li = new ListItem("Wait", "0");
        DropDownList_HoldWait.Items.Add(li);
       
    }
}
