using System;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenteRio.Tests
{
    /// <summary>
    /// Starts the stand-in server once on 127.0.0.1:80 for every test class in the collection.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string Url = "http://127.0.0.1";
        public const string User = "test-user";
        public const string Pass = "test-password";

        private readonly WebApplication Server;

        public StandInFixture()
        {
            Server = BridarioStandIn.StandIn.Build(new[] { "--urls", "http://127.0.0.1:80", "--username", User, "--password", Pass });
            Server.StartAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Creates a list through the library and returns its id.
        /// </summary>
        public static int NewList(string name)
        {
            Lists.Lists list = new Lists.Lists { URL = Url, Username = User, Password = Pass, ListName = name };
            list.CreateList();
            return list.ReturnData[0].ListId.Value;
        }

        /// <summary>
        /// Subscribes a contact's e-mail channel to a list through the library.
        /// </summary>
        public static void Subscribe(int listId, int contactId, ListContacts.ListContacts.StatusValues status)
        {
            new ListContacts.ListContacts { URL = Url, Username = User, Password = Pass, ListID = listId, ContactID = contactId, EmailStatus = status }.CreateListSubscription();
        }
    }

    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
