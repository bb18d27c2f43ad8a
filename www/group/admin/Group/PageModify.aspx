<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_Group_PageModify" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>编辑页面</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td colspan="2" class="s_title">编辑页面</td></tr>
  <tr><td class="s_row" width="120">页面标题：</td><td class="s_row"><asp:TextBox ID="PageTitle" runat="server" Columns="50"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="PageTitle" ErrorMessage="请填写页面标题" Display="Dynamic"></asp:RequiredFieldValidator></td></tr>
  <tr><td class="s_row">别名：</td><td class="s_row"><asp:TextBox ID="VisitFile" runat="server" Columns="30"></asp:TextBox> 字母、数字、-、_ <asp:Label ID="Label1" runat="server" ForeColor="Red"></asp:Label></td></tr>
  <tr><td class="s_row">内容：</td><td class="s_row"><asp:TextBox ID="PageContent" runat="server" TextMode="MultiLine" Columns="80" Rows="12"></asp:TextBox></td></tr>
  <tr><td class="s_row">关键字：</td><td class="s_row"><asp:TextBox ID="Keywords" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row">描述：</td><td class="s_row"><asp:TextBox ID="Description" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row"></td><td class="s_row"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
