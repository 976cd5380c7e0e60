/*
 * Declares private chat access: reading messages for an id and an integer index, reading the last
 * messages, and inserting a message under an id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalnoLia.Models;

namespace DalnoLia.Dependencies
{
    public interface IFirestorePrivateChats
    {
        Task<List<MessageFirebase>> ReadMessages(string id, int index);
        Task<List<LastMessageFirebase>> ReadLastMessages();
        Task<bool> Insert(string id, MessageFirebase messageFirebase);
    }
}
