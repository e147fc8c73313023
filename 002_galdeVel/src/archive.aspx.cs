/*
 * Handles one query-string request against the archive component and replies in plain text, either
 * status=N or status=N&value=X. Page_Load first checks that the server is started. It then parses
 * id and action, creates an ArchiveMClass and dispatches on action to a list, import, export,
 * progress or delete call, passing id (and queueid for export lists) through. Exceptions from
 * parsing or from the component call become a Config status code and do not propagate.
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
    public partial class archiveManager : System.Web.UI.Page
    {
        /// <summary>
        /// Each handled action writes exactly one line, and the if/else chain has no final else, so
        /// a missing or unrecognized action leaves the response body empty.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            uint nID;
            uint nResult;
            String szResult;
            String szExtra;
            String action;
            uint nProgress;
            Config config = new Config();
            checkService checker = new checkService();
            // This check comes before any parsing, so a stopped server answers
            // status=SERVER_NOT_START whatever the query string holds.
            if (!checker.IsServerStart())
            {
                szResult = "status=" + config.SERVER_NOT_START;
                Response.Write(szResult);
                return;
            }
            try
            {
                // UInt32.Parse throws when id is absent (null), not numeric, or outside
                // 0..4294967295 (for example id=-1 or id=abc), and the catch turns all of these
                // into status=UNKNOWN; reading action only yields null when it is absent.
                nID = UInt32.Parse(Page.Request.QueryString["id"]);
                action = Page.Request.QueryString["action"];
            }
            catch
            {
                szResult = "status=" + config.UNKNOWN;
                Response.Write(szResult);
                return;
            }


            ArchiveMClass archiveManager = new ArchiveMClass();
            nResult = config.SERVER_VALID_ACTION;
            try
            {
                if (action == "getjobpath")
                {
                    // The out string is appended as is after &value=, with no URL encoding, so any
                    // & or = it contains reaches the client unchanged.
                    nResult = archiveManager.GetArchiveDir(nID, out szExtra);
                    szResult = "status=" + nResult + "&value=" + szExtra;
                    Response.Write(szResult);
                }
                else if (action == "getimportjoblist")
                {
                    nResult = archiveManager.GetImportList(nID, out szExtra);
                    szResult = "status=" + nResult + "&value=" + szExtra;
                    Response.Write(szResult);
                }
                else if (action == "import")
                {
                    // value is handed on exactly as read from the query string and is null when
                    // the parameter is absent.
                    szExtra = Page.Request.QueryString["value"];
                    nResult = archiveManager.ImportJobs(nID, szExtra);
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                }
                else if (action == "abortimport")
                {
                    nResult = archiveManager.AbortImport(nID);
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                }
                else if (action == "getimportprogress")
                {
                    // Progress comes back as a uint out value; for example, a return of 0 with
                    // progress 42 gives the reply status=0&value=42.
                    nResult = archiveManager.GetImportProgress(nID, out nProgress);
                    szResult = "status=" + nResult + "&value=" + nProgress;
                    Response.Write(szResult);
                }

                else if (action == "getexportjoblist")
                {
                    UInt32 nQueueID;
                    // queueid is parsed inside the outer try, so a missing or malformed queueid
                    // ends in status=SERVER_INVALID_ACTION from the catch below, not the UNKNOWN
                    // used for a bad id.
                    nQueueID = UInt32.Parse(Page.Request.QueryString["queueid"]);
                    nResult = archiveManager.GetExportList(nID, nQueueID, out szExtra);
                    szResult = "status=" + nResult + "&value=" + szExtra;
                    Response.Write(szResult);
                }
                else if (action == "export")
                {
                    szExtra = Page.Request.QueryString["value"];
                    nResult = archiveManager.ExportJobs(nID, szExtra);
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                }
                else if (action == "abortexport")
                {
                    nResult = archiveManager.AbortExport(nID);
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                }
                else if (action == "getexportprogress")
                {
                    nResult = archiveManager.GetExportProgress(nID, out nProgress);
                    szResult = "status=" + nResult + "&value=" + nProgress;
                    Response.Write(szResult);
                }

                else if (action == "deleteall")
                {
                    // deleteall forwards only the id, while delete below also forwards the value
                    // string.
                    nResult = archiveManager.DeleteAllArchiveJobs(nID);
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                }
                else if (action == "delete")
                {
                    szExtra = Page.Request.QueryString["value"];
                    nResult = archiveManager.DeleteArchiveJobs(nID, szExtra);
                    szResult = "status=" + nResult;
                    Response.Write(szResult);
                }
            }
            catch
            {
                // Response.Write follows each component call, so when a call throws nothing has
                // been written yet and this status line is the whole reply.
                nResult = config.SERVER_INVALID_ACTION;
                Response.Write("status=" + nResult);
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit so any designer wiring is in place before
        /// the Init event reaches its handlers.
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
