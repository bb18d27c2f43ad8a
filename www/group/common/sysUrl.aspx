<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.common_sysUrl" %>
