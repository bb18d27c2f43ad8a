<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_System_Profile" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>个人资料</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle">个人资料</td></tr>
  <tr><td class="srow" width="100">帐号：</td><td class="srow"><asp:TextBox ID="UserName" runat="server" Width="220"></asp:TextBox></td></tr>
  <tr><td class="srow">昵称：</td><td class="srow"><asp:TextBox ID="NickName" runat="server" Width="220"></asp:TextBox></td></tr>
  <tr><td class="srow">新密码：</td><td class="srow"><asp:TextBox ID="UserPass1" runat="server" TextMode="Password" Width="220"></asp:TextBox> <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="UserPass1" ValidationExpression="^.{6,20}$" ErrorMessage="密码为6～20位"></asp:RegularExpressionValidator> 不修改请留空</td></tr>
  <tr><td class="srow">确认密码：</td><td class="srow"><asp:TextBox ID="UserPass2" runat="server" TextMode="Password" Width="220"></asp:TextBox> <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="UserPass2" ControlToCompare="UserPass1" ErrorMessage="两次密码不一致"></asp:CompareValidator></td></tr>
  <tr><td class="srow">头像：</td><td class="srow"><asp:FileUpload ID="FileUpload1" runat="server" /> <asp:Label ID="OldUserFace" runat="server"></asp:Label></td></tr>
  <tr><td class="srow">签名：</td><td class="srow"><asp:TextBox ID="UserSign" runat="server" TextMode="MultiLine" Rows="4" Width="400"></asp:TextBox></td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
