/*
 * Lists the server's user accounts grouped by role. After the running-server check and id
 * validation, GetUserItemCount gives the number of users in the administrator, operator and guest
 * groups. The page then fetches each user by index with GetNextUserItem and builds INI-like text
 * with one section per group. Indices are treated as ordered administrators first, then operators,
 * then guests, and section headers and per-section numbering depend on that order. An exception
 * from any call ends the response with status=SERVER_INVALID_ACTION alone.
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
    public class getUserlist : System.Web.UI.Page
    {
 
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
            uint ls;
            KCPSERVERLib._UserGroupCount myusercount = new KCPSERVERLib._UserGroupCount();
            uint usercount;
            uint adminNum, operatorNum, guestNum;
            KCPSERVERLib._UsrItem myusritem = new KCPSERVERLib._UsrItem();
            System.Text.StringBuilder mystr = new System.Text.StringBuilder();
            Config cf = new Config();

            checkService serse = new checkService();
            if (serse.IsServerStart() != true)
            {
                Response.Write("status=" + cf.SERVER_NOT_START.ToString());
                return ;
            }
            try
            {
                // The value is discarded; parsing only rejects a missing or non-numeric id.
                uint.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                Response.Write("status=" + cf.UNKNOWN.ToString());
                return;
            }

            LoginClass loginc=new KCPSERVERLib.LoginClass();
            try
            {
                ls = loginc.GetUserItemCount(out myusercount);
            }
            catch
            {
                ls = cf.SERVER_INVALID_ACTION;
                Response.Write("status=" + ls);
                return ;
            }
            // For these two status values no counts are read and only "status=<code>" is written.
            // mystr stays empty, so the final write adds nothing.
            if (ls == 4294901889u || ls == 4294901890u)
            {
                Response.Write("status=" + ls + "");
              
            }
            else
            {
                adminNum = myusercount.ulAdminGroup;
                operatorNum = myusercount.ulOperatorGroup;
                guestNum = myusercount.ulGuestGroup;
                // The sum sets how many items are fetched; for example 2 administrators, 1
                // operator and 3 guests give usercount 6.
                usercount = adminNum + operatorNum + guestNum;
                mystr.Append("status=" + ls + "&value=");
                // With counts 2, 1 and 3, i runs from 0 to 5. Headers are added at i=0, 2 and 3,
                // and entries are numbered 0,1 then 0 then 0,1,2 within their sections. With no
                // users the text ends right after "value=".
                for (int i = 0; i < usercount; i++)
                {
                    try
                    {
                        // The loop index is the item index, so the i-th call returns the i-th user
                        // in server order.
                        loginc.GetNextUserItem((uint)i, out myusritem);
                    }
                    catch
                    {
                        ls = cf.SERVER_INVALID_ACTION;
                        Response.Write("status=" + ls);
                        return ;
                    }
                    // Header checks come before the entry so each header precedes its section's
                    // first user. An empty administrator or operator group still gets its header,
                    // at the same index as the next group's header. An empty guest group gets no
                    // header, because the loop stops before index adminNum+operatorNum.
                    if (i == 0)
                    {
                        mystr.Append("[Administraotrs]\nNumber=" + adminNum + "\n");
                    }
                    if (i == adminNum)
                    {
                        mystr.Append("[Operators]\nNumber=" + operatorNum + "\n");
                    }
                    if (i == (adminNum + operatorNum))
                    {
                        mystr.Append("[Guests]\nNumber=" + guestNum + "\n");
                    }
                    // Each entry line is "Number<k>=<name>;<password>", where k restarts at 0 in
                    // every section by subtracting the counts of the earlier groups.
                    if (i < adminNum)
                    {
                        mystr.Append("Number" + i + "=" + myusritem.bsUserName + ";" + myusritem.bsPasswd + "\n");
                    }
                    else if (i < (adminNum + operatorNum))
                    {
                        mystr.Append("Number" + (i - adminNum) + "=" + myusritem.bsUserName + ";" + myusritem.bsPasswd + "\n");
                    }
                    else if (i < usercount)
                    {
                        mystr.Append("Number" + (i - adminNum - operatorNum) + "=" + myusritem.bsUserName + ";" + myusritem.bsPasswd + "\n");
                    }
                }
            }
            // On the two special status codes this writes the empty builder; otherwise it writes
            // the whole listing.
            Response.Write(mystr);
		}

	}
}
