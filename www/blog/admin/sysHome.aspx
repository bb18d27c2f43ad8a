<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_sysHome" %>
