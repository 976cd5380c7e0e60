// Stands in for Xamarin.Firebase.Firestore: a small document database in memory (collections, documents, sub-collections by path; queries).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Gms.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Firestore
{
    public class FirebaseFirestore : Java.Lang.Object
    {
        const string SeedSetting = "DALNOLIA_FIRESTORE";
        const string CollectionsKey = "__collections__";

        static readonly object instanceLock = new object();
        static FirebaseFirestore instance;

        // Every read and write of this database holds this lock.
        internal readonly object Gate = new object();
        internal readonly DocumentNode Root = new DocumentNode();

        // At first use the database holds the JSON file the setting DALNOLIA_FIRESTORE names, if it is set.
        public static FirebaseFirestore Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        var seed = Environment.GetEnvironmentVariable(SeedSetting);
                        instance = new FirebaseFirestore();
                        if (!string.IsNullOrEmpty(seed))
                            instance.LoadJson(File.ReadAllText(seed));
                    }
                    return instance;
                }
            }
        }

        // Replaces the whole database with the documents of a JSON seed (null: an empty database). A seed maps collection
        // names to documents by id; a document maps field names to values, and its key "__collections__" to its sub-collections.
        public static void Load(string json)
        {
            var database = new FirebaseFirestore();
            if (!string.IsNullOrEmpty(json))
                database.LoadJson(json);
            lock (instanceLock)
                instance = database;
        }

        public CollectionReference Collection(string collectionPath) => new CollectionReference(this, Path.Parse(collectionPath, null, true));

        void LoadJson(string json)
        {
            LoadCollections(Root, JObject.Parse(json));
        }

        static void LoadCollections(DocumentNode parent, JObject collections)
        {
            foreach (var collection in collections.Properties())
            {
                foreach (var document in ((JObject)collection.Value).Properties())
                {
                    var node = parent.Child(collection.Name, document.Name);
                    node.Fields = new Dictionary<string, object>();
                    foreach (var field in ((JObject)document.Value).Properties())
                    {
                        if (field.Name == CollectionsKey)
                            LoadCollections(node, (JObject)field.Value);
                        else
                            node.Fields[field.Name] = FromJson((JValue)field.Value);
                    }
                }
            }
        }

        static object FromJson(JValue value)
        {
            switch (value.Type)
            {
                case JTokenType.Integer:
                    return Convert.ToInt64(value.Value);
                case JTokenType.Float:
                    return Convert.ToDouble(value.Value);
                default:
                    return value.Value;
            }
        }
    }

    public class FirebaseFirestoreException : Java.Lang.Exception
    {
        public FirebaseFirestoreException(string message) : base(message)
        {
        }
    }

    // A document: its fields (null while the document does not exist) and its sub-collections.
    internal class DocumentNode
    {
        public Dictionary<string, object> Fields;
        public readonly Dictionary<string, Dictionary<string, DocumentNode>> Collections = new Dictionary<string, Dictionary<string, DocumentNode>>();

        public DocumentNode Child(string collection, string id)
        {
            if (!Collections.TryGetValue(collection, out var documents))
                Collections[collection] = documents = new Dictionary<string, DocumentNode>();
            if (!documents.TryGetValue(id, out var node))
                documents[id] = node = new DocumentNode();
            return node;
        }
    }

    internal static class Path
    {
        // Joins a relative path to its parent's segments: a collection path has an odd number of segments, a document path an even one.
        public static string[] Parse(string path, string[] parent, bool collection)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path), "Provided path must not be null.");
            var segments = path.Split('/');
            if (segments.Any(s => s.Length == 0))
                throw new ArgumentException("Invalid path (" + path + "). Paths must not contain // in them.");
            var all = (parent ?? new string[0]).Concat(segments).ToArray();
            if ((all.Length % 2 == 1) != collection)
                throw new ArgumentException("Invalid " + (collection ? "collection" : "document") + " reference. It has " + all.Length + " segments: " + string.Join("/", all));
            return all;
        }

        // The documents of a collection, or null; with create, the documents above it are made (as missing documents).
        public static Dictionary<string, DocumentNode> Documents(FirebaseFirestore db, string[] collection, bool create)
        {
            var node = db.Root;
            for (int i = 0; i + 1 < collection.Length; i += 2)
            {
                if (create)
                    node = node.Child(collection[i], collection[i + 1]);
                else if (!node.Collections.TryGetValue(collection[i], out var documents) || !documents.TryGetValue(collection[i + 1], out node))
                    return null;
            }
            var last = collection[collection.Length - 1];
            if (create && !node.Collections.ContainsKey(last))
                node.Collections[last] = new Dictionary<string, DocumentNode>();
            return node.Collections.TryGetValue(last, out var result) ? result : null;
        }
    }

    public class Query : Java.Lang.Object
    {
        public enum Direction
        {
            Ascending,
            Descending
        }

        internal readonly FirebaseFirestore Db;
        internal readonly string[] CollectionPath;
        readonly List<KeyValuePair<string, object>> filters = new List<KeyValuePair<string, object>>();
        readonly List<KeyValuePair<string, Direction>> orders = new List<KeyValuePair<string, Direction>>();
        long limit = -1;
        DocumentSnapshot startAfter;

        internal Query(FirebaseFirestore db, string[] collectionPath)
        {
            Db = db;
            CollectionPath = collectionPath;
        }

        Query Copy()
        {
            var query = new Query(Db, CollectionPath) { limit = limit, startAfter = startAfter };
            query.filters.AddRange(filters);
            query.orders.AddRange(orders);
            return query;
        }

        public Query WhereEqualTo(string field, Java.Lang.Object value)
        {
            var query = Copy();
            query.filters.Add(new KeyValuePair<string, object>(field, value?.Value));
            return query;
        }

        public Query OrderBy(string field, Direction direction)
        {
            var query = Copy();
            query.orders.Add(new KeyValuePair<string, Direction>(field, direction));
            return query;
        }

        public Query Limit(long limit)
        {
            // The value is not checked: 0 yields no documents and a negative one lifts the cap, as
            // Get applies only limit >= 0, while Firestore throws for a limit that is not
            // positive.
            var query = Copy();
            query.limit = limit;
            return query;
        }

        public Query StartAfter(DocumentSnapshot snapshot)
        {
            if (snapshot == null)
                throw new ArgumentNullException(nameof(snapshot), "Provided snapshot must not be null.");
            var query = Copy();
            query.startAfter = snapshot;
            return query;
        }

        public Task Get()
        {
            List<DocumentSnapshot> documents;
            lock (Db.Gate)
            {
                var collection = Path.Documents(Db, CollectionPath, false);
                documents = collection == null ? new List<DocumentSnapshot>() : collection
                    .Where(d => d.Value.Fields != null)
                    .Select(d => new DocumentSnapshot(d.Key, d.Value.Fields))
                    .ToList();
            }
            documents = documents
                .Where(d => filters.All(f => d.Fields.TryGetValue(f.Key, out var v) && Values.Compare(v, f.Value) == 0))
                .Where(d => orders.All(o => d.Fields.ContainsKey(o.Key)))
                .ToList();
            documents.Sort(Compare);
            if (startAfter != null)
                documents = documents.Where(d => Compare(d, startAfter) > 0).ToList();
            if (limit >= 0)
                documents = documents.Take((int)limit).ToList();
            return new Task(new QuerySnapshot(documents));
        }

        // Query order: the ordered fields, then the document id, in the direction of the last ordered field.
        int Compare(DocumentSnapshot a, DocumentSnapshot b)
        {
            foreach (var order in orders)
            {
                a.Fields.TryGetValue(order.Key, out var x);
                b.Fields.TryGetValue(order.Key, out var y);
                var c = Values.Compare(x, y);
                if (c != 0)
                    return order.Value == Direction.Descending ? -c : c;
            }
            var byId = string.CompareOrdinal(a.Id, b.Id);
            return orders.Count > 0 && orders[orders.Count - 1].Value == Direction.Descending ? -byId : byId;
        }
    }

    internal static class Values
    {
        // Firestore's order of values: null, booleans, numbers, strings.
        public static int Compare(object x, object y)
        {
            int rx = Rank(x), ry = Rank(y);
            if (rx != ry)
                return rx.CompareTo(ry);
            switch (x)
            {
                case null:
                    return 0;
                case bool b:
                    return b.CompareTo((bool)y);
                case string s:
                    // Ordinal order is by UTF-16 code units; Firestore orders strings by UTF-8
                    // bytes, which differs when a character above U+FFFF meets one in U+E000 to
                    // U+FFFF.
                    return string.CompareOrdinal(s, (string)y);
                default:
                    return Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
            }
        }

        /// <summary>
        /// Only null, booleans, numbers and strings get ranks of their own; any other value falls
        /// in with numbers here, while Firestore gives timestamps a rank between numbers and
        /// strings and puts bytes, references, geopoints, arrays and maps after strings.
        /// </summary>
        static int Rank(object value)
        {
            switch (value)
            {
                case null:
                    return 0;
                case bool _:
                    return 1;
                case string _:
                    return 3;
                default:
                    return 2;
            }
        }
    }

    public class CollectionReference : Query
    {
        internal CollectionReference(FirebaseFirestore db, string[] path) : base(db, path)
        {
        }

        public string Id => CollectionPath[CollectionPath.Length - 1];

        public DocumentReference Document(string documentPath) => new DocumentReference(Db, Path.Parse(documentPath, CollectionPath, false));
    }

    public class DocumentReference : Java.Lang.Object
    {
        readonly FirebaseFirestore db;
        readonly string[] path;

        internal DocumentReference(FirebaseFirestore db, string[] path)
        {
            this.db = db;
            this.path = path;
        }

        public string Id => path[path.Length - 1];

        public CollectionReference Collection(string collectionPath) => new CollectionReference(db, Path.Parse(collectionPath, path, true));

        // Writes reach the local copy at once; the Task reports how the write ended.
        public Task Set(Java.Lang.Object data)
        {
            // Only a HashMap is taken; Firestore's Set also accepts a custom object and maps its
            // properties to fields, where this cast throws InvalidCastException.
            var fields = ((Java.Util.HashMap)data).Map.ToDictionary(e => e.Key, e => e.Value?.Value);
            lock (db.Gate)
                Node(true).Fields = fields;
            return new Task(null);
        }

        public Task Update(IDictionary<string, Java.Lang.Object> data)
        {
            lock (db.Gate)
            {
                var node = Node(false);
                if (node?.Fields == null)
                    return new Task(null, new FirebaseFirestoreException("NOT_FOUND: No document to update: " + string.Join("/", path)));
                // Each key becomes a top-level field name; Firestore's Update reads a dotted key
                // such as "a.b" as a path into a nested map.
                foreach (var e in data)
                    node.Fields[e.Key] = e.Value?.Value;
            }
            return new Task(null);
        }

        // Deletes the document's fields; its sub-collections stay, as in Firestore.
        public Task Delete()
        {
            lock (db.Gate)
            {
                var node = Node(false);
                if (node != null)
                    node.Fields = null;
            }
            return new Task(null);
        }

        public Task Get()
        {
            lock (db.Gate)
                return new Task(new DocumentSnapshot(Id, Node(false)?.Fields));
        }

        DocumentNode Node(bool create)
        {
            var documents = Path.Documents(db, path.Take(path.Length - 1).ToArray(), create);
            if (documents == null)
                return null;
            if (!documents.TryGetValue(Id, out var node) && create)
                documents[Id] = node = new DocumentNode();
            return node;
        }
    }

    public class DocumentSnapshot : Java.Lang.Object
    {
        internal DocumentSnapshot(string id, Dictionary<string, object> fields)
        {
            Id = id;
            Fields = fields == null ? null : new Dictionary<string, object>(fields);
        }

        internal Dictionary<string, object> Fields { get; }

        public string Id { get; }

        public bool Exists() => Fields != null;

        // The field's value, or null for a missing field or document.
        public Java.Lang.Object Get(string field) => Fields != null && Fields.TryGetValue(field, out var value) && value != null ? new Java.Lang.Object(value) : null;
    }

    public class QuerySnapshot : Java.Lang.Object
    {
        internal QuerySnapshot(IList<DocumentSnapshot> documents)
        {
            Documents = documents;
        }

        public IList<DocumentSnapshot> Documents { get; }
    }
}
