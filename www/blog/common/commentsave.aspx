<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.common_commentsave" %>
