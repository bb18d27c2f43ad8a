<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.register" %>
