<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.Install.Install_step4" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Lorvobex Blog 安装向导 - 创始人帐号</title>
</head>
<body style="font-size:12px">
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:60px">
  <tr><td colspan="2"><h2>第四步：创始人帐号</h2></td></tr>
  <tr><td colspan="2">创始人用邮箱和密码登录后台 /admin/。</td></tr>
  <tr><td width="120">登录邮箱：</td><td><asp:TextBox ID="UserName" runat="server"></asp:TextBox>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="UserName" ErrorMessage="请输入登录邮箱"></asp:RequiredFieldValidator>
    <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="UserName" ValidationExpression="^[\w.+-]+@[\w-]+(\.[\w-]+)+$" ErrorMessage="请输入正确的邮箱格式"></asp:RegularExpressionValidator></td></tr>
  <tr><td>登录密码：</td><td><asp:TextBox ID="UserPass1" runat="server" TextMode="Password"></asp:TextBox>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="UserPass1" ErrorMessage="请输入密码"></asp:RequiredFieldValidator>
    <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="UserPass1" ValidationExpression="^.{6,20}$" ErrorMessage="请输入6～20位密码"></asp:RegularExpressionValidator></td></tr>
  <tr><td>确认密码：</td><td><asp:TextBox ID="UserPass2" runat="server" TextMode="Password"></asp:TextBox>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="UserPass2" ErrorMessage="请再次输入密码"></asp:RequiredFieldValidator>
    <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="UserPass2" ControlToCompare="UserPass1" ErrorMessage="两次密码不一致"></asp:CompareValidator></td></tr>
  <tr><td>昵称：</td><td><asp:TextBox ID="NickName" runat="server"></asp:TextBox></td></tr>
  <tr><td></td><td><asp:CheckBox ID="CheckBox1" runat="server" Text="安装测试数据（测试栏目、文章、页面和评论）" /></td></tr>
  <tr><td></td><td style="height:40px"><asp:Button ID="Button1" runat="server" Text="开始安装" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
