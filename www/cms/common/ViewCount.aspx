<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.common_ViewCount" %>
