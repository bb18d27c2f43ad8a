<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_PostEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>编辑文章</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle" id="ftitle" runat="server"></td></tr>
  <tr><td class="srow" width="100">分类：</td><td class="srow" id="sCategoryID" runat="server"></td></tr>
  <tr><td class="srow">标题：</td><td class="srow"><asp:TextBox ID="Title" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td class="srow">别名：</td><td class="srow"><asp:TextBox ID="VisitFile" runat="server" Width="220"></asp:TextBox> <asp:Label ID="Label2" runat="server" CssClass="swa"></asp:Label></td></tr>
  <tr><td class="srow">图片：</td><td class="srow"><asp:FileUpload ID="FileUpload1" runat="server" /> <span id="xispic" runat="server"></span> <asp:Label ID="OldPicPath" runat="server"></asp:Label></td></tr>
  <tr><td class="srow">摘要：</td><td class="srow"><asp:TextBox ID="Intro" runat="server" TextMode="MultiLine" Rows="4" Width="600"></asp:TextBox></td></tr>
  <tr><td class="srow">内容：</td><td class="srow"><asp:TextBox ID="Content" runat="server" TextMode="MultiLine" Rows="16" Width="600"></asp:TextBox></td></tr>
  <tr><td class="srow">标签：</td><td class="srow"><asp:TextBox ID="Keywords" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td class="srow">描述：</td><td class="srow"><asp:TextBox ID="Description" runat="server" Width="600"></asp:TextBox></td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
