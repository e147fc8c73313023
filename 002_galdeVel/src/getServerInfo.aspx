<%@ Page Language="C#" Inherits="galdeVel.getServerInfo" %>
