<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.Install._Default" %>
