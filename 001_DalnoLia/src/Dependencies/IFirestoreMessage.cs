/*
 * Declares reading and inserting messages, where both calls are addressed by the same two strings,
 * training_preparations_comments and trainingMatchId.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalnoLia.Models;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreMessage
    {
        Task<List<MessageFirebase>> ReadMessages(string training_preparations_comments, string trainingMatchId);
        Task<bool> Insert(string training_preparations_comments, string trainingMatchId, MessageFirebase messageFirebase);
    }
}
