<%@ Page Language="C#" Inherits="galdeVel.GetDiskObjList" %>
