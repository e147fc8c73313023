<%@ Page Language="C#" Inherits="galdeVel.archiveManager" %>
