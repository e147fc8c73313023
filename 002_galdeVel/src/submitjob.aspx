<%@ Page Language="C#" Inherits="galdeVel.submitJob" %>
