<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_System_SysConfig" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>博客设置</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle">博客设置</td></tr>
  <tr><td class="srow" width="100">博客名称：</td><td class="srow"><asp:TextBox ID="SiteTitle" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td class="srow">副标题：</td><td class="srow"><asp:TextBox ID="SubTitle" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td class="srow">博客网址：</td><td class="srow"><asp:TextBox ID="SiteUrl" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td class="srow">关键词：</td><td class="srow"><asp:TextBox ID="SiteKey" runat="server" Width="400"></asp:TextBox> 用“,”分隔</td></tr>
  <tr><td class="srow">描述：</td><td class="srow"><asp:TextBox ID="SiteDes" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td class="srow">文章路径：</td><td class="srow"><asp:TextBox ID="ModelPost" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">页面路径：</td><td class="srow"><asp:TextBox ID="ModelPage" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">分类路径：</td><td class="srow"><asp:TextBox ID="ModelCategory" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">作者路径：</td><td class="srow"><asp:TextBox ID="ModelUser" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">自动生成：</td><td class="srow"><asp:RadioButton ID="RadioButton1" runat="server" GroupName="CreateAuto" Text="关闭" /> <asp:RadioButton ID="RadioButton2" runat="server" GroupName="CreateAuto" Text="开启" /> 发布文章时同时生成分类、作者页和首页</td></tr>
  <tr><td class="srow">提取图片：</td><td class="srow"><asp:RadioButton ID="RadioButton10" runat="server" GroupName="ExtPic" Text="关闭" /> <asp:RadioButton ID="RadioButton11" runat="server" GroupName="ExtPic" Text="开启" /> 无图片时取内容中第一张图片</td></tr>
  <tr><td class="srow">文章审核：</td><td class="srow"><asp:RadioButton ID="RadioButton3" runat="server" GroupName="PostAudit" Text="关闭" /> <asp:RadioButton ID="RadioButton4" runat="server" GroupName="PostAudit" Text="开启" /> 作者的文章须审核</td></tr>
  <tr><td class="srow">评论审核：</td><td class="srow"><asp:RadioButton ID="RadioButton5" runat="server" GroupName="CommentAudit" Text="关闭" /> <asp:RadioButton ID="RadioButton6" runat="server" GroupName="CommentAudit" Text="开启" /></td></tr>
  <tr><td class="srow">用户注册：</td><td class="srow"><asp:RadioButton ID="RadioButton7" runat="server" GroupName="RegisterType" Text="关闭" /> <asp:RadioButton ID="RadioButton8" runat="server" GroupName="RegisterType" Text="开放" /> <asp:RadioButton ID="RadioButton9" runat="server" GroupName="RegisterType" Text="审核" /></td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
