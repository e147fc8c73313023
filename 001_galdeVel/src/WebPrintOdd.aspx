<%@ Page Language="C#" Inherits="WebPrintOdd" %>
<html>
<head runat="server"><title>WebPrintOdd</title></head>
<body>
<form id="form1" runat="server">
<p><asp:Label ID="Label1" runat="server" Text="File:" /> <asp:FileUpload ID="FileUpload1" runat="server" /></p>
<p><asp:Label ID="Label2" runat="server" Text="Hold or wait:" /> <asp:DropDownList ID="DropDownList_HoldWait" runat="server" /></p>
<p>Template: <asp:DropDownList ID="DropDownList_Template" runat="server" /></p>
<p><asp:CheckBox ID="CheckBox_OverrideTemplate" runat="server" Text="Override template" /></p>
<p><asp:CheckBox ID="CheckBox_DirectMode" runat="server" Text="Direct mode" /></p>
<p><asp:Button ID="Button_SubmitJob" runat="server" Text="Submit job" OnClick="Button_SubmitJob_Click" /></p>
<p><asp:Label ID="Label_Status" runat="server" Visible="false" /></p>
<p><asp:Label ID="Label_Debug" runat="server" /></p>
</form>
</body>
</html>
