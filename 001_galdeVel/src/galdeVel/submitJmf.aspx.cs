/*
 * Accepts a JMF message posted as XML, submits the JDF job named by its QueueSubmissionParams URL,
 * and answers with a JMF Response document. Page_Load checks the message in order: JMF root,
 * Command with ID, then QueueSubmissionParams with URL. It then checks the server and whether JMF
 * input is enabled through UnitMClass before calling JobMClass.SubmitJdfJob. Replies are built
 * from the s_JmfResponse template by DefaultErrorResponse or DefaultResponse, which both set
 * TimeStamp via GetXMLTimeStamp and SenderID from the host address. After a submission, SaveJmf
 * archives the raw request, rewinding the input stream that the parser used up.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Net;
using System.Text;
using KCPSERVERLib;
using KCServer;
namespace galdeVel
{
    public partial class submitJmf : System.Web.UI.Page
    {

        /// <summary>
        /// The reply template is parsed afresh for each reply. TimeStamp and SenderID are always
        /// overwritten; ReturnCode and refID are overwritten only by DefaultResponse, so
        /// DefaultErrorResponse sends the template's ReturnCode of 1 and its refID unchanged.
        /// </summary>
        private static string s_JmfResponse = @"<?xml version='1.0' encoding='UTF-8'?>
	                                                <JMF SenderID='xxx[xxx.xxx.xx.xx]'  TimeStamp='2007-11-13T11:37:38+09:00' 
		                                                Version='1.2'  xmlns='http://www.CIP4.org/JDFSchema_1_1'>  
		                                                <Response Class='Parameter' ID='Link00000001' 
			                                                ReturnCode='1'    Type='SubmitQueueEntry' refID='LinkUnknown'/>
	                                                </JMF>";

        protected void Page_Load(object sender, EventArgs e)
        {
            string s_Xmlns = "http://www.CIP4.org/JDFSchema_1_1";
            int i_Length = (int)(Request.InputStream.Length);
            // An empty body returns without writing any response.
            if (i_Length <= 0)
            {
                return;
            }

            XmlDocument xdoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the posted XML are not
            // fetched during Load.
            xdoc.XmlResolver = null;
            try
            {
                xdoc.Load(Request.InputStream);
            }
            catch (XmlException XExpt)
            {
                // Malformed XML gets the error reply, since no Command ID is known yet to put in
                // refID.
                DefaultErrorResponse(s_Xmlns);
                return;
            }

            XmlNamespaceManager mgr = new XmlNamespaceManager(xdoc.NameTable);
            // The KVP prefix is bound to the JDF namespace so the XPath queries match the
            // namespaced JMF elements; elements in no namespace or another namespace are not
            // found.
            mgr.AddNamespace("KVP", s_Xmlns);
            XmlNode xnode = xdoc.SelectSingleNode("//KVP:JMF", mgr);
            if (xnode == null)
            {
                DefaultErrorResponse(s_Xmlns);
                return;
            }


            XmlAttributeCollection xac = xnode.Attributes;
            if (xac == null)
            {
                DefaultErrorResponse(s_Xmlns);
                return;
            }
            // Command is searched anywhere in the document, so when several exist the first one in
            // document order is used.
            xnode = xdoc.SelectSingleNode("//KVP:Command", mgr);
            if (xnode == null)
            {
                DefaultErrorResponse(s_Xmlns);
                return;
            }
            xac = xnode.Attributes;
            if (xac == null)
            {
                DefaultErrorResponse(s_Xmlns);
                return;
            }
            // The Command's ID becomes refID in every later reply, tying the response to the
            // request.
            XmlNode refnode = xac.GetNamedItem("ID");
            if (refnode == null)
            {
                DefaultErrorResponse(s_Xmlns);
                return;
            }

            xnode = xdoc.SelectSingleNode("//KVP:QueueSubmissionParams", mgr);
            if (xnode == null)
            {
                // From here on, failures use DefaultResponse with ReturnCode "1" and the command
                // ID rather than the error template.
                DefaultResponse(s_Xmlns, "1", refnode.Value);
                return;
            }


            xac = xnode.Attributes;
            if (xac == null)
            {
                DefaultResponse( s_Xmlns, "1",  refnode.Value);
                return;
            }
            XmlNode url_node = xac.GetNamedItem("URL");
            if (url_node == null)
            {
                DefaultResponse(s_Xmlns, "1", refnode.Value);
                return;
            }

           //check Jmf Unit
           checkService service = new checkService();
	        // A stopped server is answered with a JMF reply carrying ReturnCode 1 instead of a
	        // status string.
	        if (!service.IsServerStart())
	        {
                  DefaultResponse( s_Xmlns, "1",  refnode.Value);
		        return;
	        }
            UnitMClass m_lpUntMgr = new UnitMClass();
            try
            {
                // IsJmfUnitEnabled returning 0 rejects the message; if the call throws, the empty
                // catch lets the submission go on as if enabled.
                if (m_lpUntMgr.IsJmfUnitEnabled() == 0)
                {  //disabled
                    DefaultResponse(s_Xmlns, "1", refnode.Value);
                    return;
                }
            }
            catch
            { }


            //check jdf job
            JobMClass jm = new JobMClass();
            
            // A return code of 0 from SubmitJdfJob maps to ReturnCode "0"; any other value maps to
            // "1".
            uint rc = jm.SubmitJdfJob(url_node.Value);

            DefaultResponse(s_Xmlns, rc == 0 ? "0" : "1", refnode.Value);
            // The message is archived only on this path, after the reply has been written;
            // rejected messages are not saved.
            SaveJmf();

        }



         /// <summary>
         /// Builds the error reply: it loads the template and sets TimeStamp and SenderID, the
         /// latter as a fixed prefix followed by the host's first address in brackets. All other
         /// attributes keep their template values.
         /// </summary>
         private void DefaultErrorResponse(string s_Xmlns)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(s_JmfResponse);

            XmlNamespaceManager mgr = new XmlNamespaceManager(xdoc.NameTable);
            mgr.AddNamespace("KVP", s_Xmlns);
            XmlNode xnode = xdoc.SelectSingleNode("//KVP:JMF", mgr);
            XmlAttributeCollection xac = xnode.Attributes;



            XmlNode attNode = xac.GetNamedItem("TimeStamp");
            attNode.Value = GetXMLTimeStamp();

            // Only the first entry of the host's address list is used, so on a machine with
            // several addresses the sender ID depends on that list's order.
            IPHostEntry IpHeEnt = Dns.GetHostByName(Dns.GetHostName());
            IPAddress[] ipa = IpHeEnt.AddressList;

            attNode = xac.GetNamedItem("SenderID");
            attNode.Value = "KCPServer[" + ipa[0].ToString() + "]";
            
            Response.Write(xdoc.OuterXml);
        }

        /// <summary>
        /// Builds the normal reply: it stamps TimeStamp and SenderID as DefaultErrorResponse does,
        /// then sets ReturnCode and refID on the Response element. For example, "0" and a command
        /// ID of "C1" give ReturnCode='0' refID='C1'.
        /// </summary>
        private void DefaultResponse(string s_Xmlns, string ReturnCode, string refID)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(s_JmfResponse);

            XmlNamespaceManager mgr = new XmlNamespaceManager(xdoc.NameTable);
            mgr.AddNamespace("KVP", s_Xmlns);
            XmlNode xnode = xdoc.SelectSingleNode("//KVP:JMF", mgr);
            XmlAttributeCollection xac = xnode.Attributes;



            XmlNode attNode = xac.GetNamedItem("TimeStamp");
            attNode.Value = GetXMLTimeStamp();

            IPHostEntry IpHeEnt = Dns.GetHostByName(Dns.GetHostName());
            IPAddress[] ipa = IpHeEnt.AddressList;

            attNode = xac.GetNamedItem("SenderID");
            attNode.Value = "KCPServer[" + ipa[0].ToString() + "]";

            xnode = xdoc.SelectSingleNode("//KVP:Response", mgr);
            xac = xnode.Attributes;
            attNode = xac.GetNamedItem("ReturnCode");
            attNode.Value = ReturnCode;

            attNode = xac.GetNamedItem("refID");
            attNode.Value = refID;

            Response.Write(xdoc.OuterXml);
        }

        /// <summary>
        /// Produces a local timestamp without fractional seconds. XmlConvert in Local mode gives
        /// the date, 'T', the time with a seven-digit fraction, then the UTC offset; this method
        /// cuts out the fraction and keeps the offset.
        /// </summary>
        private static string GetXMLTimeStamp()
        {
            string timestamp = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local);
            int length = timestamp.IndexOf('T');
            // Without a 'T' there is no time part to trim, so the string is returned as it is.
            if (length == -1)
            {
                return timestamp;
            }

            int plusPos = timestamp.IndexOf('+', length + 1);
            int minusPos = timestamp.IndexOf('-', length + 1);

            // No sign after 'T' means there is no offset to keep, so the string is returned
            // unchanged; a string containing both signs is also left untouched.
            if ((minusPos == -1) && (plusPos == -1))
            {
                return timestamp;
            }

            if (((plusPos != -1) && (minusPos != -1)))
            {
               return timestamp;
            }


            // For a positive offset, splitting on '.' and '+' gives three parts only when a
            // fraction exists. For example "…T10:15:30.1234567+02:00" splits into "…T10:15:30",
            // "1234567" and "02:00" and is rejoined as "…T10:15:30+02:00".
            if (plusPos != -1)
            {
                char[] splitchar = { '.', '+' };
                string[] splitString = timestamp.Split(splitchar);
                if (splitString.Length == 3)
                {
                    StringBuilder NewTimeString = new StringBuilder();
                    NewTimeString.Append(splitString[0]);
                    NewTimeString.Append('+');
                    NewTimeString.Append(splitString[2]);
                    return NewTimeString.ToString();
                }
                else
                {
                    return timestamp;
                }
            }
            else
            {

                char[] splitchar = { '.', '-' };
                // For a negative offset only the part from 'T' on is split, because the '-'
                // separators in the date would otherwise add parts. For example
                // "T10:15:30.1234567-05:00" becomes "T10:15:30", "1234567" and "05:00", and the
                // date prefix is put back in front.
                string[] splitString = timestamp.Substring(length).Split(splitchar);
                if (splitString.Length == 3)
                {
                    StringBuilder NewTimeString = new StringBuilder();
                    NewTimeString.Append(timestamp.Substring(0, length) + splitString[0]);
                    NewTimeString.Append('-');
                    NewTimeString.Append( splitString[2] );
                    return NewTimeString.ToString();
                }
                else
                {
                    return timestamp;
                }

            }
        }


        /// <summary>
        /// Archives the raw request body into a Jmf folder under the server's data directory, in a
        /// file named from the current time.
        /// </summary>
        private void SaveJmf()
        {
            string s = string.Empty;
            JobMClass jm = new JobMClass();
            try
            {
                // If GetDataDir throws, s stays empty and the target becomes "\Jmf" at the root of
                // the current drive.
                jm.GetDataDir(out s);

            }
            catch
            {

            }

            string dir = s + "\\Jmf";
            // Nothing is written unless the Jmf folder already exists; it is never created here.
            if (System.IO.Directory.Exists(dir))
            {

                // The name is year, month and day joined by '-' (month and day are not
                // zero-padded), then 'T' and the long time with ':' replaced by '-', since Windows
                // file names cannot contain colons. It ends with the ticks within the current
                // second as seven digits; Ticks ending in 0034567 give ".0034567".
                string s_Time = DateTime.Now.Year.ToString() +
                                '-' +
                                DateTime.Now.Month.ToString() +
                                '-' +
                                DateTime.Now.Day.ToString() +
                                'T' +
                                DateTime.Now.ToLongTimeString().Replace(':', '-') +
                                '.' +
                                (DateTime.Now.Ticks % 10000000).ToString("D7");

                string s_FileName = dir + '\\' + s_Time;

                System.IO.FileStream fs = new System.IO.FileStream(s_FileName, System.IO.FileMode.Create);
                try
                {
                    int i_Length = (int)Request.InputStream.Length;
                    byte[] b = new byte[i_Length];
                    // XmlDocument.Load read the stream to its end, so it is rewound before
                    // copying; without this the copy would read nothing.
                    if( Request.InputStream.Position != 0)
                    {
                        Request.InputStream.Position = 0;
                    }
                    Request.InputStream.Read(b,0,i_Length);
                    fs.Write(b, 0, i_Length);
                }
                finally
                {
                    // Closing in finally releases the file even if reading the request fails.
                    fs.Close();
                }
            }

        }


        /// <summary>
        /// Parses and submits like Page_Load but replies in plain text rather than JMF. It writes
        /// "status=JMF Error" only for malformed XML, returns false silently on other validation
        /// failures, and writes "status=OK" and returns true after submitting, whatever
        /// SubmitJdfJob returns.
        /// </summary>
        private bool HandleJmf()
        {
            //namespace
            string s_Xmlns = "http://www.CIP4.org/JDFSchema_1_1";
            //get buffer
            int i_Length = (int)(Request.InputStream.Length);
            if (i_Length <= 0)
            {
                return false;
            }


            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            try
            {
                xdoc.Load(Request.InputStream);
            }
            catch (XmlException XExpt)
            {

                Response.Write("status=JMF Error");
                return false;
            }

            XmlNamespaceManager mgr = new XmlNamespaceManager(xdoc.NameTable);
            mgr.AddNamespace("KVP", s_Xmlns);
            XmlNode xnode = xdoc.SelectSingleNode("//KVP:JMF", mgr);
            if (xnode == null)
            {
                return false;
            }


            XmlAttributeCollection xac = xnode.Attributes;
            if (xac == null)
            {
                return false;
            }
            xnode = xdoc.SelectSingleNode("//KVP:Command", mgr);
            if (xnode == null)
            {
                return false;
            }
            xac = xnode.Attributes;
            if (xac == null)
            {
                return false;
            }
            XmlNode refnode = xac.GetNamedItem("ID");
            if (refnode == null)
            {
                return false;
            }

            xnode = xdoc.SelectSingleNode("//KVP:QueueSubmissionParams", mgr);
            if (xnode == null)
            {
                return false;
            }
            xac = xnode.Attributes;
            if (xac == null)
            {
                return false;
            }
            XmlNode url_node = xac.GetNamedItem("URL");
            if (url_node == null)
            {
                return false;
            }

            //check jdf job
            JobMClass jm = new JobMClass();
            jm.SubmitJdfJob(url_node.Value);

            Response.Write("status=OK");

            return true;
        }
    }
}
