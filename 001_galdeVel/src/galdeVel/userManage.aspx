<%@ Page Language="C#" Inherits="galdeVel.userManage" %>
