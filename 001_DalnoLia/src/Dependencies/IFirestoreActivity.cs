/*
 * Declares reading a list of activities chosen by an integer index and a tag, and inserting one
 * activity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalnoLia.Models;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreActivity
    {
        Task<List<ActivityFirebase>> ReadActivities(int index, string tag);
        Task<bool> Insert(ActivityFirebase activityFirebase);
    }
}
