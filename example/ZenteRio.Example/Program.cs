using System;
using ZenteRio.Lists;

// Creates a list, reads it back and prints what came back. Arguments: base URL, username, password
// (defaults: the stand-in started with the README's command).
string url = args.Length > 0 ? args[0] : "http://127.0.0.1";
string username = args.Length > 1 ? args[1] : "demo";
string password = args.Length > 2 ? args[2] : "demo-password";

Lists create = new Lists { URL = url, Username = username, Password = password, ListName = "Example list", ListOwnerEmail = "owner@example.com" };
Console.WriteLine("CreateList: " + create.CreateList());
Console.WriteLine("Status: " + create.TransactionStatus);
if (create.ReturnData.Count == 0)
{
    return;
}

Lists read = new Lists { URL = url, Username = username, Password = password, ListId = create.ReturnData[0].ListId };
read.GetList();
Lists list = read.ReturnData[0];
Console.WriteLine($"GetList: id {list.ListId}, name {list.ListName}, owner {list.ListOwnerEmail}, hash {list.Hash}, e-mail contacts {list.EmailContacts}");
