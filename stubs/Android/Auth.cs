// Stands in for Xamarin.Firebase.Auth: e-mail and password accounts kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Tasks;

namespace Firebase.Auth
{
    public class FirebaseAuth : Java.Lang.Object
    {
        const string UidCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        static readonly Random random = new Random();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        public static FirebaseAuth Instance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get; private set; }

        // Creates the account and signs it in; fails for an e-mail that already has an account.
        public Task CreateUserWithEmailAndPassword(string email, string password)
        {
            lock (accounts)
            {
                // Only empty input is refused; Firebase also rejects malformed e-mails and
                // passwords under six characters, which this stub accepts.
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                    return new Task(null, new FirebaseAuthException("The email address or password is empty."));
                if (accounts.ContainsKey(email))
                    return new Task(null, new FirebaseAuthException("The email address is already in use by another account."));
                var account = new Account { Password = password, User = new FirebaseUser(NewUid(), email) };
                accounts[email] = account;
                CurrentUser = account.User;
                return new Task(new AuthResult(account.User));
            }
        }

        public Task SignInWithEmailAndPassword(string email, string password)
        {
            lock (accounts)
            {
                // Failures come as plain FirebaseAuthException; Firebase raises its subclasses for
                // an unknown user or a wrong password.
                if (email == null || !accounts.TryGetValue(email, out var account))
                    return new Task(null, new FirebaseAuthException("There is no user record corresponding to this identifier. The user may have been deleted."));
                if (account.Password != password)
                    return new Task(null, new FirebaseAuthException("The password is invalid or the user does not have a password."));
                CurrentUser = account.User;
                return new Task(new AuthResult(account.User));
            }
        }

        // A 28-character id, as Firebase gives its users.
        static string NewUid()
        {
            lock (random)
                return new string(Enumerable.Range(0, 28).Select(_ => UidCharacters[random.Next(UidCharacters.Length)]).ToArray());
        }

        class Account
        {
            public string Password;
            public FirebaseUser User;
        }
    }

    public class FirebaseUser : Java.Lang.Object
    {
        internal FirebaseUser(string uid, string email)
        {
            Uid = uid;
            Email = email;
        }

        public string Uid { get; }
        public string Email { get; }
    }

    public class AuthResult : Java.Lang.Object
    {
        internal AuthResult(FirebaseUser user)
        {
            User = user;
        }

        public FirebaseUser User { get; }
    }

    public class FirebaseAuthException : Java.Lang.Exception
    {
        public FirebaseAuthException(string message) : base(message)
        {
        }
    }
}
