<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_System_SConfig" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>网站设置</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">网站设置</div>
<table class="ftable">
<tr><td>网站地址：</td><td><asp:TextBox ID="SiteUrl" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td>网站名称：</td><td><asp:TextBox ID="SiteName" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td>关 键 词：</td><td><asp:TextBox ID="SiteKey" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td>网站描述：</td><td><asp:TextBox ID="SiteDes" runat="server" TextMode="MultiLine" Rows="3" Columns="50"></asp:TextBox></td></tr>
<tr><td>首页模板：</td><td><span id="sIndexTemplate" runat="server"></span></td></tr>
<tr><td>搜索模板：</td><td><span id="sSearchTemplate" runat="server"></span></td></tr>
<tr><td>生成目录：</td><td><asp:TextBox ID="DirInfo" runat="server"></asp:TextBox></td></tr>
<tr><td>内容页规则：</td><td><asp:TextBox ID="ModelInfo" runat="server" Columns="60"></asp:TextBox></td></tr>
<tr><td>单页规则：</td><td><asp:TextBox ID="ModelPage" runat="server" Columns="60"></asp:TextBox></td></tr>
<tr><td>栏目页规则：</td><td><asp:TextBox ID="ModelColumn" runat="server" Columns="60"></asp:TextBox></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
