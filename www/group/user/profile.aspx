<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.user_profile" %>
