<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.search" %>
