<%@ Page Language="C#" Inherits="galdeVel.jobDeviceManager" %>
