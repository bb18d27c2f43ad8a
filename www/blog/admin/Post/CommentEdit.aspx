<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_CommentEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>编辑评论</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle" id="ftitle" runat="server"></td></tr>
  <tr><td class="srow" width="100">昵称：</td><td class="srow"><asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
  <tr><td class="srow">评论：</td><td class="srow"><asp:TextBox ID="Content" runat="server" TextMode="MultiLine" Rows="6" Width="600"></asp:TextBox></td></tr>
  <tr><td class="srow">回复：</td><td class="srow"><asp:TextBox ID="ReplyContent" runat="server" TextMode="MultiLine" Rows="6" Width="600"></asp:TextBox></td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
