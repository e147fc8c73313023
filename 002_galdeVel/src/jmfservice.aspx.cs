/*
 * Accepts a JMF XML message posted in the request body, submits the JDF job whose URL it names and
 * answers with a JMF Response document. Page_Load loads the body and finds the JMF element, a
 * Command with an ID, and QueueSubmissionParams with a URL. It then checks that the server is
 * started and the JMF unit enabled, calls JobMClass.SubmitJdfJob, replies through ErrorResponse
 * and copies the raw body to a file with SaveJmf. Both reply builders start from the s_JmfResponse
 * template. HandleJmf repeats the checks but replies in plain status text.
 */
namespace galdeVel {
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    public class submitJmf : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        /// <summary>
        /// Parsed again for every reply. TimeStamp and SenderID are always replaced. ReturnCode='1'
        /// and refID='LinkUnknown' stay as they are in DefaultErrorResponse replies, so those
        /// report failure with no command reference.
        /// </summary>
        private static string s_JmfResponse = @"<?xml version='1.0' encoding='UTF-8'?>
	                                                <JMF SenderID='xxx[xxx.xxx.xx.xx]'  TimeStamp='2007-11-13T11:37:38+09:00' 
		                                                Version='1.2'  xmlns='http://www.CIP4.org/JDFSchema_1_1'>  
		                                                <Response Class='Parameter' ID='Link00000001' 
			                                                ReturnCode='1'    Type='SubmitQueueEntry' refID='LinkUnknown'/>
	                                                </JMF>";
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            {
                // The prefix KVP is bound to this namespace below, so the XPath queries match only
                // elements in it. A message using another namespace fails at the JMF lookup.
                string s_Xmlns = "http://www.CIP4.org/JDFSchema_1_1";
                
            int nContentLength = (int)Request.InputStream.Length;
            // An empty body gets no response at all, not even an error document.
            if( nContentLength <= 0 )
            {
                return;
            }
                System.Xml.XmlDocument Request_Document;
                
                Request_Document = new System.Xml.XmlDocument();
                
                // With no resolver, external entities and DTD references in the posted XML are not
                // fetched while the document loads.
                Request_Document.XmlResolver = null;
                
                try
                {
                    Request_Document.Load(Request.InputStream);
                }
                catch(System.Xml.XmlException)
                {
                    this.DefaultErrorResponse(s_Xmlns);
                    return;
                }

                System.Xml.XmlNamespaceManager manager;
                
                manager =  new System.Xml.XmlNamespaceManager(Request_Document.NameTable);
                
                manager.AddNamespace("KVP", s_Xmlns);

                System.Xml.XmlNode xmlNode;
                
                // The // axis searches the whole document, so JMF need not be the root element;
                // the first match is used.
                xmlNode = Request_Document.SelectSingleNode("//KVP:JMF", manager);
                
                if(xmlNode == null)
                {
                    this.DefaultErrorResponse(s_Xmlns);
                    return;
                }

                System.Xml.XmlAttributeCollection attribs;
                
                attribs = xmlNode.Attributes;
                
                if (attribs == null)
                {
                    this.DefaultErrorResponse(s_Xmlns);
                    return;
                }

                // Only the first Command anywhere in the document is used; later Command elements
                // are ignored.
                xmlNode = Request_Document.SelectSingleNode("//KVP:Command", manager);
                
                if(xmlNode == null)
                {
                    this.DefaultErrorResponse(s_Xmlns);
                    return;
                }

                attribs = xmlNode.Attributes;
                
                if (attribs == null)
                {
                    this.DefaultErrorResponse(s_Xmlns);
                    return;
                }

                System.Xml.XmlNode attrib_ref;
                
                // The Command ID becomes refID in every later reply. Until it is found, failures
                // use DefaultErrorResponse.
                attrib_ref = attribs.GetNamedItem("ID");
                
                if(attrib_ref == null)
                {
                    this.DefaultErrorResponse(s_Xmlns);
                    return;
                }

                // From here on, failures send ReturnCode 1 with the command's ID as refID.
                xmlNode = Request_Document.SelectSingleNode("//KVP:QueueSubmissionParams", manager);
                
                if(xmlNode == null)
                {
                    this.ErrorResponse(s_Xmlns, "1", attrib_ref.Value);
                    return;
                }

                attribs = xmlNode.Attributes;
                
                if (attribs == null)
                {
                    this.ErrorResponse(s_Xmlns, "1", attrib_ref.Value);
                    return;
                }

                System.Xml.XmlNode attrib_url;
                
                // This value is passed unchanged to SubmitJdfJob as the job location.
                attrib_url = attribs.GetNamedItem("URL");
                
                if (attrib_url == null)
                {
                    this.ErrorResponse(s_Xmlns, "1", attrib_ref.Value);
                    return;
                }

                //check the server running or not.
                checkService checkServer;
                
                checkServer = new checkService();
                
                // The server check runs only after the message is validated, so a malformed
                // message gets an error reply even when the server is down.
                if (!checkServer.IsServerStart())
                {
                    this.ErrorResponse(s_Xmlns, "1", attrib_ref.Value);
                    return;
                }

                KCPSERVERLib.UnitMClass unitManager = new KCPSERVERLib.UnitMClass();

                try
                {
                    // A result of zero refuses the submission. If the call throws, the empty catch
                    // lets the submission go ahead.
                    if (unitManager.IsJmfUnitEnabled() == 0)
                    {
                        this.ErrorResponse(s_Xmlns, "1", attrib_ref.Value);
                        return;
                    }
                }
                catch
                {
                }
                
                KCPSERVERLib.JobMClass jobManager = new KCPSERVERLib.JobMClass();
                
                // Not wrapped in a try, so an exception here leaves the page before any JMF reply
                // is built and before SaveJmf runs.
                uint rtnCode = jobManager.SubmitJdfJob(attrib_url.Value);
                
                // A return code of 0 maps to ReturnCode 0 and any other value to 1; for example, 7
                // becomes 1.
                this.ErrorResponse(s_Xmlns, rtnCode == 0 ? "0" : "1", attrib_ref.Value);

                // The body is saved only after the reply has been written, and only when the
                // submission returned normally.
                this.SaveJmf();
            }
        }
        
        
        /// <summary>
        /// Builds a reply without a command reference. It keeps the template's ReturnCode 1 and
        /// refID LinkUnknown and changes only TimeStamp and SenderID.
        /// </summary>
        private void DefaultErrorResponse(string s_Xmlns)
        {
            System.Xml.XmlDocument Response_document;
            
            Response_document = new System.Xml.XmlDocument();
            
            Response_document.LoadXml(s_JmfResponse);
            
            System.Xml.XmlNamespaceManager manager;
            
            manager =  new System.Xml.XmlNamespaceManager(Response_document.NameTable);
            
            manager.AddNamespace("KVP", s_Xmlns);

            System.Xml.XmlNode response_node;
            
            response_node = Response_document.SelectSingleNode("//KVP:JMF", manager);

            System.Xml.XmlAttributeCollection attribs;
            
            attribs = response_node.Attributes;

            System.Xml.XmlNode attrib_node;
            
            attrib_node = attribs.GetNamedItem("TimeStamp");
            
            // XmlConvert turns the local time into an xs:dateTime string that carries the local
            // offset.
            attrib_node.Value = System.Xml.XmlConvert.ToString(System.DateTime.Now);

            System.Net.IPHostEntry hostInfo;
            
            // SenderID uses the first address DNS returns for this machine's host name, wrapped as
            // KCPServer[...].
            hostInfo = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());
            
            System.Net.IPAddress[] ip = hostInfo.AddressList;
            
            attrib_node = attribs.GetNamedItem("SenderID");
            
            attrib_node.Value = "KCPServer[" + ip[0].ToString() + "]";

            Response.Write(Response_document.OuterXml);
        }
        
        /// <summary>
        /// Same steps as DefaultErrorResponse, then sets ReturnCode and refID on the first Response
        /// element, e.g. ("0", "C1") gives ReturnCode='0' refID='C1'.
        /// </summary>
        private void ErrorResponse(string s_Xmlns, string ReturnCode, string refID)
        {
            System.Xml.XmlDocument Response_document;
            
            Response_document = new System.Xml.XmlDocument();
            
            Response_document.LoadXml(s_JmfResponse);
            
            System.Xml.XmlNamespaceManager manager;
            
            manager =  new System.Xml.XmlNamespaceManager(Response_document.NameTable);
            
            manager.AddNamespace("KVP", s_Xmlns);

            System.Xml.XmlNode response_node;
            
            response_node = Response_document.SelectSingleNode("//KVP:JMF", manager);

            System.Xml.XmlAttributeCollection attribs;
            
            attribs = response_node.Attributes;

            System.Xml.XmlNode attrib_node;
            
            attrib_node = attribs.GetNamedItem("TimeStamp");
            
            attrib_node.Value = System.Xml.XmlConvert.ToString(System.DateTime.Now);

            System.Net.IPHostEntry hostInfo;
            
            hostInfo = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());
            
            System.Net.IPAddress[] ip = hostInfo.AddressList;
            
            attrib_node = attribs.GetNamedItem("SenderID");
            
            attrib_node.Value = "KCPServer[" + ip[0].ToString() + "]";

            // Found through the same KVP prefix, since the template declares the JDF namespace as
            // its default.
            response_node = Response_document.SelectSingleNode("//KVP:Response", manager);

            attribs = response_node.Attributes;

            //Change the attributes of Response, the ReturnCode and refID should be changed.
            attrib_node = attribs.GetNamedItem("ReturnCode");
            
            attrib_node.Value = ReturnCode;

            attrib_node = attribs.GetNamedItem("refID");
            
            attrib_node.Value = refID;

            Response.Write(Response_document.OuterXml);
        }
        
        /// <summary>
        /// Copies the raw request body into a file in the Jmf folder under the server's data
        /// directory. Nothing is written when that folder does not exist.
        /// </summary>
        private void SaveJmf()
        {
            string DataDir = string.Empty;

            KCPSERVERLib.JobMClass Job = new KCPSERVERLib.JobMClass();
            
            try
            {
                // If GetDataDir throws, DataDir stays empty and Path becomes \Jmf, which Windows
                // resolves at the root of the current drive.
                Job.GetDataDir(out DataDir);
            }
            catch
            {
            }

            string Path = DataDir + "\\Jmf";

            // The folder is not created here, so saving happens only where it already exists.
            if (!System.IO.Directory.Exists(Path))
            {
                //target file path does not exist, return.

                return;



            }

            // The name is Year-Month-Day, then T, then the long time with colons turned into
            // hyphens, a dot, and the 100-nanosecond ticks within the second (Ticks mod
            // 10,000,000) padded to seven digits. Month and day are not zero-padded, and the long
            // time format follows the server culture.
            string TimeCode = System.DateTime.Now.Year.ToString()
                                        + '-'
                                        + System.DateTime.Now.Month.ToString()
                                        + '-'
                                        + System.DateTime.Now.Day.ToString()
                                        + 'T'
                                        + System.DateTime.Now.ToLongTimeString().Replace(':', '-')
                                        + '.'
                                        + (System.DateTime.Now.Ticks % 10000000).ToString("D7");

            string FilePath = Path + '\\' + TimeCode;


            // FileMode.Create overwrites any file that has the same name.
            System.IO.FileStream stream = new System.IO.FileStream(FilePath, System.IO.FileMode.Create);

            try
            {
                int length = (int)Request.InputStream.Length;
                byte[] buffer = new byte[length];

                // XmlDocument.Load in Page_Load has already read the stream, so it is rewound
                // before copying.
                if (Request.InputStream.Position != 0)
                {
                    Request.InputStream.Position = 0;
                }

                Request.InputStream.Read(buffer, 0, length);

                stream.Write(buffer, 0, length);
            }
            finally
            {
                stream.Close();
            }


        }

        /// <summary>
        /// Runs the same checks as Page_Load but answers in plain text. It writes status=JMF Error
        /// only for malformed XML, status=OK after submission, and nothing for the other failures.
        /// It checks neither the server state nor the JMF unit setting and returns true only once
        /// SubmitJdfJob has been called.
        /// </summary>
        private bool HandleJmf()
        {
            string s_Xmlns = "http://www.CIP4.org/JDFSchema_1_1";

            int nContentLength = (int)Request.InputStream.Length;
            if (nContentLength <= 0)
            {
                return false;
            }

            System.Xml.XmlDocument Request_Document;

            Request_Document = new System.Xml.XmlDocument();

            Request_Document.XmlResolver = null;

            try
            {
                Request_Document.Load(Request.InputStream);
            }
            catch (System.Xml.XmlException)
            {
                Response.Write("status=JMF Error");
                return false;
            }

            System.Xml.XmlNamespaceManager manager;

            manager = new System.Xml.XmlNamespaceManager(Request_Document.NameTable);

            manager.AddNamespace("KVP", s_Xmlns);

            System.Xml.XmlNode xmlNode;

            xmlNode = Request_Document.SelectSingleNode("//KVP:JMF", manager);

            if (xmlNode == null)
            {
                return false;
            }

            System.Xml.XmlAttributeCollection attribs;

            attribs = xmlNode.Attributes;

            if (attribs == null)
            {
                return false;
            }

            xmlNode = Request_Document.SelectSingleNode("//KVP:Command", manager);

            if (xmlNode == null)
            {
                return false;
            }

            attribs = xmlNode.Attributes;

            if (attribs == null)
            {
                return false;
            }

            System.Xml.XmlNode attrib_ref;

            attrib_ref = attribs.GetNamedItem("ID");

            if (attrib_ref == null)
            {
                return false;
            }

            xmlNode = Request_Document.SelectSingleNode("//KVP:QueueSubmissionParams", manager);

            if (xmlNode == null)
            {
                return false;
            }

            attribs = xmlNode.Attributes;

            if (attribs == null)
            {
                return false;
            }

            System.Xml.XmlNode attrib_url;

            attrib_url = attribs.GetNamedItem("URL");

            if (attrib_url == null)
            {
                return false;
            }


            KCPSERVERLib.JobMClass jobManager = new KCPSERVERLib.JobMClass();

            // The return code of the submission is not examined; reaching the next line is enough
            // for status=OK.
            jobManager.SubmitJdfJob(attrib_url.Value);

            Response.Write("status=OK");

            return true;
        }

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
    }
}
