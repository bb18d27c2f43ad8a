<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.active" %>
<!DOCTYPE html>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>帐号激活</title></head>
<body><p>激活链接无效或已过期。</p><p><a href="/">返回首页</a></p></body>
</html>
