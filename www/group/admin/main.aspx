<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_main" %>
