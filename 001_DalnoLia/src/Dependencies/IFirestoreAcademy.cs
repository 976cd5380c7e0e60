/*
 * Declares listing the available academies as strings, plus parameterless insert and delete that
 * each return a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreAcademy
    {
        Task<List<string>> ReadAvailableAcademies();
        Task<bool> Insert();
        Task<bool> Delete();
    }
}
