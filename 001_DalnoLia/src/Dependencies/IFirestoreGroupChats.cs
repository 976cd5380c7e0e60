/*
 * Declares reading group chat messages given an integer index, and inserting a single message into
 * the group chat.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalnoLia.Models;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreGroupChats
    {
        Task<List<MessageFirebase>> ReadMessages(int index);
        Task<bool> Insert(MessageFirebase messageFirebase);
    }
}
