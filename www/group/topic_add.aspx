<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.topic_add" %>
