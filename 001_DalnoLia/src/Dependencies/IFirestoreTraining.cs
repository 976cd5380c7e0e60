/*
 * Declares reading all trainings, inserting and updating a training, updating only its presence,
 * and deleting a training by its id string rather than the record.
 */
using System.Threading.Tasks;
using DalnoLia.Models;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreTraining
    {
        Task ReadAllTrainings();
        Task<bool> Insert(TrainingFirebase trainingFirebase);
        Task<bool> Update(TrainingFirebase trainingFirebase);
        Task<bool> UpdatePresence(TrainingFirebase trainingFirebase);
        Task<bool> Delete(string id);
    }
}
