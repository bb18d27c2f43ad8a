<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_System_UserAdd" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加用户</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle">添加用户</td></tr>
  <tr><td class="srow" width="100">类型：</td><td class="srow"><asp:DropDownList ID="UserType" runat="server"><asp:ListItem Value="8">管理</asp:ListItem><asp:ListItem Value="7">作者</asp:ListItem></asp:DropDownList></td></tr>
  <tr><td class="srow">帐号：</td><td class="srow"><asp:TextBox ID="UserName" runat="server" Width="220"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="UserName" ErrorMessage="请输入帐号"></asp:RequiredFieldValidator> <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="UserName" ValidationExpression="^[\w.+-]+@[\w-]+(\.[\w-]+)+$" ErrorMessage="帐号须为邮箱"></asp:RegularExpressionValidator> <asp:Label ID="Label1" runat="server" CssClass="swa"></asp:Label></td></tr>
  <tr><td class="srow">昵称：</td><td class="srow"><asp:TextBox ID="NickName" runat="server" Width="220"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="NickName" ErrorMessage="请输入昵称"></asp:RequiredFieldValidator> <asp:Label ID="Label2" runat="server" CssClass="swa"></asp:Label></td></tr>
  <tr><td class="srow">密码：</td><td class="srow"><asp:TextBox ID="UserPass1" runat="server" TextMode="Password" Width="220"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="UserPass1" ErrorMessage="请输入密码"></asp:RequiredFieldValidator> <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="UserPass1" ValidationExpression="^.{6,20}$" ErrorMessage="密码为6～20位"></asp:RegularExpressionValidator></td></tr>
  <tr><td class="srow">确认密码：</td><td class="srow"><asp:TextBox ID="UserPass2" runat="server" TextMode="Password" Width="220"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="UserPass2" ErrorMessage="请再次输入密码"></asp:RequiredFieldValidator> <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="UserPass2" ControlToCompare="UserPass1" ErrorMessage="两次密码不一致"></asp:CompareValidator></td></tr>
  <tr><td class="srow">头像：</td><td class="srow"><asp:FileUpload ID="FileUpload1" runat="server" /></td></tr>
  <tr><td class="srow">签名：</td><td class="srow"><asp:TextBox ID="UserSign" runat="server" TextMode="MultiLine" Rows="4" Width="400"></asp:TextBox></td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
