/*
 * Keeps the season's trainings in a Firestore "Trainings" collection below a fixed team document,
 * placed under the academy's document when Constants.Academy is not empty. Insert, Update,
 * UpdatePresence and Delete address one training by its ID. ReadAllTrainings clears the shared
 * list and ID set, starts a date-descending query with this object as listener, polls
 * hasReadTrainings, and then publishes the gathered trainings as Constants.Trainings. For each
 * document, OnComplete parses the date, works out the current user's presence icon and whether the
 * training is new, and skips IDs it has already seen.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Firebase.Firestore;
using Firebase.Auth;
using System.Collections.Generic;
using DalnoLia.Models;
using Android.Gms.Tasks;
using Android.Net;
using Android.Runtime;
using System.Linq;
using DalnoLia.Dependencies;
using DalnoLia.Droid;
using DalnoLia.Droid.Dependencies;
using Java.Util;
using DalnoLia.Views;

[assembly: Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreTraining))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreTraining : Java.Lang.Object, IFirestoreTraining, IOnCompleteListener
    {
        /// <summary>
        /// The delete is started but not awaited, so true means only that building and starting it
        /// threw nothing.
        /// </summary>
        public async Task<bool> Delete(string id)
        {
            try
            {
                if (Constants.Academy == "")
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(id).Delete();
                else
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(id).Delete();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public async Task<bool> Insert(TrainingFirebase trainingFirebase)
        {
            try
            {
                // addedTime is stamped with the device's local time in "yyyy.MM.dd.HH.mm";
                // OnComplete compares this value to mark new trainings. Set under
                // trainingFirebase.ID replaces any training already stored with that ID.
                var trainingDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "date", trainingFirebase.Date },
                    { "title", trainingFirebase.Title },
                    { "location", trainingFirebase.Location },
                    { "description", trainingFirebase.Description },
                    { "presents", trainingFirebase.Presents },
                    { "absents", trainingFirebase.Absents },
                    { "addedTime", DateTime.Now.ToString("yyyy.MM.dd.HH.mm") }
                };
                if (Constants.Academy == "")
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingFirebase.ID).Set(new HashMap(trainingDocument));
                else
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingFirebase.ID).Set(new HashMap(trainingDocument));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// hasReadTrainings is the only signal between the listener callback and the polling loop in
        /// ReadAllTrainings.
        /// </summary>
        bool hasReadTrainings = false;
        List<TrainingFirebase> list = new List<TrainingFirebase>();
        /// <summary>
        /// Static, so all instances share it. It holds the IDs added during the current read, so an
        /// ID that repeats within one snapshot is added only once.
        /// </summary>
        public static HashSet<string> trainingsSet = new HashSet<string>();
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                QuerySnapshot documents = (QuerySnapshot)task.Result;
                foreach (DocumentSnapshot document in documents.Documents)
                {
                    TrainingFirebase training = new TrainingFirebase
                    {
                        ID = document.Id,
                        Date = document.Get("date").ToString(),
                        Title = document.Get("title").ToString(),
                        Location = document.Get("location").ToString(),
                        Description = document.Get("description").ToString(),
                        Presents = document.Get("presents").ToString(),
                        Absents = document.Get("absents").ToString(),
                        AddedTime = document.Get("addedTime").ToString()
                    };
                    // Training dates use "yyyy.MM.dd HH:mm", with a space and a colon, unlike
                    // addedTime.
                    try
                    {
                        training.DateDateTime = DateTime.ParseExact(training.Date, "yyyy.MM.dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                        // DateString is the two-digit day and the month name, and TimeString is
                        // the hour and minute, both formatted in the device's current culture.
                        training.DateString = training.DateDateTime.ToString("dd MMMM");
                        training.TimeString = training.DateDateTime.ToString("HH:mm");
                    }
                    catch
                    {
                        // A date in any other shape is placed at noon today and shown without a
                        // date or time, as team matches are.
                        training.DateDateTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 12, 0, 0);
                        training.DateString = "";
                        training.TimeString = "";
                    }
                    // Presents and Absents are strings searched by substring, so the user counts
                    // as present whenever their ID appears anywhere in Presents. Presence is
                    // checked before absence.
                    if (training.Presents.Contains(User.playerFirebase.ID)) training.PlayerPresence = "tick.png";
                    else if (training.Absents.Contains(User.playerFirebase.ID)) training.PlayerPresence = "crossed.png";
                    else training.PlayerPresence = "nothing.png";

                    // A training is new when its addedTime string sorts after
                    // User.lastTrainingsOpenedTime. This works as a time comparison when both
                    // values use the zero-padded, year-first format.
                    if (string.Compare(training.AddedTime, User.lastTrainingsOpenedTime) > 0)
                        training.IsNew = true;

                    // Month groups trainings by month name and year. A training with an unreadable
                    // date falls into the current month.
                    training.Month = training.DateDateTime.ToString("MMMM yyyy");
                    if (!trainingsSet.Contains(training.ID))
                    {
                        list.Add(training);
                        trainingsSet.Add(training.ID);
                    }
                }
            }
            hasReadTrainings = true;
        }
        /// <summary>
        /// Calls must not overlap, because they share the list, the static ID set and the flag.
        /// </summary>
        public async System.Threading.Tasks.Task ReadAllTrainings()
        {
            hasReadTrainings = false;
            list.Clear();
            trainingsSet.Clear();
            if (Constants.Academy == "")
                FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").OrderBy("date", Query.Direction.Descending).Get().AddOnCompleteListener(this);
            else
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").OrderBy("date", Query.Direction.Descending).Get().AddOnCompleteListener(this);

            // Up to 50 waits of 100 ms. If the callback is late, the trainings gathered so far,
            // possibly none, still replace Constants.Trainings below.
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadTrainings) break;
            }
            try
            {
                // Sorts by the raw Date string, which for "yyyy.MM.dd HH:mm" values puts the
                // newest first. Any exception here leaves the previous Constants.Trainings in
                // place.
                Constants.Trainings = new HashSet<TrainingFirebase>(list.OrderByDescending(x => x.Date).ToList());
            }
            catch { }
        }
        /// <summary>
        /// Sends only the two attendance fields, so the training's other stored fields are left as
        /// they are.
        /// </summary>
        public async Task<bool> UpdatePresence(TrainingFirebase trainingFirebase)
        {
            Dictionary<string, Java.Lang.Object> trainingDocument = new Dictionary<string, Java.Lang.Object>()
            {
                { "presents", trainingFirebase.Presents },
                { "absents", trainingFirebase.Absents }
            };
            return updateTraining(trainingDocument, trainingFirebase);
        }
        /// <summary>
        /// Sends back the AddedTime the training was read with, so an edit does not change when it
        /// counts as new.
        /// </summary>
        public async Task<bool> Update(TrainingFirebase trainingFirebase)
        {
            Dictionary<string, Java.Lang.Object> trainingDocument = new Dictionary<string, Java.Lang.Object>()
            {
                { "date", trainingFirebase.Date },
                { "title", trainingFirebase.Title },
                { "location", trainingFirebase.Location },
                { "description", trainingFirebase.Description },
                { "presents", trainingFirebase.Presents },
                { "absents", trainingFirebase.Absents },
                { "addedTime", trainingFirebase.AddedTime },
            };
            return updateTraining(trainingDocument, trainingFirebase);
        }

        /// <summary>
        /// Used by both updates. Update changes only the given fields of the existing document and
        /// is not awaited, so this returns true once the call is started, and any exception thrown
        /// while starting it reaches the caller.
        /// </summary>
        bool updateTraining(Dictionary<string, Java.Lang.Object> trainingDocument, TrainingFirebase trainingFirebase)
        {
            DocumentReference trainingReference;
            if (Constants.Academy == "")
                trainingReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingFirebase.ID);
            else
                trainingReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingFirebase.ID);
            trainingReference.Update(trainingDocument);
            return true;
        }
    }
}
