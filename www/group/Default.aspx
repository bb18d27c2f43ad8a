<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.Install._Default" %>
