<%@ Page Language="C#" Inherits="galdeVel.getUserlist" %>
