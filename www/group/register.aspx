<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.register" %>
