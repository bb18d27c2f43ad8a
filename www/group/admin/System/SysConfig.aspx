<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_System_SysConfig" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>网站设置</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td colspan="2" class="s_title">网站设置</td></tr>
  <tr><td class="s_row" width="120">网站地址：</td><td class="s_row"><asp:TextBox ID="SiteUrl" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row">网站名称：</td><td class="s_row"><asp:TextBox ID="SiteName" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row">关键字：</td><td class="s_row"><asp:TextBox ID="SiteKey" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row">网站描述：</td><td class="s_row"><asp:TextBox ID="SiteDes" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row">SMTP服务器：</td><td class="s_row"><asp:TextBox ID="ServerSmtp" runat="server" Columns="30"></asp:TextBox></td></tr>
  <tr><td class="s_row">发信邮箱：</td><td class="s_row"><asp:TextBox ID="ServerUserName" runat="server" Columns="30"></asp:TextBox></td></tr>
  <tr><td class="s_row">邮箱密码：</td><td class="s_row"><asp:TextBox ID="ServerPassword" runat="server" TextMode="Password" Columns="30"></asp:TextBox></td></tr>
  <tr><td class="s_row">伪静态后缀：</td><td class="s_row"><asp:DropDownList ID="RwSuffix" runat="server"><asp:ListItem>aspx</asp:ListItem><asp:ListItem>html</asp:ListItem><asp:ListItem>htm</asp:ListItem></asp:DropDownList></td></tr>
  <tr><td class="s_row">注册方式：</td><td class="s_row"><asp:RadioButton ID="RadioButton1" runat="server" GroupName="RegM" Text="直接注册" /> <asp:RadioButton ID="RadioButton2" runat="server" GroupName="RegM" Text="管理员审核" /> <asp:RadioButton ID="RadioButton3" runat="server" GroupName="RegM" Text="邮件激活" /></td></tr>
  <tr><td class="s_row"></td><td class="s_row"><asp:Button ID="Button1" runat="server" Text="保存设置" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
