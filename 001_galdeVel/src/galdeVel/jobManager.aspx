<%@ Page Language="C#" Inherits="galdeVel.jobManager" %>
