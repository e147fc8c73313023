/*
 * Receives uploaded job files in blocks and passes them to the job manager, or submits files
 * already present on the server. Page_Load checks the server, reads the data directory, parses id
 * and builds the target path DataDir\Upload\<id><filename>. The save action appends the request
 * body to that file and submits it on the last block, cancle deletes the partial file, and
 * savelocal passes a file list to SubmitLocalJobs. save and cancle first require IsInUploadDir to
 * place the resolved path under the upload folder, and every branch replies with status=<code>
 * only.
 */
namespace galdeVel {
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    public class submitJob : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            uint rtnCode;

            rtnCode = 0;

            System.IO.Stream inStream;
            
            System.IO.Stream outStream = null;
            
            uint nid;
            
            string action;
            
            string filename;
            
            string Instream = "";

            string Outstream = "";
            
            string hotfolder;

            string DataDir = string.Empty;
            
            Config info = new Config();
            
            checkService check = new checkService();

            if(!check.IsServerStart())
            {
                Response.Write("status=" + info.SERVER_NOT_START);
                return;
            }
            
            
            KCPSERVERLib.JobMClass jobManager = new KCPSERVERLib.JobMClass();
            
            rtnCode = info.SERVER_VALID_ACTION;

            rtnStrLog val = new rtnStrLog();            
            
            try
            {
                // The data directory is needed to build every path, so a failure here ends the
                // request before the id is checked.
                jobManager.GetDataDir(out DataDir);
            }
            catch
            {
                rtnCode = info.SERVER_INVALID_ACTION;
                Response.Write("status=" + rtnCode);
                return;
            }
            
            action = Request.QueryString["action"];
            
            try
            {
                nid = UInt32.Parse(Request.QueryString["id"]);
            }
            catch
            {
                rtnCode = info.UNKNOWN;
                Response.Write("status=" + rtnCode);
                return;
            }


            filename = Request.QueryString["filename"];
            
            // The id is put in front of the file name; for example, id=12 and filename=a.pdf give
            // DataDir\Upload\12a.pdf.
            Instream = Convert.ToString(nid); 
            
            Instream += filename;

            string uploadDir = DataDir + "\\Upload\\";

            Outstream = uploadDir + Instream;
            
            if(action == "save")
            {
                // Rejects a file name whose resolved path leaves the upload folder, e.g. one
                // containing ..\, before any file is touched.
                if (!IsInUploadDir(uploadDir, Outstream))
                {
                    Response.Write("status=" + info.SERVER_INVALID_ACTION);
                    return;
                }

                int length;
                
                int blocktype;
                
                int ErrorOption;
                
                int FinishOption;
                
                int DirectMode;
                
                
                int HoldMode;

                int overridetplset;
                
                

                try
                {


                    // All seven numbers must parse before the file is touched. A missing or bad
                    // one goes to the outer catch and gives SERVER_INVALID_ACTION.
                    length = int.Parse(Request.QueryString["length"]);


                    blocktype = int.Parse(Request.QueryString["blocktype"]);
                    
                    ErrorOption = int.Parse(Request.QueryString["erroroption"]);

                    FinishOption = int.Parse(Request.QueryString["finishoption"]);

                    DirectMode = int.Parse(Request.QueryString["directmode"]);

                    HoldMode = int.Parse(Request.QueryString["holdmode"]);

                    overridetplset = int.Parse(Request.QueryString["OverrideTPLSet"]);
                    
                    // Block types 0 and 3 start a new file by deleting any earlier one, and any
                    // other type appends. Type 3 both starts the file and submits it in a single
                    // request.
                    if (blocktype == 0 || blocktype == 3)
                    {
                        if (System.IO.File.Exists(Outstream))
                            System.IO.File.Delete(Outstream);
                    }
                       
                    
                    
                    
                    inStream = Request.InputStream;
                    
                    // Append creates the file when it is absent, so the first block needs no
                    // separate create.
                    outStream = new System.IO.FileStream(Outstream, System.IO.FileMode.Append);
                    
                    byte[] tmpArray = new byte[204800];

                    int nReadSize;

                    // Copies the body in 204800-byte chunks until Read returns 0.
                    while ((nReadSize = inStream.Read(tmpArray, 0, 204800)) > 0)
                    {
                        outStream.Write(tmpArray, 0, nReadSize);
                    }


                    outStream.Flush();
                    
                    inStream.Close();
                    
                    outStream.Close();
                    
                    // Types 2 and 3 mark the final block; only they trigger submission, with the
                    // hot folder taken from value.
                    if (blocktype == 2 || blocktype == 3)
                    {
                        hotfolder = Request.QueryString["value"];

                        val.writeStrLog("SubmitJob:the last block " + blocktype);
                       
                        
                        try
                        {

                            byte[] ContentType = new byte[2];

                            
                            System.IO.FileStream fe = new System.IO.FileStream(Outstream, System.IO.FileMode.Open);
                            
                            fe.Read(ContentType , 0, 2);
                            
                            int fileType;
                            
                            // Only the first two bytes decide fileType: 1 when both are 0x49 or
                            // both are 0x4d, and 2 otherwise.
                            if ((ContentType[0] == 0x49 && ContentType[1] == 0x49) || (ContentType[0] == 0x4d && ContentType[1] == 0x4d))
                            
                                fileType = 1;
                            
                            else
                            
                                fileType = 2;
                            
                            fe.Close();

                            // Receives the stored path and the client's original file name
                            // separately; its return code becomes the status.
                            rtnCode = jobManager.SubmitJob(hotfolder, Outstream, filename,fileType, ErrorOption, FinishOption, DirectMode, HoldMode, overridetplset);

                        }
                        catch
                        {
                            // The status reports failure, but the uploaded file stays on disk.
                            rtnCode = info.SERVER_INVALID_ACTION;

                        }
                    }
                }
                catch
                {
                    // Closes the output file when the exception came after it was opened; for
                    // parse errors outStream is still null.
                    rtnCode = info.SERVER_INVALID_ACTION;
                    if (outStream != null)
                        outStream.Close();

                }

                Response.Write("status=" + rtnCode);

                 
             }
            else if(action == "cancle")
            {
                if (!IsInUploadDir(uploadDir, Outstream))
                {
                    Response.Write("status=" + info.SERVER_INVALID_ACTION);
                    return;
                }

                try
                {
                    rtnCode = info.SERVER_VALID_ACTION;
                    // A missing file is not an error, so the status stays SERVER_VALID_ACTION.
                    if (System.IO.File.Exists(Outstream))
                    {
                        System.IO.File.Delete(Outstream);
                    }
                }
                catch
                {
                    rtnCode = info.SERVER_INVALID_ACTION;
                }
                

                Response.Write("status=" + rtnCode);
            }
            else if (action == "savelocal")
            {
                string filepath;

                int ErrorOption;

                int FinishOption;

                int DirectMode;


                int HoldMode;
                int overridetplset;
               

                try
                {

                    // Passed unchanged to SubmitLocalJobs; this branch does not run the upload
                    // folder check.
                    filepath = Request.QueryString["filenamelist"];


                    ErrorOption = int.Parse(Request.QueryString["erroroption"]);

                    FinishOption = int.Parse(Request.QueryString["finishoption"]);

                    DirectMode = int.Parse(Request.QueryString["directmode"]);

                    HoldMode = int.Parse(Request.QueryString["holdmode"]);

                    overridetplset = int.Parse(Request.QueryString["OverrideTPLSet"]);
                   

                    hotfolder = Request.QueryString["value"];
                    
                    
                    // The return code becomes the status; any parse or call exception gives
                    // SERVER_INVALID_ACTION instead.
                    rtnCode = jobManager.SubmitLocalJobs(hotfolder, filepath, ErrorOption, FinishOption, DirectMode, HoldMode, overridetplset);
                }
                catch
                {
                    rtnCode = info.SERVER_INVALID_ACTION;
                }

                Response.Write("status=" + rtnCode);
 
            }
        }

        /// <summary>
        /// GetFullPath collapses .. segments in both paths before they are compared. A separator is
        /// appended to the root so that a sibling such as Upload2 does not match Upload, and the
        /// comparison ignores case. For example, a path ending in Upload\..\x resolves outside the
        /// root and returns false, as does any exception from GetFullPath.
        /// </summary>
        private static bool IsInUploadDir(string uploadDir, string path)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(uploadDir);
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    root += System.IO.Path.DirectorySeparatorChar;
                return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        ///	</summary>
        private void InitializeComponent()
        {    
        }
        #endregion
    }
}
