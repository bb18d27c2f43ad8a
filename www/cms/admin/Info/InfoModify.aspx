<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_InfoModify" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改文章</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle" id="pTitle" runat="server"></div>
<table class="ftable">
<tr><td>标　　题：</td><td><asp:TextBox ID="Title" runat="server" Columns="50"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><input type="hidden" id="iFontColor" runat="server" /><select onchange="document.getElementById('iFontColor').value=this.value"><option value="">默认颜色</option><option value="#ff0000" style="color:#ff0000">红色</option><option value="#009900" style="color:#009900">绿色</option><option value="#0000ff" style="color:#0000ff">蓝色</option></select></td></tr>
<tr><td>文 件 名：</td><td><asp:TextBox ID="VisitFile" runat="server"></asp:TextBox><asp:Label ID="Label1" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>内　　容：</td><td><asp:TextBox ID="Content" runat="server" TextMode="MultiLine" Rows="12" Columns="80"></asp:TextBox></td></tr>
<tr><td>图　　片：</td><td><asp:FileUpload ID="FileUpload1" runat="server" /><span id="xispic" runat="server"></span><asp:Label ID="OldInfoPic" runat="server" CssClass="hide"></asp:Label></td></tr>
<tr id="iAutoIntro" runat="server"><td>概　　要：</td><td><asp:TextBox ID="Intro" runat="server" TextMode="MultiLine" Rows="3" Columns="50"></asp:TextBox></td></tr>
<tr id="iAutoWords" runat="server"><td>关 键 词：</td><td><asp:TextBox ID="Keywords" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr id="iAutoDes" runat="server"><td>描　　述：</td><td><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Rows="3" Columns="50"></asp:TextBox></td></tr>
<tr><td>作　　者：</td><td><asp:TextBox ID="Author" runat="server"></asp:TextBox></td></tr>
<tr><td>来　　源：</td><td><asp:TextBox ID="CopyFrom" runat="server"></asp:TextBox></td></tr>
<tr><td>发布时间：</td><td><asp:TextBox ID="PubTime" runat="server"></asp:TextBox></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
