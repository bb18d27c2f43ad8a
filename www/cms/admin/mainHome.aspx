<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_mainHome" %>
