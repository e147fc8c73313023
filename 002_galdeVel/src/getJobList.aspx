<%@ Page Language="C#" Inherits="galdeVel.getJobList" %>
