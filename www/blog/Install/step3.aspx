<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.Install.Install_step3" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Lorvobex Blog 安装向导 - 数据库设置</title>
</head>
<body style="font-size:12px">
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:60px">
  <tr><td colspan="2"><h2>第三步：数据库设置</h2></td></tr>
  <tr><td colspan="2">请填写 SQL Server 的连接信息，数据库须已存在。</td></tr>
  <tr><td width="120">数据库名称：</td><td><asp:TextBox ID="SqlName" runat="server"></asp:TextBox>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SqlName" ErrorMessage="请输入数据库名称"></asp:RequiredFieldValidator></td></tr>
  <tr><td>数据库用户：</td><td><asp:TextBox ID="SqlUsername" runat="server"></asp:TextBox>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="SqlUsername" ErrorMessage="请输入数据库用户"></asp:RequiredFieldValidator></td></tr>
  <tr><td>数据库密码：</td><td><asp:TextBox ID="SqlPassword" runat="server" TextMode="Password"></asp:TextBox>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="SqlPassword" ErrorMessage="请输入数据库密码"></asp:RequiredFieldValidator></td></tr>
  <tr><td>数据库地址：</td><td><asp:TextBox ID="SqlIP" runat="server" Text="127.0.0.1"></asp:TextBox>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="SqlIP" ErrorMessage="请输入数据库地址"></asp:RequiredFieldValidator></td></tr>
  <tr><td></td><td style="height:40px"><asp:Button ID="Button1" runat="server" Text="下一步" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
