<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_System_LabelEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>编辑饰件</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle">编辑饰件&nbsp;&nbsp;<a href="LabelShow.aspx">返回管理</a></td></tr>
  <tr><td class="srow" width="100">饰件名称：</td><td class="srow"><asp:TextBox ID="LabelTitle" runat="server" Width="220"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="LabelTitle" ErrorMessage="请输入饰件名称"></asp:RequiredFieldValidator></td></tr>
  <tr><td class="srow">调用标识：</td><td class="srow">{label_<asp:TextBox ID="LabelName" runat="server" Width="120"></asp:TextBox>} <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="LabelName" ErrorMessage="请输入调用标识"></asp:RequiredFieldValidator> <asp:Label ID="Label1" runat="server" CssClass="swa"></asp:Label></td></tr>
  <tr><td class="srow">饰件内容：</td><td class="srow"><asp:TextBox ID="LabelContent" runat="server" TextMode="MultiLine" Rows="12" Width="600"></asp:TextBox></td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
