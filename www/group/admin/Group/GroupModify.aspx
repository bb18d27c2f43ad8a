<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_Group_GroupModify" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>编辑小组</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td colspan="2" class="s_title">编辑小组</td></tr>
  <tr><td class="s_row" width="120">小组名称：</td><td class="s_row"><asp:TextBox ID="GroupName" runat="server" Columns="40"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="GroupName" ErrorMessage="请填写小组名称" Display="Dynamic"></asp:RequiredFieldValidator> <asp:Label ID="Label1" runat="server" ForeColor="Red"></asp:Label></td></tr>
  <tr><td class="s_row">发帖权限：</td><td class="s_row"><asp:RadioButtonList ID="TopicLimit" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1" Selected="True">自由发表</asp:ListItem><asp:ListItem Value="2">先审后发</asp:ListItem><asp:ListItem Value="3">禁言</asp:ListItem></asp:RadioButtonList></td></tr>
  <tr><td class="s_row">回复权限：</td><td class="s_row"><asp:RadioButtonList ID="PostLimit" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1" Selected="True">自由发表</asp:ListItem><asp:ListItem Value="2">先审后发</asp:ListItem><asp:ListItem Value="3">禁言</asp:ListItem></asp:RadioButtonList></td></tr>
  <tr><td class="s_row">小组图标：</td><td class="s_row"><asp:FileUpload ID="FileUpload1" runat="server" /> <asp:Label ID="OldGroupIcon" runat="server"></asp:Label></td></tr>
  <tr><td class="s_row">小组标签：</td><td class="s_row"><asp:TextBox ID="GroupTags" runat="server" Columns="50"></asp:TextBox> 多个标签用逗号分隔</td></tr>
  <tr><td class="s_row">小组简介：</td><td class="s_row"><asp:TextBox ID="GroupIntro" runat="server" TextMode="MultiLine" Columns="80" Rows="5"></asp:TextBox></td></tr>
  <tr><td class="s_row">关键字：</td><td class="s_row"><asp:TextBox ID="Keywords" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row">描述：</td><td class="s_row"><asp:TextBox ID="Description" runat="server" Columns="50"></asp:TextBox></td></tr>
  <tr><td class="s_row"></td><td class="s_row"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
