/*
 * Stores the squad's player records in Firestore and mirrors them in Constants.TeamMembers, keyed
 * by player ID. Player documents live in a Players collection under a fixed team document of the
 * season. That path is nested under Academy/{academy} when Constants.Academy is not empty. Four
 * list fields are each stored as one string separated by '§': Insert writes a lone "§", Update
 * writes the joined set with a trailing '§', and OnComplete splits the string back into a HashSet.
 * ReadAllPlayers starts a query with this object as listener and polls a flag that OnComplete
 * sets. Name1, Name2 and IsPlayer are not stored; they are derived again on insert, update and
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Xamarin.Forms;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using Java.Util;
using DalnoLia.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestorePlayer))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestorePlayer : Java.Lang.Object, IFirestorePlayer, IOnCompleteListener
    {
        /// <summary>
        /// Reset by ReadAllPlayers and set by OnComplete; the polling loop ends as soon as it turns
        /// true.
        /// </summary>
        private bool hasReadPlayers = false;

        public async Task<bool> Delete(PlayerFirebase playerFirebase)
        {
            try
            {
                DocumentReference playerReference;
                if (Constants.Academy == "")
                    playerReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Document(playerFirebase.ID);
                else
                    playerReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Document(playerFirebase.ID);
                // Only the Firestore document is deleted, and the call is not awaited. The entry
                // in Constants.TeamMembers is left as it is.
                playerReference.Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> Insert(PlayerFirebase playerFirebase)
        {
            try
            {
                // A new player starts with the empty list form "§" and a stored match count of 0,
                // whatever the object's own sets hold.
                var data = new Dictionary<string, Java.Lang.Object>
                {
                    { "id", playerFirebase.ID },
                    { "image", playerFirebase.Image },
                    { "name", playerFirebase.Name },
                    { "position", playerFirebase.Position },
                    { "number", playerFirebase.Number },

                    { "presentTrainingsList", "§" },
                    { "undefiniedTrainingsList", "§" },
                    { "absentTrainingsList", "§" },

                    { "matchesList", "§" },

                    { "numberOfGoals", playerFirebase.NumberOfGoals },
                    { "numberOfAssists", playerFirebase.NumberOfAssists },
                    { "numberOfMatches", 0 },
                    { "numberOfMatchesInSquad", playerFirebase.NumberOfMatchesInSquad },
                    { "numberOfMinutes", playerFirebase.NumberOfMinutes },
                    { "numberOfRedCards", playerFirebase.NumberOfRedCards },
                    { "numberOfYellowCards", playerFirebase.NumberOfYellowCards },

                    { "stillInTheTeam", playerFirebase.StillInTheTeam },
                    { "isAdmin", playerFirebase.IsAdmin },
                    { "email", playerFirebase.Email },
                    { "password", playerFirebase.Password },
                    { "phoneNumber", playerFirebase.PhoneNumber }
                };

                // The name is split at the first space: "Ann Lee" gives Name1 "Ann" and Name2
                // "Lee", and "A B C" gives "A" and "B C". With no space, IndexOf returns -1 and
                // Substring throws; the empty catch then leaves Name1 and Name2 unchanged.
                try
                {
                    playerFirebase.Name1 = playerFirebase.Name.Substring(0, playerFirebase.Name.IndexOf(' '));
                    playerFirebase.Name2 = playerFirebase.Name.Substring(playerFirebase.Name.IndexOf(' ') + 1);
                }
                catch
                {
                }
                // IsPlayer is derived from the position each time rather than stored.
                playerFirebase.IsPlayer = HelpFunctions.CheckIfPlayer(playerFirebase.Position);

                // The ID must already be set, because it is both the cache key and the document
                // name; an existing entry with that ID is replaced.
                Constants.TeamMembers[playerFirebase.ID] = playerFirebase;

                DocumentReference playerReference;
                if (Constants.Academy == "")
                    playerReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Document(playerFirebase.ID);
                else
                    playerReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Document(playerFirebase.ID);
                // Set replaces the whole document, and it is not awaited, so true means only that
                // the write was issued.
                playerReference.Set(new HashMap(data));

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // On a failed query nothing in TeamMembers changes, but the flag below is still set.
            if (task.IsSuccessful)
            {
                var querySnapshot = (QuerySnapshot)task.Result;

                foreach (var document in querySnapshot.Documents)
                {
                    // There is no per-document guard here. A document missing any of these fields
                    // throws out of OnComplete before the flag is set, so ReadAllPlayers waits its
                    // full loop.
                    var playerFirebase = new PlayerFirebase()
                    {
                        ID = document.Id,

                        Image = document.Get("image").ToString(),
                        Name = document.Get("name").ToString(),
                        Position = document.Get("position").ToString(),
                        Number = document.Get("number").ToString(),

                        StillInTheTeam = (int)document.Get("stillInTheTeam"),
                        IsAdmin = (int)document.Get("isAdmin"),
                        Email = document.Get("email").ToString(),
                        Password = document.Get("password").ToString(),

                        NumberOfGoals = (int)document.Get("numberOfGoals"),
                        NumberOfAssists = (int)document.Get("numberOfAssists"),
                        NumberOfMatchesInSquad = (int)document.Get("numberOfMatchesInSquad"),
                        NumberOfMinutes = (int)document.Get("numberOfMinutes"),
                        NumberOfRedCards = (int)document.Get("numberOfRedCards"),
                        NumberOfYellowCards = (int)document.Get("numberOfYellowCards"),

                        PhoneNumber = document.Get("phoneNumber").ToString()
                    };

                    var presentTrainings = document.Get("presentTrainingsList").ToString();
                    // RemoveEmptyEntries turns the stored "§" into an empty set, and "t1§t2§" into
                    // {"t1", "t2"}. Duplicate entries collapse into one.
                    playerFirebase.PresentTrainingsSet = new HashSet<string>(presentTrainings.Split('§', StringSplitOptions.RemoveEmptyEntries).ToList());

                    var undefinedTrainings = document.Get("undefiniedTrainingsList").ToString();
                    // The key keeps its stored spelling; it must be identical in Insert, Update
                    // and here.
                    playerFirebase.UndefiniedTrainingsSet = new HashSet<string>(undefinedTrainings.Split('§', StringSplitOptions.RemoveEmptyEntries).ToList());

                    var absentTrainings = document.Get("absentTrainingsList").ToString();
                    playerFirebase.AbsentTrainingsSet = new HashSet<string>(absentTrainings.Split('§', StringSplitOptions.RemoveEmptyEntries).ToList());

                    var matches = document.Get("matchesList").ToString();
                    playerFirebase.MatchesSet = new HashSet<string>(matches.Split('§', StringSplitOptions.RemoveEmptyEntries).ToList());

                    // A blank image falls back to a fixed default file name.
                    if (string.IsNullOrWhiteSpace(playerFirebase.Image))
                        playerFirebase.Image = "noImage.png";

                    try
                    {
                        playerFirebase.Name1 = playerFirebase.Name.Substring(0, playerFirebase.Name.IndexOf(' '));
                        playerFirebase.Name2 = playerFirebase.Name.Substring(playerFirebase.Name.IndexOf(' ') + 1);
                    }
                    catch
                    {
                    }

                    playerFirebase.IsPlayer = HelpFunctions.CheckIfPlayer(playerFirebase.Position);

                    // The cache is never cleared, so players that are absent from the query result
                    // stay in TeamMembers.
                    Constants.TeamMembers[playerFirebase.ID] = playerFirebase;
                }
            }

            hasReadPlayers = true;
        }

        public async System.Threading.Tasks.Task ReadAllPlayers()
        {
            // The flag is cleared before the query starts, so a flag left over from an earlier
            // read cannot end this wait early.
            hasReadPlayers = false;
            if (Constants.Academy == "")
                FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Get().AddOnCompleteListener(this);
            else
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Get().AddOnCompleteListener(this);

            // The loop waits at most 50 × 100 ms, about 5 seconds; after that it returns whether
            // or not OnComplete has run.
            for (int i = 0; i < 50; ++i)
            {
                await System.Threading.Tasks.Task.Delay(100);

                if (hasReadPlayers)
                    break;
            }
        }

        public async Task<bool> Update(PlayerFirebase playerFirebase)
        {
            // Update has no try block, so an exception (for example a null set) reaches the
            // caller. The only value it returns is true.
            var data = new Dictionary<string, Java.Lang.Object>
            {
                { "id", playerFirebase.ID },
                { "image", playerFirebase.Image },
                { "name", playerFirebase.Name },
                { "position", playerFirebase.Position },
                { "number", playerFirebase.Number },

                { "presentTrainingsList", string.Join("§", playerFirebase.PresentTrainingsSet.ToList()) + '§' },
                { "undefiniedTrainingsList", string.Join("§", playerFirebase.UndefiniedTrainingsSet.ToList()) + '§' },
                { "absentTrainingsList", string.Join("§", playerFirebase.AbsentTrainingsSet.ToList()) + '§' },

                { "matchesList", string.Join("§", playerFirebase.MatchesSet.ToList()) + '§' },

                { "numberOfGoals", playerFirebase.NumberOfGoals },
                { "numberOfAssists", playerFirebase.NumberOfAssists },
                { "numberOfMatches", playerFirebase.MatchesSet.Count() },
                { "numberOfMatchesInSquad", playerFirebase.NumberOfMatchesInSquad },
                { "numberOfMinutes", playerFirebase.NumberOfMinutes },
                { "numberOfRedCards", playerFirebase.NumberOfRedCards },
                { "numberOfYellowCards", playerFirebase.NumberOfYellowCards },

                { "stillInTheTeam", playerFirebase.StillInTheTeam },
                { "isAdmin", playerFirebase.IsAdmin },
                { "email", playerFirebase.Email },
                { "password", playerFirebase.Password },
                { "phoneNumber", playerFirebase.PhoneNumber }
            };

            try
            {
                playerFirebase.Name1 = playerFirebase.Name.Substring(0, playerFirebase.Name.IndexOf(' '));
                playerFirebase.Name2 = playerFirebase.Name.Substring(playerFirebase.Name.IndexOf(' ') + 1);
            }
            catch
            {
            }
            playerFirebase.IsPlayer = HelpFunctions.CheckIfPlayer(playerFirebase.Position);
            DocumentReference playerReference;
            if (Constants.Academy == "")
                playerReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Document(playerFirebase.ID);
            else
                playerReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Players").Document(playerFirebase.ID);
            // Set replaces the whole document, so any field left out of data would be removed from
            // the store. The call is not awaited.
            playerReference.Set(new HashMap(data));
            return true;
        }
    }
}
