// Stands in for FirebaseDatabase.net: an in-process JSON tree shared by every client of one database URL.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Firebase.Database.Query;
using Firebase.Database.Streaming;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseClient
    {
        private static readonly ConcurrentDictionary<string, FirebaseTree> Databases = new ConcurrentDictionary<string, FirebaseTree>();

        public FirebaseClient(string baseUrl)
        {
            // No connection is made: every client whose URL matches once trailing slashes are
            // trimmed shares one in-memory tree, so a URL with and without a trailing slash reach
            // the same data, unlike FirebaseDatabase.net, which talks to the server.
            Tree = Databases.GetOrAdd(baseUrl.TrimEnd('/'), _ => new FirebaseTree());
        }

        internal FirebaseTree Tree { get; }

        public ChildQuery Child(string resourceName)
        {
            return new ChildQuery(this, resourceName.Trim('/').Split('/'));
        }
    }

    public class FirebaseObject<T>
    {
        public FirebaseObject(string key, T obj)
        {
            Key = key;
            Object = obj;
        }

        public string Key { get; }

        public T Object { get; }
    }

    // The database: one JSON tree; listeners see the children of their node change.
    internal class FirebaseTree
    {
        private const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        private readonly JObject root = new JObject();
        private readonly List<(string[] Path, Action<string, JToken> Changed)> listeners = new List<(string[], Action<string, JToken>)>();
        private long lastPushTime;
        private readonly int[] lastRandom = new int[12];

        // A push id: 8 characters of the time in ms, then 12 random ones, counted up within one ms, so ids sort by time.
        public string NewPushKey()
        {
            lock (root)
            {
                var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                if (now == lastPushTime)
                {
                    var i = 11;
                    for (; i >= 0 && lastRandom[i] == 63; i--)
                    {
                        lastRandom[i] = 0;
                    }
                    if (i >= 0)
                    {
                        lastRandom[i]++;
                    }
                }
                else
                {
                    for (var i = 0; i < 12; i++)
                    {
                        lastRandom[i] = RandomNumberGenerator.GetInt32(64);
                    }
                }
                lastPushTime = now;
                var key = new char[20];
                for (var i = 7; i >= 0; i--, now /= 64)
                {
                    key[i] = PushChars[(int)(now % 64)];
                }
                for (var i = 0; i < 12; i++)
                {
                    key[8 + i] = PushChars[lastRandom[i]];
                }
                return new string(key);
            }
        }

        // Sets the node at path to value (null deletes it) and tells the listeners whose children changed.
        public void Set(string[] path, JToken value)
        {
            var events = new List<(Action<string, JToken>, string, JToken)>();
            lock (root)
            {
                var affected = listeners.Where(l => IsPrefix(l.Path, path) || IsPrefix(path, l.Path))
                    .Select(l => (l, Before: (Find(l.Path) as JObject)?.DeepClone() as JObject)).ToList();
                var parent = root;
                for (var i = 0; i < path.Length - 1; i++)
                {
                    if (!(parent[path[i]] is JObject next))
                    {
                        if (value == null)
                        {
                            break;
                        }
                        next = new JObject();
                        parent[path[i]] = next;
                    }
                    parent = next;
                }
                if (value == null)
                {
                    Find(path)?.Parent?.Remove();
                }
                else
                {
                    parent[path[path.Length - 1]] = value.DeepClone();
                }
                foreach (var (listener, before) in affected)
                {
                    var after = Find(listener.Path) as JObject;
                    var keys = (before?.Properties().Select(p => p.Name) ?? Enumerable.Empty<string>())
                        .Union(after?.Properties().Select(p => p.Name) ?? Enumerable.Empty<string>());
                    foreach (var key in keys.Where(k => !JToken.DeepEquals(before?[k], after?[k])))
                    {
                        events.Add((listener.Changed, key, after?[key]?.DeepClone()));
                    }
                }
                // Calls under the lock only queue the event (see AsObservable), so each listener gets them in order.
                foreach (var (changed, key, child) in events)
                {
                    changed(key, child);
                }
            }
        }

        // Gives the listener the node's present children, then every change of a child.
        public IDisposable Listen(string[] path, Action<string, JToken> changed)
        {
            lock (root)
            {
                if (Find(path) is JObject node)
                {
                    foreach (var child in node.Properties().OrderBy(p => p.Name, StringComparer.Ordinal))
                    {
                        changed(child.Name, child.Value.DeepClone());
                    }
                }
                var listener = (path, changed);
                listeners.Add(listener);
                return Disposable.Create(() =>
                {
                    lock (root)
                    {
                        listeners.Remove(listener);
                    }
                });
            }
        }

        private JToken Find(string[] path)
        {
            JToken node = root;
            foreach (var name in path)
            {
                node = (node as JObject)?[name];
            }
            return node;
        }

        private static bool IsPrefix(string[] prefix, string[] path)
        {
            return prefix.Length <= path.Length && prefix.SequenceEqual(path.Take(prefix.Length));
        }
    }
}

namespace Firebase.Database.Query
{
    public class ChildQuery
    {
        internal ChildQuery(FirebaseClient client, string[] path)
        {
            Client = client;
            Path = path;
        }

        public FirebaseClient Client { get; }

        internal string[] Path { get; }

        public Task DeleteAsync()
        {
            Client.Tree.Set(Path, null);
            return Task.CompletedTask;
        }

        public IObservable<FirebaseEvent<T>> AsObservable<T>()
        {
            return Observable.Create<FirebaseEvent<T>>(observer =>
            {
                // Events arrive off the caller's thread, in order, as from the database's stream.
                var queue = new Subject<FirebaseEvent<T>>();
                var delivery = queue.ObserveOn(TaskPoolScheduler.Default).Subscribe(observer);
                // A deleted child arrives with Object set to default(T), and FirebaseEvent has no
                // EventType in this stub, unlike FirebaseDatabase.net, which marks removals as
                // FirebaseEventType.Delete.
                var listening = Client.Tree.Listen(Path, (key, value) => queue.OnNext(new FirebaseEvent<T>(key, value == null ? default(T) : value.ToObject<T>())));
                return new CompositeDisposable(listening, delivery);
            });
        }
    }

    public static class QueryExtensions
    {
        /// <summary>
        /// generateKeyOffline is ignored: the key is always made locally, unlike
        /// FirebaseDatabase.net, where false lets the server assign it.
        /// </summary>
        public static Task<FirebaseObject<T>> PostAsync<T>(this ChildQuery query, T obj, bool generateKeyOffline = true)
        {
            var key = query.Client.Tree.NewPushKey();
            query.Client.Tree.Set(query.Path.Concat(new[] { key }).ToArray(), JToken.Parse(JsonConvert.SerializeObject(obj)));
            return Task.FromResult(new FirebaseObject<T>(key, obj));
        }
    }
}

namespace Firebase.Database.Streaming
{
    public class FirebaseEvent<T> : FirebaseObject<T>
    {
        public FirebaseEvent(string key, T obj)
            : base(key, obj)
        {
        }
    }
}
