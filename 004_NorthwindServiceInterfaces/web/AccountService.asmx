<%@ WebService Language="C#" Class="Northwind.ServiceInterfaces.AccountService" %>
